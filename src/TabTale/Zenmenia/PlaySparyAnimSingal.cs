/*
 * Parameterless signal the spray tool sends after each removed sick item except the last.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class PlaySparyAnimSingal : Signal
    {
    }
}
