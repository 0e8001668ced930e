using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class bException : Exception
	{
		public bException(string pMessage) : base(pMessage)
		{
		}
	}

	public static class CollectionExtensions
	{
		/// <summary>
		/// A random element, or the default value for an empty list.
		/// </summary>
		public static T GetRandomItem<T>(this IList<T> pList)
		{
			// The int overload of Random.Range excludes its upper bound, so the index stays below
			// Count.
			return pList.Count == 0 ? default(T) : pList[UnityEngine.Random.Range(0, pList.Count)];
		}
	}

	/// <summary>
	/// The game's reading of the item catalogue: each item's category, index, lock, dress-code
	/// property, and the bundle paths of its mesh, material and icon.
	/// </summary>
	public static class ItemConfigModelExtension
	{
		public static IEnumerable<ItemConfigData> GetItemsByCategory(this ItemConfigModel pModel, AssetCategoryType pCategory)
		{
			// Items with no "index" sort as 0, ahead of index 1. A non-numeric index throws
			// FormatException once the result is enumerated. OrderBy is stable, so ties keep
			// catalogue order.
			return pModel.GetAllItems().Where(item => item.GetProperty("category") == pCategory.ToString())
				.OrderBy(item => int.Parse(item.GetProperty("index") ?? "0"));
		}

		public static IEnumerable<ItemConfigData> GetItemsByCategoryAndScene(this ItemConfigModel pModel, AssetCategoryType pCategory, GameSceneId pSceneId)
		{
			return pModel.GetItemsByCategory(pCategory).Where(item => item.GetProperty("scene") == pSceneId.ToString());
		}

		public static bool GetLockDefault(ItemConfigModel pModel, string pItemId)
		{
			var tItem = pModel.GetItem(pItemId);
			// Only the exact string "true" locks an item. A missing item gives false.
			return tItem != null && tItem.GetProperty("lockDefault") == "true";
		}

		public static IEnumerable<string> GetAssetDataTags(this ItemConfigModel pModel, string pItemId)
		{
			return pModel.GetItem(pItemId).properties.Select(item => item.Key + ": " + item.Value);
		}

		public static List<CocoAssetData> GetCocoAssetDatasByCategory(this ItemConfigModel pModel, AssetCategoryType pCategory)
		{
			return pModel.GetItemsByCategory(pCategory).Select(item => pModel.GetCocoAssetDataById(item.id)).ToList();
		}

		public static CocoAssetData GetCocoAssetDataById(this ItemConfigModel pModel, string pItemId)
		{
			var tItem = pModel.GetItem(pItemId);
			if (tItem == null)
				return null;
			var tData = new CocoAssetData();
			tData.targetAssetId = pItemId;
			// Throws if "category" is missing or names no AssetCategoryType member.
			tData.targetCategoryType = (AssetCategoryType)Enum.Parse(typeof(AssetCategoryType), tItem.GetProperty("category"));
			// A "model" of "none" means there is no mesh to load; the material and icon paths are
			// still set.
			tData.targetSMRPaths = tItem.GetProperty("model") == "none" ? new string[0] : new[] { "meshes/" + pItemId };
			tData.targetMatPaths = new[] { "materials/" + pItemId };
			tData.targetIconPaths = new[] { "icons/" + pItemId };
			tData.lockDefault = GetLockDefault(pModel, pItemId);
			// Catalogue indices start at 1 and targetIndex starts at 0, so an item with index 3
			// gets targetIndex 2.
			tData.targetIndex = tItem.index - 1;
			// Colour is optional; without it targetColorType keeps its default.
			if (tItem.GetProperty("color") != null)
				tData.targetColorType = (AssetColorType)Enum.Parse(typeof(AssetColorType), tItem.GetProperty("color"));
			return tData;
		}
	}
}
