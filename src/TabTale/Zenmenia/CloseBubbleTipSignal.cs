/*
 * Parameterless signal; GameBubbleView answers it by pausing its bubble for 20 seconds.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class CloseBubbleTipSignal : Signal
	{

	}
}
