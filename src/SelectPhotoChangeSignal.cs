/*
 * Signal carrying the newly selected photo index to PhotoView and ShowPhotoView listeners.
 */
using UnityEngine;
using TabTale.Zenmenia;

public class SelectPhotoChangeSignal : strange.extensions.signal.impl.Signal<PhotoIndex>
{
}
