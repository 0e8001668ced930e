/*
 * Signal carrying a bool, the same kind of flag GameShowMiniStoreCommand reads as isScene.
 */
using strange.extensions.command.impl;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia {
	public class GameShowMiniStoreSignal : Signal<bool>{}
}
