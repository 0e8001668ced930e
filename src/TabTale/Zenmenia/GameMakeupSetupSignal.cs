/*
 * Signal carrying a makeup category and a pattern texture.
 */
using UnityEngine;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class GameMakeupSetupSignal : Signal<AssetCategoryType, Texture2D>
	{

	}
}
