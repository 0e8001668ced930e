/*
 * Signal carrying cloth asset data after its bundles have been loaded.
 */
using UnityEngine.UI;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class ResultClothAssetBundleSignal : Signal<CocoAssetData>
	{

	}
}
