/*
 * Signal carrying the asset data of a selected category item.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class UICategoryItemButtonSelectSignal : Signal<CocoAssetData>
	{
	}
}
