/*
 * Declares a signal type whose listeners receive a single bool.
 */
using UnityEngine;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia {
    public class IsClinicCanDragSignal : Signal<bool>{ }
}
