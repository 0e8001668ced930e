/*
 * Holds the player's saved values as plain fields: counters, flags, times, the star and rank
 * numbers, and string-keyed dictionaries for other values. Field initialisers give a fresh record
 * its starting values.
 */
using System;
using System.Collections.Generic;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// The saved values behind GameRecordStateModel.
	/// </summary>
	public class GameRecordData
	{
		public bool canRateUs = true;
		public string appVersion = string.Empty;
		public int totalTime;
		public int totalSessionNum;
		public int totalPurchaseNum;
		/// <summary>
		/// Each scene's visit counter starts at 1, not 0.
		/// </summary>
		public int dressSceneTimes = 1;
		public int showTimes = 1;
		public int currentStar;
		public int maxStar;
		public int fansValue;
		/// <summary>
		/// The rank values start at GameData.LevelCount.
		/// </summary>
		public int rankValue = GameData.LevelCount;
		public int lastRank = GameData.LevelCount;
		public int EnterSceneCountWithRankPopClose;
		public int RankPopShowLevel = GameData.LevelCount;
		public int restaurantSceneTimes = 1;
		public int makeupSceneTimes = 1;
		public int ropeJumpSceneTimes = 1;
		public int SpineSceneTimes;
		public bool firstRestaurantClickNextButton = true;
		public bool firstPhotoNextButton = true;
		public bool isFirstFlow = true;
		/// <summary>
		/// Both times start at the moment the record is created.
		/// </summary>
		public DateTime CloseAppTime = DateTime.Now;
		public int permissionRequestFlag;
		public bool canShowRv = true;
		public string firstEnterScenes = string.Empty;
		public string finishedPhotoGestureTips = string.Empty;
		public bool firstMainEndRateUsUsed;
		public DateTime dailyTime = DateTime.Now;
		public bool firstMsgShowed;
		public bool firstMsgTwoNextShowed;
		public bool dailyInvitationShoed;
		public bool firstTrainingJumpingTipShowed;
		public bool firstTrainingRotateTipShowed;
		public bool firstTrainingRorateBreakTipShowed;
		public int showCompleteTimes;
		public int showVideoTotalNum;
		public int showTeachStep;
		public string characterRecordData = string.Empty;
		public int isGodOrReset;
		/// <summary>
		/// Each string here is one saved show, kept as JSON.
		/// </summary>
		public List<string> showRecordList = new List<string>();
		public Dictionary<string, int> SceneCompletCount = new Dictionary<string, int>();
		public Dictionary<string, string> stringKeyValueDic = new Dictionary<string, string>();
		public Dictionary<string, int> intKeyValueDic = new Dictionary<string, int>();
		public Dictionary<string, bool> boolKeyValueDic = new Dictionary<string, bool>();
	}

	/// <summary>
	/// Holds one fixed version string.
	/// </summary>
	public static class CocoCurrentBundleVersion
	{
		public const string version = "1.0";
	}
}
