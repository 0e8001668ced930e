// Stand-in for the HeroSDK ad plug-in: showing an ad writes a log line and shows nothing.
using System;

namespace HeroSDK
{
	public static class HeroSDKMgr
	{
		public static void showAD(string placement, int timeout, Action<int> callback)
		{
			UnityEngine.Debug.Log("ad " + placement + " not shown");
		}
	}
}

namespace HeroSDK.Storage { internal static class Namespace { } }
