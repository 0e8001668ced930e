// Stand-in for the publisher framework (namespace TabTale): game views, modal popups and the
// state models persisted in one file under Application.persistentDataPath/DB/game.db.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace TabTale
{
	/// <summary>A view that registers with the context when it wakes: injected, then OnRegister; on destroy, OnUnRegister.</summary>
	public class GameView : View
	{
		protected virtual void OnRegister() { }
		protected virtual void OnUnRegister() { }
		protected internal override void OnViewRegistered() { OnRegister(); }
		protected internal override void OnViewRemoved() { OnUnRegister(); }
	}

	public class MainView : GameView { }

	public enum IModalMaskType { Masked, NonMasked }

	public interface IModalHandle
	{
		string PrefabName { get; }
		GameObject Parent { get; }
		void Close();
	}

	public class AppModalHandle : IModalHandle
	{
		public string PrefabName { get; private set; }
		public GameObject Parent { get; internal set; }
		public AppModalHandle(string prefabName) : this(prefabName, IModalMaskType.Masked) { }
		public AppModalHandle(string prefabName, IModalMaskType maskType) { PrefabName = prefabName; }
		public void Close() { if (Parent != null) Parent.GetComponentInChildren<AppModalView>().Close(); }
	}

	/// <summary>The root of an open popup; Close removes it with its container.</summary>
	public class AppModalView : MonoBehaviour
	{
		public IModalHandle handle;
		public void Close()
		{
			Debug.Log("modal close " + (handle != null ? handle.PrefabName : name));
			Destroy(handle != null && handle.Parent != null ? handle.Parent : gameObject);
		}
	}

	public interface IModalityManager
	{
		IModalHandle Add(AppModalHandle handle);
		IModalHandle Add(AppModalHandle handle, bool closeOthers);
		IModalHandle Add(AppModalHandle handle, bool closeOthers, bool queue);
	}

	/// <summary>Loads the popup prefab through Resources and instantiates it into its own container, the handle's Parent.</summary>
	public class ModalityManager : IModalityManager
	{
		public IModalHandle Add(AppModalHandle handle) { return Add(handle, true, false); }
		public IModalHandle Add(AppModalHandle handle, bool closeOthers) { return Add(handle, closeOthers, false); }
		public IModalHandle Add(AppModalHandle handle, bool closeOthers, bool queue)
		{
			var prefab = Resources.Load(handle.PrefabName, typeof(GameObject)) as GameObject;
			Debug.Log("modal open " + handle.PrefabName);
			if (prefab == null) return handle;
			handle.Parent = new GameObject("Modal " + handle.PrefabName);
			var go = (GameObject)UnityEngine.Object.Instantiate(prefab, handle.Parent.transform);
			var view = go.GetComponent<AppModalView>() ?? go.AddComponent<AppModalView>();
			view.handle = handle;
			return handle;
		}
	}

	/// <summary>A model whose data is kept under its type's name in the one saved game file.</summary>
	public class StateModel<T> where T : new()
	{
		protected T _data;
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		/// <summary>The saved game file; deleting it resets the game.</summary>
		public static string DbPath { get { return Path.Combine(Application.persistentDataPath, "DB", "game.db"); } }

		public StateModel()
		{
			var node = ReadAll()[GetType().Name];
			_data = node != null ? node.Deserialize<T>(options) : new T();
		}

		static JsonObject ReadAll()
		{
			try { return File.Exists(DbPath) ? JsonNode.Parse(File.ReadAllText(DbPath)) as JsonObject ?? new JsonObject() : new JsonObject(); }
			catch (JsonException) { return new JsonObject(); }
		}

		public bool Save()
		{
			var all = ReadAll();
			all[GetType().Name] = JsonSerializer.SerializeToNode(_data, options);
			Directory.CreateDirectory(Path.GetDirectoryName(DbPath));
			File.WriteAllText(DbPath, all.ToJsonString());
			return true;
		}
	}
}
