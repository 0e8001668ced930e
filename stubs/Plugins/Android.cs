// Stand-ins for the Android-only plug-ins. The platform is a desktop one, so nothing is granted
// and nothing is opened.
using System;

namespace TabTale.Zenmenia
{
	public static class CocoCommonAndroid
	{
		public static string GetCurrentLanguage() { return "en"; }
	}
}

public class AndroidPermissionsWrapper
{
	static AndroidPermissionsWrapper instance;
	public static AndroidPermissionsWrapper Instance { get { return instance ?? (instance = new AndroidPermissionsWrapper()); } }
	public event Action<string[], bool[]> OnRequestPermissionsResultEvent;
	public bool CheckSelfPermission(string permission) { return false; }
	public bool ShouldShowRequestPermissionRationale(string permission) { return false; }
	public void RequestPermissions(string[] permissions) { UnityEngine.Debug.Log("permission request " + string.Join(",", permissions)); }
}
