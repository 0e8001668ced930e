/*
 * Signal carrying the asset data whose icons should be loaded.
 */
using UnityEngine.UI;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class RequestAssetIconSignal : Signal<CocoAssetData>
	{
	}
}
