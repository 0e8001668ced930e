/*
 * Parameterless signal the comb view dispatches when combing the spot reaches full progress.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
	public class ChangeMaterialColorSignal : Signal
	{
		public ChangeMaterialColorSignal()
		{
		}
	}
}
