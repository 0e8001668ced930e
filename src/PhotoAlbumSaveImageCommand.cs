using UnityEngine;
using System.IO;
using strange.extensions.command.impl;

/// <summary>
/// Saves the image file at the dispatched path to the device's photo album.
/// </summary>
public class PhotoAlbumSaveImageCommand : Command
{
    [Inject]
    public string imagePath { get; set; }

    public override void Execute()
    {
        bool tSaved = EtceteraAndroid.saveImageToGallery(imagePath, Path.GetFileNameWithoutExtension(imagePath));
        Debug.Log("PhotoAlbumSaveImage: " + imagePath + " saved: " + tSaved);
    }
}
