using System.IO;
using UnityEngine;

namespace TabTale.Zenmenia
{
	public static class FilesPathManager
	{
		public static string GetCapturedVideoScreenShootImagePath(int pIndex)
		{
			return "file:///" + Path.Combine(Application.persistentDataPath, "CapturedVideoScreenShoot_" + pIndex + ".png");
		}
	}
}
