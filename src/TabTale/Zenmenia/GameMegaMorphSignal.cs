/*
 * Signal carrying the character, morph type, channel index and value that the morph command reads.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia {
	public class GameMegaMorphSignal : Signal<GameCharacterController,RoleMegaTypes,int,float> { }
}
