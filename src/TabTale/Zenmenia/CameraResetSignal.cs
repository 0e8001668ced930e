/*
 * Parameterless-count signal: GameCameraPhotoButtonView dispatches its current shot count through
 * it.
 */
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia
{
    public class CameraResetSignal : Signal<int>
    {
    }
}
