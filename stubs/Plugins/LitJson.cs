// The LitJson members the game's version of the package had public and the NuGet one (0.19.0)
// keeps as interface members: JsonData.Contains(key) and JsonData.SetBoolean(value).
using System.Collections;

namespace LitJson
{
	public static class JsonDataMembers
	{
		public static bool Contains(this JsonData data, string key) { return ((IDictionary)data).Contains(key); }
		public static void SetBoolean(this JsonData data, bool value) { ((IJsonWrapper)data).SetBoolean(value); }
	}
}
