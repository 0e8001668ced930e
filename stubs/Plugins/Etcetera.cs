// Stand-in for Prime31's Etcetera plug-in (Android album chooser): on the desktop no chooser
// opens, so neither event is ever raised.
using System;
using UnityEngine;

public static class EtceteraAndroidManager
{
	public static event Action<string> albumChooserSucceededEvent;
	public static event Action albumChooserCancelledEvent;
}

public static class EtceteraAndroid
{
	public static void promptForPictureFromAlbum(string name) { Debug.Log("album chooser " + name + " (not on this platform)"); }
}
