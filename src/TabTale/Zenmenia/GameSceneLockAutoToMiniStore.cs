/*
 * Int signal; GameSceneLockMaskView opens the mini store for positive values.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;
namespace TabTale.Zenmenia
{
	public class GameSceneLockAutoToMiniStore : strange.extensions.signal.impl.Signal<int>
	{
		
	}
}
