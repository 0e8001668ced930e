/*
 * Runs a theatre dance show scene: it builds the dressed character, then moves through dance steps
 * (start check, stage design, dance design, playback, finish, video viewing and voting, final
 * score) driven by a step signal. OnRegister subscribes to the signals and starts InitCharacter.
 * InitCharacter dispatches the first step to ProcessDanceStepEvent, which stores each new step in
 * gameData.curDanceStep and starts the coroutines for it. Button names arrive through
 * ProcessNameButtonClick and usually become further step dispatches or level loads. Playback
 * records the outfit, stage, dance order, makeup and morph data into gameData.curRecordVideoData.
 * SaveRecordData stores it as JSON once the show is finished.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using TabTale;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// Scene view for the show. It listens to several shared signals and must remove the same
	/// listeners in OnUnRegister, because gameData and the signals can outlive this view.
	/// </summary>
	public class GameShowSceneManager : GameView, IBackButtonListener
	{	
		[Inject]
		public GamePlayerDressController dressController { get; set; }
		[Inject]
		public GameMainController mainController {get;set;}
		[Inject]
		public GameData gameData { get; set; }
		[Inject]
		public RequestPlayAnimSignal requestAnimSignal{ get; set; }
		[Inject]
		public GameDelayLoadLevelSignal delayLoadLevelSignal { get; set; }
		[Inject]
		public GameRecordStateModel recordStateModel { get; set; }
		[Inject]
		public SoundManager soundManager { get; set;	}
		[Inject]
		public GamePluginManager pluginManager { get;set; }
		[Inject]
		public ProcessDanceStepSignal danceStepSignal{ get; set; }
		[Inject]
		public GameCommonNameButtonSignal nameButtonSignal { get; set; }
		[Inject]
		public IModalityManager modalityManager { get; set;	}
		[Inject]
		public GameLoadLevelSignal loadLevelSignal { get; set; }
		[Inject]
		public GameShowMiniStoreSignal showMiniStoreSignal { get; set; }
		[Inject]
		public InventoryStateModel inventoryStateModel { get; set; }
		[Inject]
		public IBackButtonService backButtonService { get; set; }
		[Inject]
		public HandleCommonNameButtonSignal handleNameButtonSignal { get; set; }
		
		/// <summary>
		/// Animator controller given to the character in InitCharacter; its states ("Idle",
		/// "Entry", "Blend Tree", "End") and parameters ("Blend", "StartPos", "StartEntry",
		/// "StartEnd") are the ones this class drives by name.
		/// </summary>
		public RuntimeAnimatorController targetAnimController;
		
		private Animator characterAnimator;
		private GameCharacterController characterController;
		private GamePlayerShadowController shadowController;
		/// <summary>
		/// Shadow offset the character had before this scene, restored in OnUnRegister.
		/// </summary>
		private Vector3 shadowPosRecord = Vector3.zero;
		private Camera mMainCamera;
		
		private Transform mCharacterTrans;
		private SkinnedMeshRenderer[] mSkinnedMeshRenders;
		private Vector3 mOriginCharacterLocalScale;

		public GameObject curCurtainParent;
		public GameObject curMusicParent;
		public GameObject cameraAnimParent;
		public GameObject environmentParent;
		public GameObject animPlayProcessUI;
		public GameObject pauseButton;
		public GameObject tipEffect;
		public GameObject roseParticle;
		public GameObject designDacneAudio;
		public GameObject votingJudgeUIParent;
		public GameObject[] votingStars;
		public GameObject votingStarsParent;
		public GameObject votingTip;
		public GameObject votingFinishedButton;
		public GameObject finishedParticleEffect;
		public Text votingNameTitile;
		public GameObject grayVotingShieldBg;
		public GameObject tipHandEffect;
		
		private int recordAnimIndex;
		private bool animChanged;
		
		private float animDuration;
		private bool characterActiveStatus;
		
		/// <summary>
		/// Start at -1 so the first PlayDance or Finished step always differs from the stored
		/// counters and increments them once. A replay within the same scene then sees equal values
		/// and does not count again.
		/// </summary>
		private int curShowTimes = -1;
		private int curCompleteTimes = -1;
		
		/// <summary>
		/// True while the voting countdown runs; blocks a second "VotingClosePopup" from starting
		/// another countdown.
		/// </summary>
		private bool showTimeCount;
		
		/// <summary>
		/// Only true during PlayDance, after its setup; every other step clears it so pausing is
		/// ignored there.
		/// </summary>
		private bool canPauseGame;
		/// <summary>
		/// Marks that a "Voting_duration_unlocked" start was reported and still needs its matching
		/// end report.
		/// </summary>
		private bool isProcessVotingFlurry;
		/// <summary>
		/// True only while the dance moves play; PauseAnimBgMusic touches the music source only in
		/// this window.
		/// </summary>
		private bool isProcessDance;
		/// <summary>
		/// Shared stop flag for StartPlayCameraAnim loops; clearing it ends the running
		/// camera-follow coroutine.
		/// </summary>
		private bool isCameraAnimPlaying;
		
		public DanceStep initDanceStep;
		private int curShowVideoIndex;
		/// <summary>
		/// Guards SaveRecordData so a playback is saved at most once; reset when PlayDance starts.
		/// </summary>
		private bool recordDataSaved;
		
		protected override void OnRegister()
		{
			base.OnRegister();
			
			// Scene music stops on entry. Loading is marked delayed until InitCharacter finishes
			// and dispatches false.
			soundManager.StopSoundLayer(SoundLayer.Music);			
			delayLoadLevelSignal.Dispatch(true);
			
			//		Main Camera
			mMainCamera = Camera.main;
			// Fixed camera pose for the scene start; later steps move the camera again.
			mMainCamera.transform.localPosition = new Vector3(0f, 3.3f, 12f);
			mMainCamera.transform.localEulerAngles = new Vector3(10f, 180f, 0f);
			mMainCamera.transform.localScale = Vector3.one;
			
			// Voting UI starts hidden by zero scale rather than deactivation, so the tweens and
			// scale checks used later still work on it.
			votingStarsParent.transform.localScale = Vector3.zero;
			grayVotingShieldBg.SetActive(false);
			
			//	Voting Judge UI
			votingJudgeUIParent.transform.GetChild(0).localScale = Vector3.zero;
			votingJudgeUIParent.transform.GetChild(1).localScale = Vector3.zero;
			
			// Random.Range with ints excludes the upper bound, so any index from 0 to
			// getLevelCount() - 1 can be picked.
			votingNameTitile.text = gameData.getPlayerName(Random.Range(0, gameData.getLevelCount()));	
			
			gameData.processRecordVideoSignal.AddListener(ProcessRecordVideoEvent);
			
			//		Voting Judge Star Selected Signal Handle
			nameButtonSignal.AddListener(ProcessNameButtonClick);
			//		change step index signal
			danceStepSignal.AddListener(ProcessDanceStepEvent);
			//		Character Blend Index Change Event
			gameData.curDanceShowAnimSignal.AddListener (ProcessDanceSkillItemSelectEvent);

			// Fresh record container; PlayDance replaces it again before recording.
			gameData.curRecordVideoData = new RecordVideoData();

            SubscribeToBackButtonEvent();

			// Character setup waits on frames, so it runs as a coroutine after all listeners are
			// attached.
			StartCoroutine(InitCharacter());
		}

		protected override void OnUnRegister()
		{	
			// Null only if InitCharacter never got past the cloth wait or the character has no
			// shadow component.
			if(shadowController != null)
			{	
				shadowController.offsetPos = shadowPosRecord;
			}
			if(characterAnimator != null)
				characterAnimator.runtimeAnimatorController = null;
			
			// Still on Start means the entry limit popup was open, whose "Theatre_Scene" duration
			// was started in StartCheckStarNum; it is ended here.
			if(gameData.curDanceStep == DanceStep.Start)
			{
				pluginManager.ShowSceneEndDurationFlurry("Theatre_Scene", true);
			}
			if(isProcessVotingFlurry)
			{
				isProcessVotingFlurry = false;
				pluginManager.ShowSceneEndDurationFlurry("Voting_duration_unlocked", false);
			}
			pluginManager.ShowSceneEndDurationFlurry("Theater", false);
			
            UnSubscribeFromBackButtonEvent();

			// Listener removals mirror the AddListener calls in OnRegister.
			gameData.isLimitShowScene = false;
			gameData.processRecordVideoSignal.RemoveListener(ProcessRecordVideoEvent);
			nameButtonSignal.RemoveListener(ProcessNameButtonClick);
			danceStepSignal.RemoveListener(ProcessDanceStepEvent);
			gameData.curDanceShowAnimSignal.RemoveListener (ProcessDanceSkillItemSelectEvent);
			
			gameData.ResetDanceData();
			
			// Scene references are cleared at teardown; coroutines or tweens still running
			// afterwards would see nulls.
			targetAnimController = null;
			curCurtainParent = null;
			curMusicParent = null;
			cameraAnimParent = null;
			environmentParent = null;
			animPlayProcessUI = null;
			pauseButton = null;
			tipEffect = null;
			roseParticle = null;
			designDacneAudio = null;
			
			base.OnUnRegister();
		}		
		
		/// <summary>
		/// Creates the main character, parks it 10 units below the stage, waits until all cloth is
		/// ready, adjusts the shadow, computes the score parts, then dispatches initDanceStep and
		/// releases the level load delay.
		/// </summary>
		IEnumerator InitCharacter ()
		{
			characterController = dressController.CreateMainCharacter( 
				true );
			
			mCharacterTrans = characterController.mCharacterTrans;
			
			mOriginCharacterLocalScale = mCharacterTrans.localScale;
			
			dressController.mCharacterRootTrans.localPosition = Vector3.zero;
			dressController.mCharacterRootTrans.localEulerAngles = Vector3.zero;
			// Hidden below the stage until a step places it at Vector3.zero.
			mCharacterTrans.localPosition = Vector3.down * 10f;
			characterController.MakeCharacterFaceToCamera(mMainCamera.transform, null);
			
			characterAnimator = mCharacterTrans.GetComponent<Animator>();
			characterAnimator.runtimeAnimatorController = targetAnimController;
			
			if(soundManager.IsLayerMuted(SoundLayer.Music))
			{
				StopAnimBgMusic(true);
			}			
			
			// Polls once per frame; nothing below runs until the outfit has finished loading.
			while ( !characterController.IsAllClothReady )
				yield return new WaitForEndOfFrame();
			
			shadowController = mCharacterTrans.GetComponent<GamePlayerShadowController>();
			if(shadowController != null)
			{
				shadowPosRecord = shadowController.offsetPos;
				// The shadow is lifted to 0.01 above ground for this stage; the old offset is kept
				// for OnUnRegister.
				shadowController.offsetPos = Vector3.up * 0.01f;
			}	
			
			if(dressController.mCharacterTrans != null)
			{				
				characterActiveStatus = dressController.mCharacterTrans.gameObject.activeSelf;
				// The character is forced active so GetComponentsInChildren also finds renderers
				// that were inactive.
				dressController.mCharacterTrans.gameObject.SetActive(true);				
				mSkinnedMeshRenders = dressController.mCharacterTrans.GetComponentsInChildren<SkinnedMeshRenderer>();
			}		
			
			yield return new WaitForEndOfFrame();
			
			gameData.setTargetMorphValueSignal.Dispatch(mCharacterTrans);			
			gameData.DressUpScore = characterController.GetDressScore();
			gameData.MakeUpScore = gameData.GetMakeupScore();
			// Hair salon adds 480 only when its scene value is exactly 100, otherwise 0.
			gameData.HairSalonScore = gameData.GetSceneValue(GameSceneId.HairSalon) == 100f?480:0;
			// Goes through ProcessDanceStepEvent, which ignores it if gameData.curDanceStep
			// already equals initDanceStep.
			danceStepSignal.Dispatch(initDanceStep);
			
			recordAnimIndex = characterAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;
			
			delayLoadLevelSignal.Dispatch(false);
			recordStateModel.SetFirstEnteredScene( GameSceneId.Show, false);
		}
		
		/// <summary>
		/// Maps UI button names to actions. Most cases dispatch a dance step or load another level;
		/// unknown names do nothing.
		/// </summary>
		private void ProcessNameButtonClick(string pButtonName)
		{
			switch (pButtonName) 
			{
			case "ShowBackToMap":
				gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
				pluginManager.SceneBackToMapFlurry(GameSceneId.Show, "unlocked");
				loadLevelSignal.Dispatch(GameSceneId.Map);				
				break;
			case "SwitchToDesignStage":	
			
				// Returning to stage design is reported only when showTimes is not 1.
				if(recordStateModel.showTimes != 1)
				{
					pluginManager.ShowSceneProcessFlurry("Back_to_Stage_Design", false);
				}
				
				danceStepSignal.Dispatch(DanceStep.DesignStage);
				break;
			case "SwitchToDesignDance":				
				pluginManager.ShowSceneProcessFlurry("Completed_Stage_Design", recordStateModel.showTimes == 1);
				
				danceStepSignal.Dispatch(DanceStep.DesignDance);
				break;
				
			case "SwitchToPlayDance":				
				danceStepSignal.Dispatch(DanceStep.PlayDance);
				break;
				
			case "ShowFinalScoreClose":
				ResetVotingJudgeUI();
				pluginManager.SceneBackToMapFlurry(GameSceneId.Show, "ShowFinalScorePopup", "unlocked");
				
				gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
				loadLevelSignal.Dispatch(GameSceneId.Map);
				
				break;
			case "ShowFinalScoreNext":
				
				// After the second show, Next goes back to the map; otherwise it goes to the photo
				// studio.
				if(recordStateModel.showTimes == 2)
				{
					pluginManager.SceneBackToMapFlurry(GameSceneId.Show, "ShowFinalScorePopup", "unlocked");
					
					gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
					loadLevelSignal.Dispatch(GameSceneId.Map);			
					
					ResetVotingJudgeUI();
				}
				else	
				{
					ResetVotingJudgeUI();
					
					gameData.ClickEnteySceneType = EnteySceneClickType.From_Done_Click;
					loadLevelSignal.Dispatch(GameSceneId.PhotoStudio);				
				}
				
				break;
			case "ShowFinalScoreReplay":					
				
				ResetVotingJudgeUI();
				danceStepSignal.Dispatch(DanceStep.DesignDance);				
				break;
				
			case "ViewVideoClose":				
				danceStepSignal.Dispatch(DanceStep.ViewVideo);
				break;
			case "VideoBack":
				environmentParent.SetActive(true);				
				break;
			case "DancePause":
				ProcessGamePause(true);				
				break;
			case "ShowPauseClose":
				ProcessGamePause(false);
				break;
			case "ShowPauseHome":
				ProcessGamePause(false);				
				
				// Pause is always closed first; leaving for the map happens only when showTimes is
				// not 2.
				if(recordStateModel.showTimes != 2)
				{
					pluginManager.SceneBackToMapFlurry(GameSceneId.Show, "ShowPausePopup", "unlocked");					
					
					gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
					loadLevelSignal.Dispatch(GameSceneId.Map);
				}				
				break;
				
			case "ShowLimitClose":
				

				pluginManager.SceneBackToMapFlurry(GameSceneId.Show, "ShowCheckStarPopup", "Locked");	
				
				gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
				loadLevelSignal.Dispatch(GameSceneId.Map);
				break;
			case "LimitGoScene":
				
				// Random destination among unlocked scenes. Clinic and Spa are added only when
				// their product is owned, so the list has 5 to 7 entries and the int Random.Range
				// can pick any of them.
				List<GameSceneId> sceneIdsForlock = new List<GameSceneId>();
				if(inventoryStateModel.HasItem(gameData.GetProductBundleIdentifier(GameProductId.Clinic)))
				{
					sceneIdsForlock.Add(GameSceneId.Clinic);
				}
				sceneIdsForlock.Add(GameSceneId.Dress);
				sceneIdsForlock.Add(GameSceneId.HairSalon);
				sceneIdsForlock.Add(GameSceneId.MakeUp);
				sceneIdsForlock.Add(GameSceneId.Restaurant);
				if(inventoryStateModel.HasItem(gameData.GetProductBundleIdentifier(GameProductId.Spa)))
				{
					sceneIdsForlock.Add(GameSceneId.Spa);
				}
				sceneIdsForlock.Add(GameSceneId.TrainingRoom);
				
				int index = Random.Range(0, sceneIdsForlock.Count);
				
				gameData.ClickEnteySceneType = EnteySceneClickType.From_Done_Click;
				loadLevelSignal.Dispatch(sceneIdsForlock[index]);
				break;
			case "LimitGoStore":			
				gameData.LimitShowSceneProductId = GameProductId.UltimateDance;				
				gameData.isLimitShowScene = true;	
				showMiniStoreSignal.Dispatch(false);
				break;
			case "VotingPlayButton":				
				// The stage is hidden while the recorded video plays; "VideoBack" shows it again.
				environmentParent.SetActive(false);	
				
				ResetVotingJudgeUI();
				
				gameData.playRecordVideoSignal.Dispatch(string.Empty, true);
				
				break;
			// Button names are zero based while ProcessStars takes a count, so "VotingStar0" fills
			// one star and "VotingStar4" fills all five.
			case "VotingStar0":				
				ProcessStars(1, true);
				break;
			case "VotingStar1":				
				ProcessStars(2, true);
				break;
			case "VotingStar2":				
				ProcessStars(3, true);
				break;
			case "VotingStar3":				
				ProcessStars(4, true);
				break;
			case "VotingStar4":				
				ProcessStars(5, true);
				break;
			case "VotingClosePopup":
				// Only the first close click starts the countdown; later clicks are ignored until
				// it resets showTimeCount.
				if(showTimeCount == false)
				{
					showTimeCount = true;
					
					votingStarsParent.transform.localScale = Vector3.zero;

					pluginManager.RecordFirstFlowFlurry("FirstTimeFlow_Theater_Voting_Completed");
					pluginManager.RecordDicFlurry("Theater_Voting_Completed");
					
					StartCoroutine(StartTimeCountToFinalScore());
				}
				
				break;		
			case "VotingFinishedToScore":
				// Delays the final score step by 0.8 seconds via Invoke, which uses scaled time.
				Invoke("ProcessDelayToFinalScoreStep", 0.8f);
				break;
			case "ShowVotingStarsUI":
				// Clears all stars first, then pops the stars panel from zero to full scale in 0.3
				// seconds; the tip shows when the tween completes.
				ProcessStars(0);
				votingStarsParent.transform.localPosition = Vector3.zero;
				votingStarsParent.transform.localScale = Vector3.zero;
				LeanTween.scale(votingStarsParent, Vector3.one, 0.3f).setOnComplete(ShowVotingTip).setEase(LeanTweenType.easeOutBack);
				break;
			}
		}
		
		/// <summary>
		/// The hand tip shows only while exactly one show video has been saved; any other count, or
		/// false, hides it.
		/// </summary>
		void EnableTeachTip(bool pEnable)
		{
			if(recordStateModel.ShowVideoTotalNum == 1 && pEnable)
			{
				tipHandEffect.SetActive(true);									
			}
			else
			{
				tipHandEffect.SetActive(false);
			}
		}
		
		/// <summary>
		/// Shows the countdown child of the judge panel and counts 3, 2, 1, 0 at one second each,
		/// about four seconds in all. It then hides the panel 400 units down, ends voting tracking
		/// and dispatches ShowFinalScore.
		/// </summary>
		IEnumerator StartTimeCountToFinalScore()
		{
			votingJudgeUIParent.transform.localPosition = Vector3.zero;
			votingJudgeUIParent.transform.localScale = Vector3.one;
			votingJudgeUIParent.transform.GetChild(0).localScale = Vector3.zero;
			votingJudgeUIParent.transform.GetChild(1).localScale = Vector3.one;
			// Needs child 1 of the panel to have a second child that holds the Text.
			Text timerText = votingJudgeUIParent.transform.GetChild(1).GetChild(1).GetComponent<Text>();
			for(int i = 3; i >= 0; i--)
			{
				timerText.text = i.ToString();
				yield return new WaitForSeconds(1f);
			}		
			
			votingJudgeUIParent.transform.localPosition = Vector3.down * 400f;		
			grayVotingShieldBg.SetActive(false);
			
			if(isProcessVotingFlurry)
			{
				isProcessVotingFlurry = false;
				pluginManager.ShowSceneEndDurationFlurry("Voting_duration_unlocked", false);
			}
			
			yield return new WaitForEndOfFrame();
			// Cleared one frame before the step change so a new close click can start a new
			// countdown.
			showTimeCount = false;
			danceStepSignal.Dispatch(DanceStep.ShowFinalScore);
		}
		
		private void ProcessDelayToFinalScoreStep()
		{
			danceStepSignal.Dispatch(DanceStep.ShowFinalScore);
		}
		
		/// <summary>
		/// The tip appears until a star is clicked once, which stores "ShowVotingStarsUITip".
		/// </summary>
		private void ShowVotingTip()
		{
			if(!recordStateModel.HasBoolKey("ShowVotingStarsUITip"))
			{
				votingTip.SetActive(true);	
			}
		}
		
		/// <summary>
		/// Fills the first pStarCount of five star icons. A click also stores the tip flag, spawns
		/// a particle at the finish button and restarts its pop tween, which then loops via
		/// PingpongAnim.
		/// </summary>
		private void ProcessStars(int pStarCount, bool pIsClicked = false)
		{
			if(pIsClicked)
			{
				recordStateModel.SetBool("ShowVotingStarsUITip", true);
				
				GameObject particleEffect = GameObject.Instantiate(finishedParticleEffect);
				particleEffect.layer = votingFinishedButton.layer;
				particleEffect.transform.localScale = Vector3.one;				
				particleEffect.transform.position = votingFinishedButton.transform.position;
				
				// Cancelling first stops the ping-pong loop from a previous click before the
				// button is scaled again.
				LeanTween.cancel(votingFinishedButton);
				votingFinishedButton.transform.localScale = Vector3.zero;
				LeanTween.scale(votingFinishedButton, Vector3.one * 1f, 1f).setEase(LeanTweenType.easeOutElastic).setOnComplete(PingpongAnim);
			}
			
			votingTip.SetActive(false);
			// All five star fills are cleared first and then the first pStarCount are filled.
			// pStarCount must stay within 0..5 to match the votingStars array.
			for(int i = 0; i < 5; i++)
			{
				votingStars[i].transform.GetChild(0).localScale = Vector3.zero;
			}
			
			for(int i = 0; i < pStarCount; i++)
			{
				votingStars[i].transform.GetChild(0).localScale = Vector3.one;
			}
		}
		
		private void PingpongAnim()
		{
			// Loops the finish button between its scale and 1.1 times it until cancelled on the
			// next click.
			LeanTween.scale(votingFinishedButton, Vector3.one * 1.1f, 1f).setLoopPingPong();
		}
		
		void OnApplicationFocus(bool pFocus)
		{
			if(pFocus == false)
			{
				pluginManager.StartAppCloseFlurryForPartyDance(gameData.curDanceStep);
			}
		}

		void OnApplicationPause( bool pPause )
		{
			// Ignored in the macOS editor.
			if ( Application.platform == RuntimePlatform.OSXEditor )
				return;
			
			if(gameData.curDanceStep != DanceStep.PlayDance)
				return;
			
			// Only the resume call acts: when the app comes back during PlayDance,
			// ProcessGamePause(true) opens the pause UI.
			if(!pPause)
				ProcessGamePause( !pPause );
		}
		
		void OnApplicationQuit()
		{
			pluginManager.StartAppCloseFlurryForPartyDance(gameData.curDanceStep);
		}
		
		/// <summary>
		/// Pauses or resumes playback through Time.timeScale, the shared sound layers and
		/// pauseGameSignal. It does nothing unless canPauseGame is set, which only PlayDance does.
		/// </summary>
		private void ProcessGamePause(bool pIsPause)
		{
			if(!canPauseGame)
			{
				return;
			}
			
			pauseButton.SetActive(pIsPause);
			
			if(pIsPause)
			{
				// Checking timeScale keeps repeated pause requests from stacking pause popups;
				// resume likewise acts only when already paused.
				if(Time.timeScale != 0)
				{
					modalityManager.Add ( new AppModalHandle("UIPrefabs/ShowPauseUIPrefab", IModalMaskType.NonMasked ), true, false);
					Time.timeScale = 0;
					PauseAnimBgMusic(true);
					gameData.pauseGameSignal.Dispatch(true);
				}
			}
			else
			{
				if(Time.timeScale == 0)
				{
					Time.timeScale = 1;
					PauseAnimBgMusic(false);
					gameData.pauseGameSignal.Dispatch(false);
				}
			}
		}
		
		/// <summary>
		/// Plays the selected dance move. Indices outside 0..22 are ignored, and so is the one the
		/// Blend parameter already holds.
		/// </summary>
		private void ProcessDanceSkillItemSelectEvent(int pAnimIndex)
		{
			if(characterAnimator == null)
				return;
			
			if(pAnimIndex < 0 || pAnimIndex > 22)
				return;
			
			// The float is truncated to int; CheckAnimStatus sets it to -1 on Idle so the same
			// move can be chosen again.
			if((int)characterAnimator.GetFloat("Blend") == pAnimIndex)
				return ;
			
			characterAnimator.SetFloat("Blend", pAnimIndex);
			characterAnimator.Play("Blend Tree", 0, 0);
		}

		/// <summary>
		/// While in DesignDance, checks each frame and sets Blend to -1 whenever the character is
		/// back in Idle. This clears the last selection so the equality check above does not block
		/// a repeat.
		/// </summary>
		IEnumerator CheckAnimStatus()
		{
			if(characterAnimator == null)
				yield break;
			
			while(gameData.curDanceStep == DanceStep.DesignDance)
			{
				yield return new WaitForEndOfFrame();
				
				if(characterAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
				{
					characterAnimator.SetFloat("Blend", -1);
				}
			}	
		}
		
		private void ProcessRecordVideoEvent( bool pIsPlay )
		{
			if(votingJudgeUIParent == null)
				return;
			
			// Hides the judge panel and grey shield while a recorded video plays and shows them
			// again when it stops.
			votingJudgeUIParent.transform.localScale = pIsPlay ? Vector3.zero : Vector3.one;	
			grayVotingShieldBg.SetActive(!pIsPlay);
		}
		
		/// <summary>
		/// Handles each dance step once: a step equal to the current one is ignored. It stores the
		/// step, clears canPauseGame and runs that step's camera, audio, animator and coroutine
		/// setup.
		/// </summary>
		private void ProcessDanceStepEvent(DanceStep pStep)
		{	
			if(gameData.curDanceStep == pStep)
				return;
			
			gameData.curDanceStep = pStep;
			
			canPauseGame = false;
			
			switch(pStep)
			{
			case DanceStep.Start:
				
				mMainCamera.transform.localPosition = new Vector3(-1.6f, 3.8f, 15f);
				mCharacterTrans.localPosition = Vector3.down * 10f;
				
				// Checks whether the show is unlocked before moving on to DesignStage.
				StartCoroutine(StartCheckStarNum());
				break;
				
			case DanceStep.DesignStage:
				
				pluginManager.StartSceneEntryFlurryForPartyDance(DanceStep.DesignStage);
				
				PlayAnimBgMusic();
				ChangeAudioVolume(1f);
				StopDesignDanceAudio();
				
				pluginManager.ShowSceneProcessFlurry("Start_Stage_Design_Scene", recordStateModel.showTimes == 1);
				
				if(recordStateModel.showTimes == 1)
				{
					pluginManager.LogEvent("Theather_Tutorial_Progress", "Progress", "Back_to_Stage_Design");
				}
				
				mMainCamera.transform.localPosition = new Vector3(-1.6f, 3.8f, 15f);
				
				mCharacterTrans.localPosition = Vector3.down * 10f;
				// Clearing StartPos and playing Idle from time 0 stops any dance state left from a
				// previous step.
				characterAnimator.SetBool("StartPos", false);
				characterAnimator.Play("Idle", 0 , 0f);
				break;
				
			case DanceStep.DesignDance:
				
				// Eight slots are cleared; animPlayProcessUI needs at least eight children for the
				// progress bars reset below.
				for(int i = 0; i < 8; i++)
				{
					gameData.setDanceItemListItemDataSignal.Dispatch(i, null);			
				}
				gameData.checkDesignDanceOverSignal.Dispatch();
				
				pluginManager.StartSceneEntryFlurryForPartyDance(DanceStep.DesignDance);
				for(int i = 0; i < 8; i++)
				{
					SetAnimPlayProgressUI(i, 0);
				}
				
				PlayAnimBgMusic();
				// Stage music plays at 0.4 volume under the separate design audio.
				ChangeAudioVolume(.4f);
				
				PlayDesignDanceAudio();
				
				mMainCamera.transform.localPosition = new Vector3(0f, 2.8f, 9.5f);
				mMainCamera.transform.localEulerAngles = new Vector3(10f, -180f, 0f);
				if(curCurtainParent != null && curCurtainParent.GetComponentInChildren<Animator>() != null)
				{
					Animator animator = curCurtainParent.GetComponentInChildren<Animator>();
					animator.Play("Idle", 0, 0f);
				}				
				mCharacterTrans.localPosition = Vector3.zero;
				characterAnimator.SetBool("StartPos", false);
				characterAnimator.SetBool("StartEntry", false);
				characterAnimator.SetBool("StartEnd", false);
				characterAnimator.Play("Idle", 0 , 0f);
				
				// Ends by itself once the step leaves DesignDance.
				StartCoroutine(CheckAnimStatus());
				break;
				
			case DanceStep.PlayDance:
				
				pluginManager.StartSceneEntryFlurryForPartyDance(DanceStep.PlayDance);
				pluginManager.ShowSceneProcessFlurry("Completed_Show_Design", recordStateModel.showTimes == 1);
				
				ChangeAudioVolume(0f);
				StopDesignDanceAudio();
				
				// Taken before the increment below, so the progress reset log checks the value
				// from before this show.
				int currentTimes = recordStateModel.showTimes;
				
				if(recordStateModel.showTimes == 1)
				{
					gameData.curMsg = PhoneMsgType.FirstMainFinish;
				}
				
				gameData.isEnteredShow = true;
				
				// Increments showTimes once per scene; a replay that reaches PlayDance again finds
				// curShowTimes equal and skips it. Example: showTimes 1 and curShowTimes -1 give
				// showTimes 2, and a replay keeps it at 2.
				if(curShowTimes != recordStateModel.showTimes)
				{
					recordStateModel.showTimes++;
					
					curShowTimes = recordStateModel.showTimes;
				}				
				
				gameData.sceneIdList = new List<GameSceneId>();
				recordStateModel.currentStar = 0;
				recordDataSaved = false;
				
				gameData.lastStarCount = recordStateModel.currentStar;
				
				if(currentTimes > 1 && !inventoryStateModel.HasItem(gameData.GetProductBundleIdentifier(GameProductId.UltimateDance)))
				{
					pluginManager.LogEvent("Theather_Progress_Bar_reset");
				}
				
				// A new record is built before the playback coroutines start, so every Record call
				// appends to empty fields.
				gameData.curRecordVideoData = new RecordVideoData();
				RecordClothData();
				RecordSceneModelsData();
				RecordCharacterAnims();
				RecordMakeupData();
				RecordMorphData();
				// StartRecordTime and StartPlayDanceAnims both end on their own once the step
				// leaves PlayDance.
				StartCoroutine(StartRecordTime());
				
				// Pausing is allowed only after the setup above, and only until the next step
				// change.
				canPauseGame = true;
				
				SetDesignDanceScore();
				
				mCharacterTrans.localPosition = Vector3.down * 10f;
				characterAnimator.SetBool("StartPos", false);
				characterAnimator.Play("Idle", 0 , 0f);
				
				gameData.EffectsScore = 0;
				gameData.listRecordDanceEffect = new List<string>();
				
				StartCoroutine(StartPlayDanceAnims());
				
				pluginManager.ShowSceneProcessFlurry("Start_Show", recordStateModel.showTimes == 1);
				break;
				
			case DanceStep.Finished:

				if(curCompleteTimes != recordStateModel.ShowCompleteTimes)
				{					
					recordStateModel.ShowCompleteTimes ++;
					curCompleteTimes = recordStateModel.ShowCompleteTimes;
				}
				
				// SaveRecordData returns early when already saved for this playback.
				SaveRecordData();
				
				modalityManager.Add ( new AppModalHandle("UIPrefabs/ShowViewVideoUIPrefab", IModalMaskType.NonMasked ), true, false);
				break;
				
			case DanceStep.ShowFinalScore:
				
				soundManager.PlaySound(CustomSoundMapping.Map.ShowEndEffect, SoundLayer.Main, false);
				
				votingStarsParent.transform.localScale = Vector3.zero;				
				modalityManager.Add ( new AppModalHandle("UIPrefabs/ShowFinalScoreUIPrefab", IModalMaskType.NonMasked ), true, false);
				break;
				
			case DanceStep.ViewVideo:
				ShowVotingJudgeUI();
				
				break;
			}			
		}
		
		/// <summary>
		/// Shows the final score popup and slides the judge panel title up by 40 with the score
		/// text.
		/// </summary>
		private void ProcessChangeTextAfterVoting()
		{
			grayVotingShieldBg.SetActive(false);
			
			modalityManager.Add ( new AppModalHandle("UIPrefabs/ShowFinalScoreUIPrefab", IModalMaskType.NonMasked ), true, false);
			votingJudgeUIParent.transform.localPosition = Vector3.zero;
		
			GameObject timerTitle = votingJudgeUIParent.transform.GetChild(0).gameObject;
			Text title = timerTitle.GetComponentInChildren<Text>();
			title.text = GameLocalization.Get("txt_score_dialog");
			LeanTween.moveLocalY(timerTitle, 40f, 0.2f);
		}
		
		/// <summary>
		/// Hides the hand tip, grey shield and title, and parks the panel 400 units below its shown
		/// position.
		/// </summary>
		private void ResetVotingJudgeUI()
		{
			EnableTeachTip (false);
			grayVotingShieldBg.SetActive(false);			
			votingJudgeUIParent.transform.localPosition = Vector3.down * 400f;			
			votingJudgeUIParent.transform.GetChild(0).localScale = Vector3.zero;
		}
		
		/// <summary>
		/// Starts voting tracking once per open-close pair and places the judge panel 400 units
		/// down with only the title child visible. It then slides the panel up to 0 in 0.3 seconds.
		/// </summary>
		private void ShowVotingJudgeUI()
		{					
			//FirstTimeFlow_Theater_Voting_Start
			if(!isProcessVotingFlurry)
			{
				isProcessVotingFlurry = true;
				pluginManager.ShowSceneStartDurationFlurry("Voting_duration_unlocked", false);
			}
			
			pluginManager.RecordFirstFlowFlurry("FirstTimeFlow_Theater_Voting_Start");
			pluginManager.RecordDicFlurry("Theater_Voting_Start");
			
			
			EnableTeachTip(true);
			
			votingJudgeUIParent.transform.localPosition = Vector3.down * 400f;			
			votingJudgeUIParent.transform.localScale = Vector3.one;
			votingJudgeUIParent.transform.GetChild(0).localScale = Vector3.one;
			votingJudgeUIParent.transform.GetChild(1).localScale = Vector3.zero;
			grayVotingShieldBg.SetActive(true);
			
			GameObject timerTitle = votingJudgeUIParent.transform.GetChild(0).gameObject;
			Text title = timerTitle.GetComponentInChildren<Text>();
			title.text = GameLocalization.Get("txt_voting_dialog");
			LeanTween.moveLocalY(votingJudgeUIParent, 0f, .3f);
		}
		
		/// <summary>
		/// Waits for the scene transition, then checks the lock. Unlocked goes straight to
		/// DesignStage. Locked opens the limit popup and polls each frame until enough stars or the
		/// UltimateDance product make it pass, then closes the popup and moves on.
		/// </summary>
		IEnumerator StartCheckStarNum()
		{		
			yield return new WaitForEndOfFrame();
			
			while(mainController.SceneTransitionFinished == false)
				yield return new WaitForEndOfFrame();
			
			bool hasStar = !mainController.GetSceneIsLocked(GameSceneId.Show);
			
			pluginManager.StartSceneEntryFlurry(!hasStar, GameSceneId.Show);
			pluginManager.ShowSceneStartDurationFlurry("Theater", !hasStar);
			pluginManager.RecordSceneEnteredFlurry( GameSceneId.Show, !hasStar);
			
			if(hasStar)
			{				
				danceStepSignal.Dispatch(DanceStep.DesignStage);
			}
			else	
			{	
				pluginManager.ShowSceneStartDurationFlurry("Theater_Scene", true);
				IModalHandle mh = modalityManager.Add ( new AppModalHandle("UIPrefabs/ShowEnterLimitUIPrefab", IModalMaskType.NonMasked ), true, false);
				while(!hasStar && mh != null)
				{
					yield return new WaitForEndOfFrame();
					// Passes when stars earned plus this scene's stars reach the maximum, or the
					// UltimateDance item is owned.
					hasStar = recordStateModel.currentStar + gameData.sceneStarCount >= recordStateModel.maxStar || inventoryStateModel.HasItem(gameData.GetProductBundleIdentifier(GameProductId.UltimateDance));
				}
				pluginManager.ShowSceneEndDurationFlurry("Theatre_Scene", true);	
				if(mh != null)
				{	
					mh.Close ();
					danceStepSignal.Dispatch(DanceStep.DesignStage);	
				}
			}
		}
		
		/// <summary>
		/// Runs the whole show: the curtain opens, the character enters, each designed move plays
		/// with its progress bar, then the ending pose, curtain close and Finished step. Each phase
		/// waits on animator state names and fixed delays, and three camera animations are swapped
		/// in between.
		/// </summary>
		IEnumerator StartPlayDanceAnims()
		{
			// The flag is set before each StartPlayCameraAnim so its loop runs; clearing it later
			// stops that loop.
			isCameraAnimPlaying = true;
			StartCoroutine(StartPlayCameraAnim(0));
			if(curCurtainParent != null && curCurtainParent.GetComponentInChildren<Animator>() != null)
			{
				Animator animator = curCurtainParent.GetComponentInChildren<Animator>();
				animator.Play("Open", 0, 0f);
				
				//PlaySound
				soundManager.PlaySound(CustomSoundMapping.Map.ShowCurtainOpen, SoundLayer.Main, false);
				
				while(true)
				{
					AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
					// Effects are allowed once the curtain reaches "Open"; then a fixed 2.67
					// second wait follows.
					if(info.IsName("Open"))
					{
						gameData.canPlayDanceEffect = true;
						break;
					}				
					yield return new WaitForEndOfFrame();
				}	
				yield return new WaitForSeconds(2.67f);
			}
			else
			{
				Debug.LogError("Curtain Without Animator and Open Animation State !");
			}
			
			//PlaySound
			soundManager.PlaySound(CustomSoundMapping.Map.ShowBeforeCurtainOpen, SoundLayer.Main, false);
			
			characterAnimator.SetBool("StartEntry", true);
			characterAnimator.Play("Entry", 0, 0);			
			while(true)
			{
				AnimatorStateInfo info = characterAnimator.GetCurrentAnimatorStateInfo(0);
				if(info.IsName("Entry"))
				{					
					break;
				}				
				yield return new WaitForEndOfFrame();
			}	
			// The character is moved up from its parked spot only after the Entry state has begun.
			mCharacterTrans.localPosition = Vector3.zero;
			characterAnimator.SetBool("StartEntry", false);
			while(true)
			{
				AnimatorStateInfo info = characterAnimator.GetCurrentAnimatorStateInfo(0);
				if(!info.IsName("Entry"))
				{					
					break;
				}				
				yield return new WaitForEndOfFrame();
			}			
			yield return new WaitForSeconds(1.5f);
			
			// Clearing the flag and waiting 0.5 seconds lets the previous camera loop see it and
			// exit before the next one starts.
			isCameraAnimPlaying = false;
			yield return new WaitForSeconds(0.5f);
			
			PlayAnimBgMusic();
			isCameraAnimPlaying = true;
			StartCoroutine(StartPlayCameraAnim(1));
			isProcessDance = true;
			// Counts only moves that play, so progress bar k belongs to the k-th played move, not
			// to array slot k. Example: slots [2,-1,7] fill bars 0 and 1.
			int index = 0;
			if(recordStateModel.ShowTeachStep == 1)
			{
				gameData.showEffectUISignal.Dispatch();
			}			
			for(int i = 0; i < gameData.designDanceDataArray.Length; i++)
			{
				if(gameData.designDanceDataArray[i] < 0)
					continue;
				// StartPos with a Blend value enters "Blend Tree"; it is cleared once entered, and
				// progress follows normalizedTime until the state leaves.
				characterAnimator.SetBool("StartPos", true);
				characterAnimator.SetFloat("Blend", gameData.designDanceDataArray[i]);
				while(true)
				{
					AnimatorStateInfo info = characterAnimator.GetCurrentAnimatorStateInfo(0);
					if(info.IsName("Blend Tree"))
					{					
						break;
					}				
					yield return new WaitForEndOfFrame();
				}	
				characterAnimator.SetBool("StartPos", false);
				while(true)
				{
					AnimatorStateInfo info = characterAnimator.GetCurrentAnimatorStateInfo(0);
					if(info.IsName("Blend Tree"))
					{
						SetAnimPlayProgressUI(index, characterAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime);						
						yield return new WaitForEndOfFrame();
					}
					else
						break;
				}
				index++;
			}
			
			// Fades the music over about a second instead of stopping it at once.
			StopAnimBgMusic(false);
			isProcessDance = false;
			
			yield return new WaitForSeconds(1.5f);
			
			isCameraAnimPlaying = false;
			yield return new WaitForSeconds(0.5f);
			
			isCameraAnimPlaying = true;
			StartCoroutine(StartPlayCameraAnim(2));
			
			characterAnimator.SetBool("StartEnd", true);
			while(true)
			{
				AnimatorStateInfo info = characterAnimator.GetCurrentAnimatorStateInfo(0);
				if(info.IsName("End"))
				{				
					break;
				}				
				yield return new WaitForEndOfFrame();
			}
			
			characterAnimator.SetBool("StartEnd", false);
			
			//PlaySound
			soundManager.PlaySound(CustomSoundMapping.Map.ShowEndEffect, SoundLayer.Main, false);
			soundManager.PlaySound(CustomSoundMapping.Map.ShowCurtainClose, SoundLayer.Main, false);
			gameData.showEffectRoseSignal.Dispatch(0);
			
			yield return new WaitForSeconds(6.5f);
			
			if(curCurtainParent != null && curCurtainParent.GetComponentInChildren<Animator>() != null)
			{
				Animator animator = curCurtainParent.GetComponentInChildren<Animator>();
				animator.Play("Close", 0, 0f);			
				while(true)
				{
					AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
					if(info.IsName("Close"))
					{
						gameData.showEffectRoseSignal.Dispatch(1);
						break;
					}				
					yield return new WaitForEndOfFrame();
				}
				yield return new WaitForSeconds(5f);
				
				gameData.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, "Light_Effect_unSelect");
				gameData.canPlayDanceEffect = false;
				// Removes only the first stage entry that contains "Light_Effect_".
				for(int i = 0; i < gameData.listDesignStageData.Count; i++)
				{
					if(gameData.listDesignStageData[i].Contains("Light_Effect_"))
					{
						gameData.listDesignStageData.RemoveAt(i);
						break;
					}
				}
			}
			else
			{
				Debug.LogError("Curtain Without Animator and Close Animation State!");
			}
			
			StopAnimBgMusic(true);
			isCameraAnimPlaying = false;
			
			// Finished is dispatched before the last rose effect call, 2 seconds later.
			danceStepSignal.Dispatch(DanceStep.Finished);			
			
			yield return new WaitForSeconds(2f);
			gameData.showEffectRoseSignal.Dispatch(2);
		}
		
		/// <summary>
		/// Plays camera animation pIndex on the camera rig and copies its "camera" child position
		/// to the main camera each frame while isCameraAnimPlaying holds. Index 0 picks the start
		/// clip, 1 the play clip and 2 the end clip; 0 and 1 use the long clip only when all eight
		/// moves are set.
		/// </summary>
		IEnumerator StartPlayCameraAnim(int pIndex)
		{			
			if(cameraAnimParent == null)
			{
				Debug.LogError("cameraAnimParent is null !");
				yield break;
			}
			Animator cameraAnimator = cameraAnimParent.GetComponentInChildren<Animator>();			
			if(cameraAnimator == null)
			{
				Debug.LogError("cameraAnimator is null !");
				yield break;
			}			
			
			int danceCount = 0;
			for(int i = 0; i < gameData.designDanceDataArray.Length; i++)
			{
				if(gameData.designDanceDataArray[i] < 0)
					continue;
				danceCount++;
			}
			string animName = string.Empty;
			switch(pIndex)
			{
			case 0:
				// Exactly eight non-negative moves choose the long clip; any other count chooses
				// the short one.
				if(danceCount == 8)
				{
					animName = "StartLong";
				}
				else
				{
					animName = "StartShort";
				}
				break;
			case 1:
				if(danceCount == 8)
				{
					animName = "PlayLongAnim";													
				}
				else
				{
					animName = "PlayShortAnim";
				}
				break;
				
			case 2:
				animName = "End";
				break;
			}				
			
			if(!string.IsNullOrEmpty(animName))
			{
				cameraAnimator.Play(animName, 0, 0f);
				
				Transform cameraTrans = cameraAnimParent.transform.GetChild(0).FindChild("camera");
				Transform cameraTargetTrans = cameraAnimParent.transform.GetChild(0).FindChild("cameratarget");
				
				while(isCameraAnimPlaying)
				{
					mMainCamera.transform.position = cameraTrans.position;
					
					// The start and end clips aim at the rig's "cameratarget"; the play clip aims
					// at the character's first child at a fixed height of 1.2.
					if(pIndex != 1)
					{
						mMainCamera.transform.LookAt(cameraTargetTrans);
					}
					else
					{						
						Vector3 playerPos = mCharacterTrans.GetChild(0).position;
						playerPos.y = 1.2f;
						Vector3 lookDirection = playerPos - mMainCamera.transform.position;
						Quaternion lookRotation = Quaternion.LookRotation(lookDirection);
						mMainCamera.transform.rotation = lookRotation;
					}
					
					yield return new WaitForEndOfFrame();
				}
			}		
		}
		
		/// <summary>
		/// Restarts the stage music from the beginning at full volume, unless the music layer is
		/// muted or no AudioSource is found.
		/// </summary>
		private void PlayAnimBgMusic()
		{
			if(soundManager.IsLayerMuted(SoundLayer.Music))
			{
				return;
			}			
			
			if(curMusicParent == null)
				return;
			AudioSource audioComp = curMusicParent.GetComponentInChildren<AudioSource>();
			
			if(audioComp == null)
				return;
			
			audioComp.volume = 1;
			audioComp.time = 0;
			audioComp.Play();
		}
		
		private void StopAnimBgMusic(bool pAtOnce = false)
		{
			if(curMusicParent == null)
				return;
			AudioSource audioComp = curMusicParent.GetComponentInChildren<AudioSource>();
			
			if(audioComp == null)
				return;
			
			// Without pAtOnce the volume is tweened from 1 to 0 over one second through
			// ChangeAudioVolume, which stops the source at 0.
			if(!pAtOnce)
			{
				LeanTween.value(gameObject, 1f, 0f, 1f).setOnUpdate(ChangeAudioVolume);
			}
			else
			{				
				audioComp.Stop();
			}	
		}
		
		/// <summary>
		/// The main sound layer is always paused or resumed. The stage music is touched only when
		/// music is unmuted and the dance moves are playing.
		/// </summary>
		private void PauseAnimBgMusic(bool pPause)
		{
			if(pPause)
			{
				soundManager.PauseSoundLayer(SoundLayer.Main);
			}
			else
			{
				soundManager.UnPauseSoundLayer(SoundLayer.Main);
			}
			
			if(soundManager.IsLayerMuted(SoundLayer.Music))
			{
				return;
			}				
			
			if(curMusicParent == null)
				return;
			
			if(!isProcessDance)
			{
				return;
			}
			
			AudioSource audioComp = curMusicParent.GetComponentInChildren<AudioSource>();			
			if(audioComp == null)
				return;
			if(pPause)
			{
				audioComp.Pause();
			}
			else
			{
				audioComp.Play();
			}			
		}
		
		/// <summary>
		/// Sets the stage music volume. It also stops the source at 0 or when the music layer is
		/// muted, so the fade in StopAnimBgMusic ends stopped.
		/// </summary>
		private void ChangeAudioVolume(float pValue)
		{
			AudioSource audioComp = curMusicParent.GetComponentInChildren<AudioSource>();
			
			audioComp.volume = pValue;
			
			if(pValue == 0)
			{
				audioComp.Stop();
			}
			
			if(soundManager.IsLayerMuted(SoundLayer.Music))
			{
				audioComp.Stop();
			}
		}
		
		private void PlayDesignDanceAudio()
		{
			if(soundManager.IsLayerMuted(SoundLayer.Music))
			{
				return;
			}
			
			AudioSource audioComp = designDacneAudio.GetComponent<AudioSource>();
			audioComp.Play();
		}
		
		private void StopDesignDanceAudio()
		{
			if(soundManager.IsLayerMuted(SoundLayer.Music))
			{
				return;
			}
			
			AudioSource audioComp = designDacneAudio.GetComponent<AudioSource>();
			audioComp.Stop();
		}
		
		/// <summary>
		/// Sets the fill of progress bar pIndex, which must be a valid child index of
		/// animPlayProcessUI.
		/// </summary>
		private void SetAnimPlayProgressUI(int pIndex, float pValue)
		{
			Image targetImage = animPlayProcessUI.transform.GetChild(pIndex).GetComponent<Image>();
			targetImage.fillAmount = pValue;
		}
		
		/// <summary>
		/// Counts 0.1 second ticks in gameData.curTimeIndex while PlayDance lasts and toggles
		/// tipEffect every fifth tick. At one random tick it captures a half-resolution screenshot
		/// that SaveRecordData stores as the preview.
		/// </summary>
		IEnumerator StartRecordTime()
		{
			gameData.curTimeIndex = 0;

			int danceCount = 0;
			for(int i = 0; i < gameData.designDanceDataArray.Length; i++)
			{
				if(gameData.designDanceDataArray[i] < 0)
					continue;
				danceCount++;
			}
			
			// The capture tick is drawn from 105 up to 105 + 80 per move, exclusive. Example:
			// eight moves give 106 + 640 = 746, so ticks 105..745, about 10.5 to 74.5 seconds.
			danceCount = 106 + 80 * danceCount;

			int randomIndex = Random.Range(105, danceCount);
			
			while(gameData.curDanceStep == DanceStep.PlayDance)
			{
				// WaitForSeconds uses scaled time, so the tick count stops while the game is
				// paused.
				yield return new WaitForSeconds(0.1f);
				
				if(gameData.curTimeIndex % 5 == 0)
				{
					tipEffect.SetActive(!tipEffect.activeSelf);
				}
				
				gameData.curTimeIndex++;
				
				if(randomIndex == gameData.curTimeIndex)
				{
					pluginManager.TempScreenCaptureTexture = pluginManager.TakeCameraScreenCapture(mMainCamera, (int)(Screen.width * 0.5f), (int)(Screen.height * 0.5f));
					
					Debug.LogWarning("Screen Shot Scapture " + gameData.curTimeIndex);
				}
			}
			tipEffect.SetActive(false);
			
			gameData.curRecordVideoData.DebugDatas();
		}
		
		/// <summary>
		/// Stores the animator controller name and each dress asset id followed by ';'.
		/// </summary>
		private void RecordClothData()
		{
			gameData.curRecordVideoData.animController = characterAnimator.runtimeAnimatorController.name;
			foreach ( CocoAssetData assetData in characterController.GetDressupStatusDic.Values )
			{
				gameData.curRecordVideoData.allCloths += assetData.targetAssetId + ";";
			}
		}
		
		private void RecordSceneModelsData()
		{
			DesignStageModelView[] stageModelViews = environmentParent.GetComponentsInChildren<DesignStageModelView>();			
			for( int i = 0; i < stageModelViews.Length; i++ )
			{
				gameData.curRecordVideoData.sceneModels += stageModelViews[i].transform.GetChild(0).name + ";";
			}
		}
		
		/// <summary>
		/// Appends each non-lip makeup tool, then one lip tool last; when several names contain
		/// "_lip", only the last one is kept.
		/// </summary>
		private void RecordMakeupData()
		{
			string lipMakeupToolName = string.Empty;
			foreach(string makeupToolName in gameData.MakeupToolsRecordNameList)
			{
				if(makeupToolName.ToLower().Contains("_lip"))
				{
					lipMakeupToolName = makeupToolName;
				}
				else
				{
					gameData.curRecordVideoData.allMakeupTools += makeupToolName + ";";
				}
			}
			
			if(string.IsNullOrEmpty(lipMakeupToolName))
				return;
			
			gameData.curRecordVideoData.allMakeupTools += lipMakeupToolName + ";";
		}
		
		private void RecordMorphData()
		{
			gameData.curRecordVideoData.morphData = string.Empty;
			
			foreach(DesignFaceStep faceStep in gameData.DesignFaceDataDic.Keys)
			{
				// Each face step is written as "step,value;".
				gameData.curRecordVideoData.morphData += faceStep.ToString() + "," + gameData.DesignFaceDataDic[faceStep].ToString() + ";";
			}
			
		}
		
		/// <summary>
		/// Records the played move indices in order, skipping negative slots, for example "2;7;".
		/// </summary>
		private void RecordCharacterAnims()
		{			
			for(int i = 0; i < gameData.designDanceDataArray.Length; i++)
			{
				if(gameData.designDanceDataArray[i] < 0)
					continue;
				gameData.curRecordVideoData.animOrderIndex += gameData.designDanceDataArray[i].ToString() + ";";
			}
		}
		
		/// <summary>
		/// Stores the finished show once per playback. It bumps ShowVideoTotalNum, sums the fan
		/// count, names the record and preview, saves the captured texture and adds the JSON
		/// record.
		/// </summary>
		private void SaveRecordData()
		{
			if(recordDataSaved)
				return;
			
			recordDataSaved = true;
			
			recordStateModel.ShowVideoTotalNum++;
			
			Debug.LogWarning("Show Video Total Num " + recordStateModel.ShowVideoTotalNum);
			
			gameData.curRecordVideoData.showTimesIndex = recordStateModel.ShowVideoTotalNum;
			
			// Fan count is the stored fans plus the six score parts of this show.
			int fansNum = recordStateModel.fansValue + gameData.StageScore + gameData.DanceScore + gameData.EffectsScore + gameData.DressUpScore + gameData.MakeUpScore + gameData.HairSalonScore;
			
			gameData.curRecordVideoData.fansNum = fansNum.ToString();
			
			// The name is completed shows plus a per-scene counter, for example "3_0" then "3_1"
			// on a replay.
			gameData.curRecordVideoData.showName = recordStateModel.ShowCompleteTimes.ToString() + "_" + curShowVideoIndex.ToString();
			
			gameData.curRecordVideoData.preViewTexturePath = pluginManager.TempTextureName + recordStateModel.ShowCompleteTimes.ToString() + "_" + curShowVideoIndex.ToString();

			curShowVideoIndex ++;
			
			pluginManager.ShowVideoAccumulateFlurry(recordStateModel.ShowVideoTotalNum.ToString());
			
			pluginManager.SaveTextureToPersistentDataPath(pluginManager.TempScreenCaptureTexture, gameData.curRecordVideoData.preViewTexturePath);
			
			string jsonStr =  JsonMapper.ToJson(gameData.curRecordVideoData);
			
			recordStateModel.AddShowRecordData(jsonStr);		
		}
		
		/// <summary>
		/// DanceScore counts each distinct move once: 100 for basic, 400 when advanced at the slot
		/// where the move first appears. It is clamped to 100..3200 after each add. Example:
		/// [3,3,5] with slot 2 advanced gives 100 + 400 = 500.
		/// </summary>
		private void SetDesignDanceScore()
		{
			List<int> designTimes = new List<int>();
			
			gameData.DanceScore = 0;
			for(int i = 0; i < gameData.designDanceDataArray.Length; i++)
			{
				if(gameData.designDanceDataArray[i] < 0)
					continue;
				
				if(designTimes.Contains(gameData.designDanceDataArray[i]))
					continue;
				
				designTimes.Add(gameData.designDanceDataArray[i]);
				
				int score = gameData.designDanceAdvancedArray[i] == false?100:400;
				gameData.DanceScore += score;
				gameData.DanceScore = Mathf.Clamp(gameData.DanceScore, 100, 3200);
			}
		}

        public void SubscribeToBackButtonEvent()
        {
            backButtonService.AddListener(this);
        }

        public void UnSubscribeFromBackButtonEvent()
        {
            backButtonService.RemoveListener(this);
        }

        /// <summary>
        /// Returns true when the back press is consumed. DesignStage goes to the map, DesignDance
        /// goes back to DesignStage unless ShowTeachStep is 0, and PlayDance pauses. Other steps
        /// return false.
        /// </summary>
        public bool HandleBackButtonPress()
        {
            bool backButtonHandled = false;
            switch (gameData.curDanceStep)
            {
                case DanceStep.DesignStage:
                    pluginManager.SceneBackToMapFlurry(GameSceneId.Show, "unlocked");
				
				    loadLevelSignal.Dispatch(GameSceneId.Map);
                    backButtonHandled = true;
                    break;

                case DanceStep.DesignDance:
                    if (recordStateModel.ShowTeachStep != 0)
                    {    
				        danceStepSignal.Dispatch(DanceStep.DesignStage);
                        backButtonHandled = true;
                    }
                    break;

                case DanceStep.PlayDance:
                    ProcessGamePause(true);
                    backButtonHandled = true;
                    break;

                case DanceStep.ViewVideo:
                    // In ViewVideo the same button name is dispatched either way; the press counts
                    // as handled only when the stars panel is fully shown.
                    if (votingStarsParent.transform.localScale.x == 1)
                    {
                        backButtonHandled = true;
                        nameButtonSignal.Dispatch("VotingStarFinished");
                    }
                    else
                    {
                        nameButtonSignal.Dispatch("VotingStarFinished");
                    }

                    break;
            }

            return backButtonHandled;
        }
    }//end class
}//end namespace
