using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// One catalogue item as the doll wears it: its bundle paths and, once loaded, its meshes,
	/// materials and icons.
	/// </summary>
	public class CocoAssetData
	{
		public string targetAssetId;
		public AssetCategoryType targetCategoryType;
		public int targetVersion = 1;
		public string[] targetSMRPaths = new string[0];
		public string[] targetMatPaths = new string[0];
		public string[] targetIconPaths = new string[0];
		public SkinnedMeshRenderer[] targetSMRs = new SkinnedMeshRenderer[0];
		public GameObject[] targetGameObjs = new GameObject[0];
		public Material[] targetMats = new Material[0];
		public Texture2D[] targetIcons = new Texture2D[0];

		public void CleanAll()
		{
			targetSMRs = new SkinnedMeshRenderer[0];
			targetGameObjs = new GameObject[0];
			targetMats = new Material[0];
			targetIcons = new Texture2D[0];
		}

		public bool lockDefault;
		public AssetColorType targetColorType = ClothColorType.Normal;
		public int targetIndex;
	}

	public static class ClothColorType
	{
		public const AssetColorType Normal = AssetColorType.Default;
	}

	public class TallenorAssetData : CocoAssetData
	{
	}

	public class CocoUICategoryData
	{
		public string categoryName;
		public AssetCategoryType[] assetCategoryTypes = new AssetCategoryType[0];
		public GameSceneId targetSceneId;
		public string itemPrefabName;
		public Vector2 itemGrideCellVec;
		public Vector2 itemGrideSpace;
		public float itemGrideX;
		public bool canChangeColor;
		public Vector3 cameraPos;
		public Vector3 characterPos;
		public float cameraView;
	}

	public class CocoCharacterData
	{
		public string targetPersonName;
		public int targetPersonIndex;
		public DressPersonType targetPersonType;
		public Transform targetBoneTrans;
	}
}
