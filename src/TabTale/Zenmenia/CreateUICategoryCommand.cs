/*
 * Builds a scene's category tabs in a coroutine run on the main controller. Retain keeps the
 * command alive until Release at the end. The JSON file maps each scene id to a button prefab, a
 * parent name and a list of categories. The command stores the scene's categories in GameData,
 * creates one named button per category and dispatches each category so its button can set itself
 * up. Last, it asks for the items of the first category.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using strange.extensions.command.impl;
using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// One frame after Execute, builds a tab for each category of the scene (UICategories.json) under
	/// the scene's tab parent, hands each its category, then opens the first category.
	/// </summary>
	public class CreateUICategoryCommand : Command
	{
		private class UICategoryGroupData
		{
			public string buttonPrefabName;
			public string buttonParentName;
			public List<CocoUICategoryData> categories;
		}

		[Inject]
		public GameSceneId targetSceneId { get; set; }

		[Inject]
		public GameData gameData { get; set; }

		[Inject]
		public GameMainController mainController { get; set; }

		[Inject]
		public InitUICategoryButtonSignal initCategoryButtonSignal { get; set; }

		[Inject]
		public CreateUICategoryItemsSignal createItemsSignal { get; set; }

		public override void Execute()
		{
			Retain();
			mainController.StartCoroutine(CreateCategoriesProgress());
		}

		private IEnumerator CreateCategoriesProgress()
		{
			yield return new WaitForEndOfFrame();

			// Enums are read by name, and public fields are filled because the data classes use
			// fields, not properties.
			var tOptions = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
			var tGroups = JsonSerializer.Deserialize<Dictionary<GameSceneId, UICategoryGroupData>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "UICategories.json")), tOptions);
			// If the file has no entry for this scene, the dictionary indexer throws.
			UICategoryGroupData tGroup = tGroups[targetSceneId];
			gameData.SceneUIBigCategoryGroup = tGroup.categories;

			Transform tParent = GameObject.Find(tGroup.buttonParentName).transform;
			var tPrefab = Resources.Load(tGroup.buttonPrefabName, typeof(GameObject)) as GameObject;
			foreach (CocoUICategoryData item in tGroup.categories)
			{
				// Each category learns its scene before its button is set up.
				item.targetSceneId = targetSceneId;
				var tButton = UnityEngine.Object.Instantiate(tPrefab);
				// Passing false keeps the prefab's local layout instead of its world position.
				tButton.transform.SetParent(tParent, false);
				tButton.name = item.categoryName;
				initCategoryButtonSignal.Dispatch(item);
			}

			// Needs at least one category in the group.
			createItemsSignal.Dispatch(tGroup.categories[0]);
			Release();
		}
	}
}
