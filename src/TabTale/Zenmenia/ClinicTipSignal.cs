/*
 * Signal carrying a clinic item id and a flag that turns that item's tip on or off.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class ClinicTipSignal : Signal<GameClinicItemId, bool>
    {

    }
}
