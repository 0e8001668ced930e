/*
 * Parameterless signal used to show the rate-us popup.
 */
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using UnityEngine.Events;

namespace TabTale.Zenmenia {
	public class GameShowRateUsSignal : Signal {}
}
