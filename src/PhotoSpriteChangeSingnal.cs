/*
 * Signal carrying a photo index and its new sprite, listened to by PhotoView.
 */
using UnityEngine;

public class PhotoSpriteChangeSingnal: strange.extensions.signal.impl.Signal<TabTale.Zenmenia.PhotoIndex, Sprite>
{
}
