// Stand-in for Prime31's Etcetera plug-in (Android photo album): the album is the folder that
// GAME_ALBUM_PATH names, else a folder under the system's temporary folder. Saving copies the
// image there; the chooser picks the newest image there, or is cancelled when there is none.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class EtceteraAndroidManager
{
	public static event Action<string> albumChooserSucceededEvent;
	public static event Action albumChooserCancelledEvent;

	internal static void AlbumChooserAnswered(string path)
	{
		if (path == null) { if (albumChooserCancelledEvent != null) albumChooserCancelledEvent(); }
		else if (albumChooserSucceededEvent != null) albumChooserSucceededEvent(path);
	}
}

public static class EtceteraAndroid
{
	static string Album { get { return UnityEngine.Application.Folder("GAME_ALBUM_PATH", "album"); } }

	public static void promptForPictureFromAlbum(string name)
	{
		var newest = new DirectoryInfo(Album).GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault();
		Debug.Log("album chooser " + name + ": " + (newest == null ? "cancelled, the album is empty" : newest.FullName));
		EtceteraAndroidManager.AlbumChooserAnswered(newest == null ? null : newest.FullName);
	}

	public static bool saveImageToGallery(string pathToPhoto, string title)
	{
		if (!File.Exists(pathToPhoto)) return false;
		var target = Path.Combine(Album, title + Path.GetExtension(pathToPhoto));
		File.Copy(pathToPhoto, target, true);
		Debug.Log("album saved " + target);
		return true;
	}
}
