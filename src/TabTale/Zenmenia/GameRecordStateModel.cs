/*
 * Wraps the saved GameRecordData held in the inherited _data field behind typed accessors for the
 * player's counters, first-time flags, times and free-form key-value records. Nearly every setter
 * writes the field and calls Save straight away, so each assignment persists at once; setCanRateus
 * alone lets the caller skip saving. A few reads also write: AppIsNewInstalled records the current
 * version when it returns true, and GetSceneCompleteCount adds a zero entry. Entered scenes and
 * gesture tips live in semicolon-joined strings and the character record in a JSON string, while
 * the SetX/GetX/HasX methods share one dictionary per value type.
 */
using UnityEngine;
using TabTale;
using System.Collections.Generic;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// 用戶遊戲變動數值的狀態模式
    /// </summary>
    public class GameRecordStateModel : StateModel<GameRecordData>
    {
        public GameRecordStateModel():base()
        {
        }

        public bool getCanRateus()
        {
            return _data.canRateUs;
        }

        /// <summary>
        /// With pCanSave false the new value is only held in memory; this method does not persist
        /// it.
        /// </summary>
        public void setCanRateus(bool pCanRateus, bool pCanSave)
        {
            _data.canRateUs = pCanRateus;
            if(pCanSave)Save();
        }

        // 判斷目前 App 版本是否 App 安裝後第一次啟動
        public bool AppIsNewInstalled
        {
            // The Version constructor throws when either string is not two to four dot-separated
            // non-negative integers, so a malformed stored or bundle version makes this getter
            // throw rather than return.
            get
            {
                // Compared part by part as numbers, so "1.10" is newer than "1.9"; nothing stored
                // yet counts as older.
                bool _res = string.IsNullOrEmpty(_data.appVersion) || new System.Version(_data.appVersion) < new System.Version(CocoCurrentBundleVersion.version);

                // Because a true result stores the current version, only the first read after a
                // fresh install or an upgrade returns true. For example, with 1.2 stored and
                // bundle 1.3, the first read returns true and saves 1.3, and the next read returns
                // false, so read it once and keep the result.
                if (_res)
                {
                    _data.appVersion = CocoCurrentBundleVersion.version;
                    Save();
                }
                return _res;
            }
        }
        /// <summary>
        /// Within this class only AppIsNewInstalled assigns appVersion.
        /// </summary>
        public string AppVersion
        {
            get
            {
                return _data.appVersion;
            }
        }
        /// <summary>
        /// Like the other plain properties that follow, each set calls Save, so totalTime += n
        /// reads, writes and saves once per statement, and a loop of increments saves on every
        /// pass.
        /// </summary>
        public int totalTime
        {
            get
            {
                return _data.totalTime;
            }
            set
            {
                _data.totalTime = value;
                Save();
            }
        }

        public int totalSessionNum
        {
            get
            {
                return _data.totalSessionNum;
            }
            set
            {
                _data.totalSessionNum = value;
                Save();
            }
        }

        public int totalPurchaseNum
        {
            get
            {
                return _data.totalPurchaseNum;
            }
            set
            {
                _data.totalPurchaseNum = value;
                Save();
            }
        }

        public int dressSceneTimes
        {
            get
            {
                return _data.dressSceneTimes;
            }
            set
            {
                _data.dressSceneTimes = value;
                Save();
            }
        }

        public int showTimes
        {
            get
            {
                return _data.showTimes;
            }
            set
            {
                _data.showTimes = value;
                Save();
            }
        }

        /// <summary>
        /// Setters take any int; nothing here clamps currentStar or ties it to maxStar.
        /// </summary>
        public int currentStar
        {
            get
            {
                return _data.currentStar;
            }
            set
            {
                _data.currentStar = value;
                Save();
            }
        }

        public int maxStar
        {
            get
            {
                return _data.maxStar;
            }
            set
            {
                _data.maxStar = value;
                Save();
            }
        }

        public int fansValue
        {
            get
            {
                return _data.fansValue;
            }
            set
            {
                _data.fansValue = value;
                Save();
            }
        }

        public int rankValue
        {
            get
            {
                return _data.rankValue;
            }
            set
            {
                _data.rankValue = value;
                Save();
            }
        }

        public int lastRank
        {
            get
            {
                return _data.lastRank;
            }
            set
            {
                _data.lastRank = value;
                Save();
            }
        }

        public int EnterSceneCountWithRankPopClose
        {
            get
            {
                return _data.EnterSceneCountWithRankPopClose;
            }
            set
            {
                _data.EnterSceneCountWithRankPopClose = value;
                Save();
            }
        }

        public int RankPopShowLevel
        {
            get
            {
                return _data.RankPopShowLevel;
            }
            set
            {
                _data.RankPopShowLevel = value;
                Save();
            }
        }

        public int restaurantSceneTimes
        {
            get
            {
                return _data.restaurantSceneTimes;
            }
            set
            {
                _data.restaurantSceneTimes = value;
                Save();
            }
        }

        public int makeupSceneTimes
        {
            get
            {
                return _data.makeupSceneTimes;
            }
            set
            {
                _data.makeupSceneTimes = value;
                Save();
            }
        }

        public int ropeJumpSceneTimes
        {
            get
            {
                return _data.ropeJumpSceneTimes;
            }
            set
            {
                _data.ropeJumpSceneTimes = value;
                Save();
            }
        }

        public int SpineSceneTimes
        {
            get
            {
                return _data.SpineSceneTimes;
            }
            set
            {
                _data.SpineSceneTimes = value;
                Save();
            }
        }

        public bool FirstRestaurantClickNextButton
        {
            get
            {
                return _data.firstRestaurantClickNextButton;
            }
            set
            {
                _data.firstRestaurantClickNextButton = value;
                Save();
            }
        }

        public bool FirstPhotoNextButton
        {
            get
            {
                return _data.firstPhotoNextButton;
            }
            set
            {
                _data.firstPhotoNextButton = value;
                Save();
            }
        }

        public bool isFirstFlow
        {
            get
            {
                return _data.isFirstFlow;
            }
            set
            {
                _data.isFirstFlow = value;
                Save();
            }
        }

        public System.DateTime CloseAppTime
        {
            get
            {
                return _data.CloseAppTime;
            }
            set
            {
                _data.CloseAppTime = System.DateTime.Now;
                Save();
            }
        }

        public int PermissionRequestFlag
        {
            get
            {
                return _data.permissionRequestFlag;
            }
            set
            {
                _data.permissionRequestFlag = value;
                Save();
            }
        }

        /// <summary>
        /// Reads and writes the canShowRv field despite the property's name.
        /// </summary>
        public bool CanShowAds
        {
            get
            {
                return _data.canShowRv;
            }
            set
            {
                _data.canShowRv = value;
                Save();
            }
        }

        /// <summary>
        /// Keyed by the enum member's name only, so members of different enums with the same name
        /// share one entry; true means the name is not yet in the joined string.
        /// </summary>
        public bool firstEnterScene(System.Enum pSceneId)
        {
            return !_data.firstEnterScenes.Contains(pSceneId.ToString());
        }

        /// <summary>
        /// The default pIsFirst false marks the scene entered by appending ';name', and true
        /// removes it so the scene counts as first again. Each branch saves only when the state
        /// changes, so repeating a call does nothing. For example, ';Home' becomes ';Home;Dress' on
        /// marking Dress, stays so on a second call, and returns to ';Home' with pIsFirst true.
        /// </summary>
        public void SetFirstEnteredScene(System.Enum pSceneId, bool pIsFirst = false)
        {
            if (pIsFirst && !firstEnterScene(pSceneId))
            {
                // Replace removes every occurrence of ';name', so a duplicate left in the string
                // is cleared too.
                _data.firstEnterScenes = _data.firstEnterScenes.Replace(";" + pSceneId.ToString(), string.Empty);
                Save();
            }
            else if (!pIsFirst && firstEnterScene(pSceneId))
            {
                _data.firstEnterScenes += ";" + pSceneId.ToString();
                Save();
            }
        }

        /// <summary>
        /// Returns the raw joined string, each name preceded by ';'.
        /// </summary>
        public string EnteredScenesString
        {
            get
            {
                return _data.firstEnterScenes;
            }
        }

        public string GetFinishedPhotoGestureTips()
        {
            return _data.finishedPhotoGestureTips;
        }

        /// <summary>
        /// Appends without checking for duplicates, so recording one tip twice stores it twice; the
        /// getter returns the raw ';'-separated string for callers to split.
        /// </summary>
        public void SetFinishedPhotoGestureTips(string pGestureTip)
        {
            _data.finishedPhotoGestureTips += ";" + pGestureTip;
            Save();
        }

        public bool firstMainEndRateUsUsed
        {
            get
            {
                return _data.firstMainEndRateUsUsed;
            }
            set
            {
                _data.firstMainEndRateUsUsed = value;
                Save();
            }
        }

        /// <summary>
        /// Backed by the dailyTime field; whatever time is assigned is saved as is.
        /// </summary>
        public System.DateTime nextDailyTime
        {
            get
            {
                return _data.dailyTime;
            }
            set
            {
                _data.dailyTime = value;
                Save();
            }
        }

        public bool firstMsgShowed
        {
            get
            {
                return _data.firstMsgShowed;
            }
            set
            {
                _data.firstMsgShowed = value;
                Save();
            }
        }

        public bool firstNextTowMsgShowed
        {
            get
            {
                return _data.firstMsgTwoNextShowed;
            }
            set
            {
                _data.firstMsgTwoNextShowed = value;
                Save();
            }
        }

        public bool dailyInvitationShowed
        {
            get
            {
                return _data.dailyInvitationShoed;
            }
            set
            {
                _data.dailyInvitationShoed = value;
                Save();
            }
        }

        public bool firstTrainingJumpingTipShowed
        {
            get
            {
                return _data.firstTrainingJumpingTipShowed;
            }
            set
            {
                _data.firstTrainingJumpingTipShowed = value;
                Save();
            }
        }

        public bool firstTrainingRotateTipShowed
        {
            get
            {
                return _data.firstTrainingRotateTipShowed;
            }
            set
            {
                _data.firstTrainingRotateTipShowed = value;
                Save();
            }
        }

        public bool firstTrainingRorateBreakTipShowed
        {
            get
            {
                return _data.firstTrainingRorateBreakTipShowed;
            }
            set
            {
                _data.firstTrainingRorateBreakTipShowed = value;
                Save();
            }
        }

        

        public int ShowCompleteTimes
        {
            get
            {
                return _data.showCompleteTimes;
            }
            set
            {
                _data.showCompleteTimes = value;
                Save();
            }
        }

        public int ShowVideoTotalNum
        {
            get
            {
                return _data.showVideoTotalNum;
            }
            set
            {
                _data.showVideoTotalNum = value;
                Save();
            }
        }

        public int ShowTeachStep
        {
            get
            {
                return _data.showTeachStep;
            }
            set
            {
                _data.showTeachStep = value;
                Save();
            }
        }

        /// <summary>
        /// Builds a new CocoCharacterRecordData from the stored JSON string on every read, so
        /// changes to the returned object are not kept unless passed back through
        /// SetCharacterRecord.
        /// </summary>
        public CocoCharacterRecordData GetCharacterRecordData {
            get {
                return new CocoCharacterRecordData(_data.characterRecordData);
            }
        }

        /// <summary>
        /// Overwrites the whole stored record with one built from the enum member's name and the
        /// list; the previous record is not merged.
        /// </summary>
        public void SetCharacterRecord (System.Enum pType, List<string> pClothList) {
            CocoCharacterRecordData _targetData = new CocoCharacterRecordData(pType.ToString(), pClothList);
            _data.characterRecordData = _targetData.ToJsonString();
            Save ();
        }

        /// <summary>
        /// Serializes the given record with ToJsonString and replaces the stored string.
        /// </summary>
        public void SetCharacterRecord (CocoCharacterRecordData pTargetData) {
            _data.characterRecordData = pTargetData.ToJsonString();
            Save ();
        }

        public int IsGodOrReset 
        {
            get {
                return _data.isGodOrReset;
            }

            set {
                _data.isGodOrReset = value;
                Save();
            }
        }

        /// <summary>
        /// The getter hands out the stored list itself, so calling Add or Remove on it changes the
        /// record without a Save; AddShowRecordData and RemoveShowRecordData save after each
        /// change.
        /// </summary>
        public List<string> ShowRecordList {
            get {
                return _data.showRecordList;
            }

            set {
                _data.showRecordList = value;
                Save();
            }
        }

        public void AddShowRecordData (string pTargetData) {
            // Adds without any limit or duplicate check and saves right away.
            _data.showRecordList.Add(pTargetData);
            Save();
        }

        /// <summary>
        /// RemoveAt throws ArgumentOutOfRangeException for an index outside 0 to Count-1, before
        /// Save runs.
        /// </summary>
        public void RemoveShowRecordData (int pIndex) {
            _data.showRecordList.RemoveAt(pIndex);
            Save();
        }

        /// <summary>
        /// Counts are keyed by the id's name; the first call for a scene inserts 0 and then
        /// increments, so it stores 1 and saves.
        /// </summary>
        public void AddSceneCompleteCount (GameSceneId id) {
            if (!_data.SceneCompletCount.ContainsKey(id.ToString()))
            {
                _data.SceneCompletCount.Add(id.ToString(), 0);
            }

            _data.SceneCompletCount[id.ToString()]++;
            Save();
        }

        /// <summary>
        /// A missing scene gets a zero entry without calling Save, so even this read changes the
        /// in-memory dictionary, and it returns 0.
        /// </summary>
        public int GetSceneCompleteCount(GameSceneId id) {
            if (!_data.SceneCompletCount.ContainsKey(id.ToString()))
            {
                _data.SceneCompletCount.Add(id.ToString(), 0);
            }
            return _data.SceneCompletCount[id.ToString()];
        }

        /// <summary>
        /// 設置一個新的可維護鍵值資料 string
        /// </summary>
        /// <param name="pTargetKey">Target key.</param>
        /// <param name="pTargetValue">Target value.</param>
        public void SetString (string pTargetKey, string pTargetValue) {
            // Removing an existing key first keeps Add from throwing on a duplicate, so this
            // overwrites; a null key makes the dictionary throw ArgumentNullException.
            Dictionary<string, string> _targetRecordData = _data.stringKeyValueDic;
            if (_targetRecordData.ContainsKey (pTargetKey)) {
                _targetRecordData.Remove (pTargetKey);
            }
            _targetRecordData.Add (pTargetKey, pTargetValue);
            Save ();
        }

        /// <summary>
        /// 使用指定的鍵值查詢遊戲內的資料 string
        /// </summary>
        /// <returns>The string.</returns>
        /// <param name="pTargetKey">Target key.</param>
        public string GetString (string pTargetKey) {
            // A missing key returns an empty string, the same as a stored empty value; use
            // HasStringKey to tell them apart.
            Dictionary<string, string> _targetRecordData = _data.stringKeyValueDic;
            if (_targetRecordData.ContainsKey (pTargetKey)) {
                return _targetRecordData [pTargetKey];
            } else {
                return string.Empty;
            }
        }

        /// <summary>
        /// 藉由key來確認是否有已經紀錄過了 string
        /// </summary>
        /// <returns><c>true</c>, if string key was hased, <c>false</c> otherwise.</returns>
        /// <param name="pTargetKey">Target key.</param>
        public bool HasStringKey (string pTargetKey) {
            // Same test as GetString's branch; this check never changes the dictionary.
            Dictionary<string, string> _targetRecordData = _data.stringKeyValueDic;
            if (_targetRecordData.ContainsKey (pTargetKey)) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Same overwrite-then-save pattern as SetString, on the int dictionary.
        /// </summary>
        public void SetInt (string pTargetKey, int pTargetValue) {
            Dictionary<string, int> _targetRecordData = _data.intKeyValueDic;
            if (_targetRecordData.ContainsKey (pTargetKey)) {
                _targetRecordData.Remove (pTargetKey);
            }
            _targetRecordData.Add (pTargetKey, pTargetValue);
            Save ();
        }

        /// <summary>
        /// A missing key returns -1, which a stored -1 also returns; check HasIntKey when -1 is a
        /// valid value.
        /// </summary>
        public int GetInt (string pTargetKey) {
            Dictionary<string, int> _targetRecordData = _data.intKeyValueDic;
            if (_targetRecordData.ContainsKey (pTargetKey)) {
                return _targetRecordData [pTargetKey];
            } else {
                return -1;
            }
        }

        public bool HasIntKey (string pTargetKey) {
            Dictionary<string, int> _targetRecordData = _data.intKeyValueDic;
            if (_targetRecordData.ContainsKey (pTargetKey)) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Same overwrite-then-save pattern, on the bool dictionary.
        /// </summary>
        public void SetBool (string pTargetKey, bool pTargetValue) {
            Dictionary<string, bool> _targetRecordData = _data.boolKeyValueDic;
            if (_targetRecordData.ContainsKey (pTargetKey)) {
                _targetRecordData.Remove (pTargetKey);
            }
            _targetRecordData.Add (pTargetKey, pTargetValue);
            Save ();
        }

        /// <summary>
        /// The &amp;&amp; short-circuit skips the indexer for a missing key, so that case returns
        /// false instead of throwing KeyNotFoundException.
        /// </summary>
        public bool GetBool (string pTargetKey) {
            Dictionary<string, bool> _targetRecordData = _data.boolKeyValueDic;
            return _targetRecordData.ContainsKey (pTargetKey) && _targetRecordData [pTargetKey];
        }

        /// <summary>
        /// Needed to tell a stored false from a missing key, since GetBool returns false for both.
        /// </summary>
        public bool HasBoolKey (string pTargetKey) {
            Dictionary<string, bool> _targetRecordData = _data.boolKeyValueDic;
            if (_targetRecordData.ContainsKey (pTargetKey)) {
                return true;
            } else {
                return false;
            }
        }
    }
}
