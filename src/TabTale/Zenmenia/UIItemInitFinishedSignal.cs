/*
 * Signal carrying the category type of an item button that finished initialising.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class UIItemInitFinishedSignal : Signal<AssetCategoryType>  
	{
	}
}
