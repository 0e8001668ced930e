/*
 * Signal that carries an AssetCategoryType and a bool, the same types SpaCleanMainPaintCommand
 * injects as targetCategoryType and isErase.
 */
using UnityEngine;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class SpaCleanMainPaintSignal : Signal<AssetCategoryType,bool>
    {
	}
}
