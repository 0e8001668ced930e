/*
 * Parameterless signal; GameBuyButtonView dispatches it so that every listening buy button
 * rechecks its owned state.
 */
using UnityEngine;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class RequestUpdatePriceSignal : Signal
	{
	}
}
