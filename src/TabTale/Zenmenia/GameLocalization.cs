using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Localized texts by key for the current language, read from Localization.json next to the
	/// game's assembly; English stands in for a missing text, and the key for a missing key.
	/// </summary>
	public static class GameLocalization
	{
		public static string language = "language_en";
		public static bool localizationHasBeenSet;

		private static Dictionary<string, Dictionary<string, string>> mTable;

		public static string Get(string pKey)
		{
			if (mTable == null)
				mTable = JsonMapper.ToObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Localization.json")));
			Dictionary<string, string> tTexts;
			string tText;
			if (mTable.TryGetValue(language, out tTexts) && tTexts.TryGetValue(pKey, out tText))
				return tText;
			if (mTable.TryGetValue("language_en", out tTexts) && tTexts.TryGetValue(pKey, out tText))
				return tText;
			return pKey;
		}
	}
}
