using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// One catalogue item as the doll wears it: its paths and, once loaded, its meshes,
	/// materials and icons.
	/// </summary>
	public class CocoAssetData
	{
	}

	public class TallenorAssetData : CocoAssetData
	{
	}

	public class CocoUICategoryData
	{
	}

	public class CocoCharacterData
	{
	}
}
