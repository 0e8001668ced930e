/*
 * True when the nozzle spray starts, false on release, as dispatched by GameSpaNozzleItemView.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class SpaNozzleStatusSignal : Signal<bool>
	{

	}
}
