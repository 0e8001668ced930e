/*
 * Parameterless signal from the close button that the comb view handles to reopen combing.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class CloseBactrtiaPanleSignal : Signal
	{
		public CloseBactrtiaPanleSignal()
		{
		}
	}
}
