// Stand-in for the publisher framework's services: sound layers (a play is a log line), the
// inventory and item config models, the back-button service, and plain stand-ins for analytics
// (a log line), rate-us and ad locations (never ready).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace TabTale
{
	public enum SoundLayer { Main, Music }

	/// <summary>Layers with mute; playing a sound writes a log line.</summary>
	public class SoundManager
	{
		readonly HashSet<SoundLayer> muted = new HashSet<SoundLayer>();
		readonly Dictionary<SoundLayer, string> playing = new Dictionary<SoundLayer, string>();

		public void PlaySound(List<string> sounds, SoundLayer layer) { PlaySound(sounds, layer, false); }
		public void PlaySound(List<string> sounds, SoundLayer layer, bool loop)
		{
			if (sounds == null || sounds.Count == 0) return;
			var name = sounds[UnityEngine.Random.Range(0, sounds.Count)];
			if (loop) playing[layer] = name;
			Debug.Log("sound " + layer + " " + name + (loop ? " loop" : "") + (IsLayerMuted(layer) ? " (muted)" : ""));
		}
		public void StopSoundLayer(SoundLayer layer) { playing.Remove(layer); Debug.Log("sound " + layer + " stop"); }
		public bool IsLayerMuted(SoundLayer layer) { return muted.Contains(layer); }
		public void PauseSoundLayer(SoundLayer layer) { Debug.Log("sound " + layer + " paused"); }
		public void UnPauseSoundLayer(SoundLayer layer) { Debug.Log("sound " + layer + " resumed"); }
		public void MuteLayer(SoundLayer layer) { muted.Add(layer); Debug.Log("sound " + layer + " muted"); }
		public void UnMuteLayer(SoundLayer layer) { muted.Remove(layer); Debug.Log("sound " + layer + " unmuted"); }
		public void MuteAllLayers() { foreach (SoundLayer l in Enum.GetValues(typeof(SoundLayer))) MuteLayer(l); }
		public void UnMuteAllLayers(bool resume)
		{
			foreach (SoundLayer l in Enum.GetValues(typeof(SoundLayer))) UnMuteLayer(l);
			if (resume) foreach (var p in playing) Debug.Log("sound " + p.Key + " " + p.Value + " resume");
		}
		/// <summary>The looping sound of the layer, if any.</summary>
		public string Playing(SoundLayer layer) { string l; return playing.TryGetValue(layer, out l) ? l : null; }
	}

	public class InventoryData
	{
		public Dictionary<string, int> quantities = new Dictionary<string, int>();
	}

	/// <summary>Items the player owns, saved with the game.</summary>
	public class InventoryStateModel : StateModel<InventoryData>
	{
		public bool HasItem(string id) { int q; return id != null && _data.quantities.TryGetValue(id, out q) && q > 0; }
		public int GetQuantity(string id) { int q; return _data.quantities.TryGetValue(id, out q) ? q : 0; }
		public void SetQuantity(string id, int quantity) { _data.quantities[id] = quantity; Save(); }
		public void IncreaseQuantity(string id, int amount) { SetQuantity(id, GetQuantity(id) + amount); }
	}

	public class ItemConfigData
	{
		public string id;
		public Dictionary<string, string> properties = new Dictionary<string, string>();
		public string GetProperty(string key) { string v; return properties != null && properties.TryGetValue(key, out v) ? v : null; }
		public int index { get { int i; return int.TryParse(GetProperty("index"), out i) ? i : 0; } }
	}

	/// <summary>The item catalogue, read from ItemConfig.json next to the game's assembly.</summary>
	public class ItemConfigModel
	{
		static List<ItemConfigData> items;
		static readonly System.Text.Json.JsonSerializerOptions options = new System.Text.Json.JsonSerializerOptions { IncludeFields = true };

		public List<ItemConfigData> GetAllItems()
		{
			if (items == null)
				items = System.Text.Json.JsonSerializer.Deserialize<List<ItemConfigData>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ItemConfig.json")), options);
			return items;
		}
		public ItemConfigData GetItem(string id) { return GetAllItems().FirstOrDefault(i => i.id == id); }
		/// <summary>The IAP config id of an item: the product that sells it (its "iapConfigId" property).</summary>
		public string GetIAPConfigID(string id) { var item = GetItem(id); return item != null ? item.GetProperty("iapConfigId") : null; }
		public IEnumerable<ItemConfigData> GetItemsByIapConfigId(string iapConfigId) { return GetAllItems().Where(i => i.GetProperty("iapConfigId") == iapConfigId); }
		public ItemConfigData GetItemByIapConfigId(string iapConfigId) { return GetItemsByIapConfigId(iapConfigId).FirstOrDefault(); }
	}

	public interface IBackButtonListener { bool HandleBackButtonPress(); }

	public interface IBackButtonService
	{
		void AddListener(IBackButtonListener listener);
		void RemoveListener(IBackButtonListener listener);
	}

	/// <summary>Keeps the listeners; the newest is asked first when the back button (Escape) is pressed.</summary>
	public class BackButtonService : IBackButtonService
	{
		readonly List<IBackButtonListener> listeners = new List<IBackButtonListener>();
		public BackButtonService()
		{
			var key = new GameObject("BackButtonService");
			UnityEngine.Object.DontDestroyOnLoad(key);
			key.AddComponent<BackButtonKey>().service = this;
		}
		public void AddListener(IBackButtonListener listener) { if (!listeners.Contains(listener)) listeners.Add(listener); }
		public void RemoveListener(IBackButtonListener listener) { listeners.Remove(listener); }
		public bool HandleBackButton()
		{
			for (int i = listeners.Count - 1; i >= 0; i--) if (listeners[i].HandleBackButtonPress()) return true;
			return false;
		}
	}

	/// <summary>Android's back key arrives as Escape: checked each frame.</summary>
	public class BackButtonKey : MonoBehaviour
	{
		internal BackButtonService service;
		void Update() { if (Input.GetKeyDown(KeyCode.Escape)) service.HandleBackButton(); }
	}

	public interface IRateUsService { }
	public class RateUsService : IRateUsService { }
}

namespace TabTale.Publishing
{
	public static class ApplicationLocation
	{
		public const string SceneTransitions = "sceneTransitions";
		public const string Interstitial = "interstitial";
	}

	public class LocationResult { public string location; }
	public class LocationClosedSignal : strange.extensions.signal.impl.Signal<LocationResult> { }

	public interface ILocationManager { bool IsReady(string location); }
	/// <summary>Ad locations: never ready.</summary>
	public class LocationManager : ILocationManager { public bool IsReady(string location) { return false; } }

	public class SettingsData { public bool showingAds = true; }
	public class SettingsStateModel : StateModel<SettingsData>
	{
		public bool ShowingAds() { return _data.showingAds; }
	}
}

namespace TabTale.Analytics
{
	public interface IAnalyticsService
	{
		void LogEvent(string name, IDictionary<string, object> parameters, bool timed);
		void EndLogEvent(string name, IDictionary<string, object> parameters);
	}

	/// <summary>Analytics: each event is a log line.</summary>
	public class AnalyticsService : IAnalyticsService
	{
		public void LogEvent(string name, IDictionary<string, object> parameters, bool timed)
		{
			Debug.Log("analytics " + name + Format(parameters) + (timed ? " (timed)" : ""));
		}
		public void EndLogEvent(string name, IDictionary<string, object> parameters) { Debug.Log("analytics end " + name + Format(parameters)); }
		static string Format(IDictionary<string, object> p)
		{
			return p == null || p.Count == 0 ? "" : " {" + string.Join(", ", p.Select(kv => kv.Key + ": " + kv.Value)) + "}";
		}
	}

	public class RewardedAdReadySignal : strange.extensions.signal.impl.Signal<bool> { }
}

namespace TabTale.Plugins.Ava { internal static class Namespace { } }
