/*
 * Signal carrying the cloth asset data whose bundles should be loaded.
 */
using UnityEngine.UI;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class RequestClothAssetBundleSignal : Signal<CocoAssetData>
	{

	}
}
