/*
 * Shows the ranking popup. On registration it scales in, builds the other players' entries from
 * GameData plus one entry for the local player, and sorts them by fan count into the row objects.
 * It then tweens the scroll grid toward the local player's row. Opening logs an analytics event
 * whose rank carries a Same_/Up_/Down_ prefix, set by comparing the current rank with the rank
 * stored when the popup last closed; unregistering stores that rank again. Both close paths can
 * spawn a phone-message popup, clear isShowRankPar, close the modal and dispatch
 * CloseRankAndVideoSignal.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;
using System.Linq;
using System.Collections.Generic;

public class RankPrefabView : GameView {

	/// <summary>
	/// Row objects indexed by sorted position; changeData reads one per rankList entry, so there
	/// must be at least getLevelCount() rows.
	/// </summary>
	public GameObject[] rankLines;
	private List<RankList> rankList;
	public GameObject rankPar;
	public GameObject rankGride;

	[Inject]
	public SoundManager soundManager{ get; set; }

	[Inject]
	public GameRecordStateModel recordStateModel{ get; set; }

	[Inject]
	public GameData gameData{ get; set; }

	[Inject]
	public CloseRankAndVideoSignal closeSignal{ get; set; }

	[Inject]
	public GamePluginManager pluginMgr{ get;set; }

	[Inject]
	public GameCommonIdButtonSignal commonIdButtonSignal{ get;set; }

	[Inject]
	public SendGameSceneIdSignal sendIdSignal{ get;set; }

	/// <summary>
	/// Row that shows the local player, set in changeData; null before that, hence the check in
	/// OnEnable.
	/// </summary>
	private RankItemView mMyRankItemView;

	[Inject]
	public IModalityManager modalityManager{ get; set; }

	protected override void OnRegister ()
	{
		base.OnRegister ();
		gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;

		// 用來決定設置option显示的标志
		gameData.curMapPopupStatus = 1;

		// 这个是排行榜里面点击问号出现的红点，和之前存的红点不属于同一组，所以需要单独
		recordStateModel.SetBool("RankBar", true);
		commonIdButtonSignal.AddListener(commonIdButton);
		previewAppear ();
		changeData ();
		pluginMgr.LogStartEvent("RankingPopUp_duration_unlocked");
		// Prefix from comparing the current rank with the baseline saved by OnUnRegister, e.g.
		// rankValue 5 against a stored 3 gives "Up_5".
		if (!gameData.isFirstFlowOpenVideo) {
			string tmpPopLevel = "Same_";
			if (recordStateModel.rankValue == recordStateModel.RankPopShowLevel) {
				tmpPopLevel = "Same_";
			} else if (recordStateModel.rankValue > recordStateModel.RankPopShowLevel) {
				tmpPopLevel = "Up_";
			} else if (recordStateModel.rankValue < recordStateModel.RankPopShowLevel) {
				tmpPopLevel = "Down_";
			}
			// Key and value arrays are parallel, so their order must match.
			pluginMgr.LogEvent("Rank_PopUp_Open",new string[]{
				"Rank",
				"Game_Duration",
				"Session_Number",
				"Scene_Entries_Since_Last_Time"
			},new string[]{
				(tmpPopLevel + recordStateModel.rankValue.ToString()),
				recordStateModel.totalTime.ToString(),
				recordStateModel.totalSessionNum.ToString(),
				recordStateModel.EnterSceneCountWithRankPopClose.ToString()
			});
		}
		gameData.updateNewFlagUISignal.Dispatch ();
	}
	protected override void OnUnRegister ()
	{
		gameData.curMapPopupStatus = GameData.MapPopupStatus.None;
		commonIdButtonSignal.RemoveListener (commonIdButton);
		// Closes the duration event opened with the same name in OnRegister.
		pluginMgr.LogEndEvent ("RankingPopUp_duration_unlocked");
		Resources.UnloadUnusedAssets ();
		// The rank at close becomes the baseline for the next open's Same/Up/Down comparison, and
		// the entry counter restarts from zero.
		recordStateModel.RankPopShowLevel = recordStateModel.rankValue;
		recordStateModel.EnterSceneCountWithRankPopClose = 0;
		base.OnUnRegister ();
	}

	// 名字可能被改了，重新再get一次
	private void OnEnable()
	{
		if(mMyRankItemView != null)
		{
			mMyRankItemView.setMyRankName ();
		}
	}

	// 玩家头像事件监听
	void commonIdButton (GameButtonID pButtonId)
	{
		switch (pButtonId)
		{
			case GameButtonID.RankPlayerClick:
				pluginMgr.LogEvent ("Rank_PopUp_Use", "Click", "NewPicture");
				recordStateModel.SetBool ("RankIconHand", true);
				// The coroutine waits for the 0.4s scale-out before closing and switching scene.
				StartCoroutine (ClickRankPlayerIcon ());
				break;
			case GameButtonID.RankPlayerClickName:
				pluginMgr.LogEvent ("Rank_PopUp_Use", "Click", "NewName");
				recordStateModel.SetBool("RankNameHand", true);
				modalityManager.Add (new AppModalHandle ("UIPrefabs/HomeEditNameUIPrefab", IModalMaskType.NonMasked), true, false);
				break;
		}
	}

	// 調整流程，將播放動畫結束後跳轉時機放在關閉popup時
	IEnumerator ClickRankPlayerIcon()
	{
		LeanTween.scale (gameObject, Vector3.zero, 0.4f).setIgnoreTimeScale (true).setEase (LeanTweenType.easeInBack);
		yield return new WaitForSeconds(0.4f);

		if (gameData.curMsg == PhoneMsgType.FirstMainFinish) {
			GameObject phoneMsgObj = Instantiate(Resources.Load("PhoneMessage/MobileMessagePopup", typeof(GameObject))) as GameObject;
			phoneMsgObj.transform.SetParent(GameObject.FindWithTag("PhoneMessageParent").transform);
			phoneMsgObj.transform.localScale = Vector3.one;
			phoneMsgObj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		}

		gameData.isShowRankPar = false;
		GetComponent<AppModalView>().Close();
		closeSignal.Dispatch();
		// Set after the close signal and before the Home scene id is sent.
		gameData.isRankPopPlayerIconClick = true;
		sendIdSignal.Dispatch(GameSceneId.Home);
	}

	void Start(){

		// The rankPar effect and its sound play only when isShowRankPar is set and isRankDrop is
		// not; a set isRankDrop is consumed here without showing it.
		if(gameData.isShowRankPar){
			if(!gameData.isRankDrop){
				rankPar.SetActive(true);
				soundManager.PlaySound(new List<string>(){"9.99"},SoundLayer.Main, false);
			}
			else{
				gameData.isRankDrop = false;
			}
		}
	}

	void previewAppear()
	{
		gameObject.transform.localScale = Vector3.zero;
		LeanTween.scale(gameObject, Vector3.one, 0.4f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
	}

	public void prefabViewDisAppear () {
		soundManager.PlaySound (CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
		StartCoroutine (showDisAppear ());
	}

	IEnumerator showDisAppear(){
		LeanTween.scale (gameObject, Vector3.zero, 0.4f).setIgnoreTimeScale (true).setEase (LeanTweenType.easeInBack);
		yield return new WaitForSeconds(0.4f);

		if (gameData.curMsg == PhoneMsgType.FirstMainFinish) {
			GameObject phoneMsgObj = Instantiate(Resources.Load("PhoneMessage/MobileMessagePopup", typeof(GameObject))) as GameObject;
			phoneMsgObj.transform.SetParent(GameObject.FindWithTag("PhoneMessageParent").transform);
			phoneMsgObj.transform.localScale = Vector3.one;
			phoneMsgObj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		}

		gameData.isShowRankPar = false;
		GetComponent<AppModalView>().Close();
		closeSignal.Dispatch();
	}

	void changeData(){
		int mMyRankLevel = 20;//include 'you rank' and 'today top'

		// 没有把自己加进去就直接排序后，会出现自己被降级的情况
		//因為索引只有二十個，其中第一個是自己，所以需要-1
		rankList = new List<RankList>();
		// Walks indices from getLevelCount()-1 down to 1, skipping index 0; with a count of 20
		// that gives 19 other players, and the local player added below makes 20 rows.
		for (int i = gameData.getLevelCount() -1; i >0; i--)
		{
			rankList.Add(new RankList(gameData.getPlayerName(i), 0, gameData.getLevelNum(i),false));
		}
		rankList.Add(new RankList("Coco", recordStateModel.showTimes -1, recordStateModel.fansValue, true));
		// LINQ OrderByDescending is stable, so players with equal fans keep insertion order and
		// the local player, added last, sits below them.
		var sortedRankList = rankList.OrderByDescending (s => s.playerFans).ToList();
		for(int i = 0 ; i < rankList.Count ; i++){
			RankItemView itemView = rankLines[i].GetComponent<RankItemView>();
			itemView.mPlayerName.text = sortedRankList[i].playerName;
			itemView.mPlayerFans.text = sortedRankList[i].playerFans.ToString();
			if(sortedRankList[i].isMy){
				mMyRankItemView = itemView;
				itemView.setMyRank ();
				mMyRankLevel = i;
			}
		}
		// Target Y is -740 plus 100 per row above the player, e.g. row 5 gives -240 and row 0
		// gives -740; the grid is first placed at 964 and tweened down to it.
		float scrollValue = -540f + mMyRankLevel *100 - 200f;

		// The ScrollRect is disabled while the tween moves the grid; rankMoveEnd re-enables it
		// when the tween completes.
		rankGride.GetComponentInParent<ScrollRect>().enabled = false;
		rankGride.transform.localPosition = new Vector3(rankGride.transform.localPosition.x,964f,rankGride.transform.localPosition.z);
		LeanTween.moveLocalY(rankGride,scrollValue,1f).setEase(LeanTweenType.easeInBack).setOnComplete(rankMoveEnd);
	}
	void rankMoveEnd(){
		rankGride.GetComponentInParent<ScrollRect>().enabled = true;
	}



}
