/*
 * Signal carrying asset data after its icons have been loaded.
 */
using UnityEngine.UI;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class ResultAssetIconSignal : Signal<CocoAssetData>
	{
	}
}
