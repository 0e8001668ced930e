/*
 * Parameterless signal that GameLoadLevelButtonCommand dispatches when the Store id is requested.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia {
	public class GameShowNormalStoreSignal : Signal{}
}
