/*
 * Parameterless StrangeIoC signal that the bug views dispatch once for each bacterium tapped.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia{
	public class BacteriaCountAddSignal : Signal
	{
		public BacteriaCountAddSignal()
		{
		}
	}
}
