/*
 * Strange signal carrying one bool value, with no added members.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale.Zenmenia;

namespace TabTale.Zenmenia
{
	public class GameSceneLockMaskSignal : strange.extensions.signal.impl.Signal<bool>
	{
		
	}
}
