/*
 * Signal carrying the MyStatusType value that GameLoadMyStatusCommand switches on.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia {
	public class GameLoadMyStatusSignal : Signal<MyStatusType> { }
}
