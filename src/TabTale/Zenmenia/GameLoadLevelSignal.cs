/*
 * Signals that request a scene switch by id, announce that it has finished, and hold or release
 * it.
 */
using strange.extensions.command.impl;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class GameLoadLevelSignal : Signal<GameSceneId>
    {
    }

    public class GameLoadLevelFinishedSignal : Signal
    {
    }

    public class GameDelayLoadLevelSignal : Signal<bool>
    {
    }
}
