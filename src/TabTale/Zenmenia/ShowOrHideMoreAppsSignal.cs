/*
 * A bool signal that the cover page dispatches with false on teardown.
 */
using UnityEngine;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia {
    public class ShowOrHideMoreAppsSignal : Signal<bool>
    {
    }
}
