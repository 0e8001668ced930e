/*
 * Runs the restaurant scene: it builds the dressed character, plays eating and prop animations
 * when an item is served, then dispatches star generation and returns to idle "look" cycles.
 * PlayAni is the entry point from the signal. isPlaying blocks dragging and new servings until
 * PlayCharaterAni reaches PlayAniFinish. PlayIdleAnima relaunches itself while isPlayingIdle is
 * set; eating and gift requests stop it. Update feeds PlayAnimAudio every frame so each new
 * animation clip starts its mapped sound. OnRegister subscribes the listeners and starts
 * analytics, and OnUnRegister undoes this and detaches the animator controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using UnityEngine;
using TabTale;

namespace TabTale.Zenmenia
{
	public class GameRestaurantSceneManager : GameView
	{

		[Inject]
		public GamePlayerDressController	dressController{get;set;}
		[Inject]
		public RestaurantPlayAniSignal mRestaurantPlayAniSignal{get;set;}
		[Inject]
		public IsRestaurantCanDragSignal mIsCanDragSignal{get;set;}
		[Inject]
		public GameData gameData{ get; set; }
		[Inject]
		public GenerateStarSingal mGenerateStarSingal{get;set;}

		[Inject]
		public GameRecordStateModel gameRecord { get; set; }
		[Inject]
		public GiftGoldMoveFinishSignal giftGoldMoveFinishSignal { get; set; }
		[Inject]
		public SoundManager soundManager { get; set; }
		[Inject]
		public GamePluginManager pluginManager{ get; set; }
		[Inject]
		public GameMainController gameMainController{ get; set; }
		[Inject]
		public GameRequestGiftSignal gameRequestGiftSignal{ get; set; }

		/// <summary>
		/// Indexed by item id minus one in PlayCharaterAni, so an item whose id value is n plays
		/// element n-1.
		/// </summary>
		public UnityEngine.Animation[] itemAnims;
		public UnityEngine.Animation forkAnims;

		/// <summary>
		/// True from PlayAni until PlayAniFinish; any PlayAni call in between is ignored.
		/// </summary>
		private bool 				isPlaying = false;
		private string cakeForkAnimName = "prop_cake_chazi";
		private string saladForkAnimName = "prop_salad_chazi";
		private string starPrefabName = "UIPrefabs/Gold";
		private int restaurantValue = 0;
		private int maxValue = 100;
		private AnimatorStateInfo animatorInfo;
		private Dictionary<GameRestaurantItemId, string> mCharacterRestaurantAniNames;
		private Dictionary<GameRestaurantItemId, string> mCharacterRestaurantStateNames;

		private string lookStateName = "IsLook";
		private string lookAnimName = "Base Layer.look";
		private string playAnimStateName = "IsPlayAni";
		/// <summary>
		/// Count passed with the star signal in PlayAniFinish; InitData sets 5 for every item.
		/// </summary>
		private Dictionary<GameRestaurantItemId,int> GameGenerateItemCount = new Dictionary<GameRestaurantItemId, int>();
		private Dictionary<GameRestaurantItemId,int> GameGenerateItemValue = new Dictionary<GameRestaurantItemId, int>();
		/// <summary>
		/// Its Count, which is 5 after InitData, is the number of servings that triggers the Win
		/// animation.
		/// </summary>
		public Dictionary<GameRestaurantItemId,bool> ItemCompleteState = new Dictionary<GameRestaurantItemId, bool>();

		private Animator 			characterAnimator;

		public RuntimeAnimatorController targetAnimatorController;
		// 游戏场景位置根节点
		private Transform 			mSceneRootTrans;
		// 玩家角色节点
		private Transform			mCharacterTrans;

		private GameCharacterController characterController;


		public GameObject NextButton;
		public GameObject BubbleObj;
		public Sprite photoSprite;

		/// <summary>
		/// Scene id used for lock checks and every analytics call in this class.
		/// </summary>
		private GameSceneId mCurSceneId = GameSceneId.Restaurant; 
		/// <summary>
		/// Last clip name and normalized time seen by PlayAnimAudio, used to tell a new or
		/// restarted clip from one still playing.
		/// </summary>
		private string mCurAnimName = string.Empty;
		private float mCurAnimTime;

		private AudioSource audioSource;

		private Dictionary<string,string> dicCharacterAnimAudio;

		/// <summary>
		/// Star value for the first, second, third, and fourth-or-later scene visit, chosen in
		/// PlayAniFinish.
		/// </summary>
		private int[] starValues = {35,25,20,18};

		/// <summary>
		/// Incremented on each serving, including a repeated item, and compared with
		/// ItemCompleteState.Count and with 5.
		/// </summary>
		private int itemCompleteCount = 0;
		/// <summary>
		/// Gate read by the idle coroutines; clearing it makes PlayIdleAnima stop at its next
		/// check.
		/// </summary>
		private bool isPlayingIdle = false;


		// Use this for initialization
		protected override void Start () 
		{
			base.Start ();
			// Fills the lookup dictionaries before any serving or audio lookup can read them.
			InitData ();
			StartCoroutine(InitCharacter());
		}
		/// <summary>
		/// Creates the character and assigns the controller right away, then waits for the clothing
		/// before dispatching the morph signal and zeroing the transforms.
		/// </summary>
		private IEnumerator  InitCharacter()
		{
			characterController = dressController.CreateMainCharacter(true);
			mCharacterTrans = dressController.mCharacterTrans;
			mCharacterTrans.localPosition = Vector3.zero;
			characterAnimator = mCharacterTrans.GetComponent<Animator>();
			characterAnimator.runtimeAnimatorController = targetAnimatorController;
			mSceneRootTrans = dressController.mCharacterRootTrans;
			mSceneRootTrans.position = Vector3.zero;
			// Polls once per frame until the controller reports that all clothing pieces are
			// ready.
			while (!characterController.IsAllClothReady)
			{
				yield return new WaitForEndOfFrame();
			}
			gameData.setTargetMorphValueSignal.Dispatch (mCharacterTrans);
			mSceneRootTrans.position = Vector3.zero;
			mSceneRootTrans.localEulerAngles = Vector3.zero;
			mCharacterTrans.localPosition = Vector3.zero;
			mCharacterTrans.localEulerAngles = Vector3.zero;
		}
			
			

		protected override void OnRegister()
		{
			base.OnRegister();
			//play music
			soundManager.StopSoundLayer(SoundLayer.Music);
			soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);
			isPlayingIdle = true;
			// Started by name because StopCoroutine with a string stops only coroutines started by
			// that name.
			StartCoroutine("PlayIdleAnima");
			mRestaurantPlayAniSignal.AddListener(PlayAni);
			giftGoldMoveFinishSignal.AddListener (SceneTimesAdd);
			gameRequestGiftSignal.AddListener(StopPlayIdleAnima);
			StartCoroutine (StartFlurryEvent ());
			// While the first-visit flag is set, both the button and the bubble lead to
			// PhotoStudio and the bubble shows photoSprite. ChangeNextSceneId clears the flag.
			if (gameRecord.FirstRestaurantClickNextButton)
			{
				NextButton.GetComponent<GameLoadLevelButtonView> ().targetSceneId = GameSceneId.PhotoStudio;
				BubbleObj.GetComponent<GameLoadLevelButtonView> ().targetSceneId = GameSceneId.PhotoStudio;
				BubbleObj.transform.Find ("BubbleImage").GetComponent<UnityEngine.UI.Image> ().sprite = photoSprite;
			}

			// Reuses an AudioSource already on the object, otherwise adds one.
			if (GetComponent<AudioSource>() != null)
				audioSource = GetComponent<AudioSource>();
			else
				audioSource = gameObject.AddComponent<AudioSource>();

			audioSource.playOnAwake = false;
			audioSource.spread = 0;
		}
			
		/**
		 * play animation audio
		 */
		private void PlayAnimAudio()
		{
			// audioSource stays null until OnRegister sets it, so early Update calls do nothing.
			if ( audioSource == null )
				return;
			// A muted Main layer silences any clip sound that is already playing.
			if ( soundManager.IsLayerMuted(SoundLayer.Main) )
			{
				audioSource.Stop();
				return;
			}

			AnimatorClipInfo[] currentClipInfo = characterAnimator.GetCurrentAnimatorClipInfo(0);
			if (currentClipInfo.Length == 0)
				return ;

			// Audio starts only on the first frame a clip is seen, or seen again from its start;
			// later frames return early, so each clip triggers its sound once per play.
			float curAnimTime = characterAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
			// A drop in normalized time means the state was re-entered. For example, 0.98 followed
			// by 0.03 counts as a restart and plays the sound again.
			bool isRestarted = curAnimTime < mCurAnimTime;
			mCurAnimTime = curAnimTime;
			if ( currentClipInfo[0].clip.name == mCurAnimName && !isRestarted )
				return;

			mCurAnimName = currentClipInfo[0].clip.name;
			// Clips without a mapping stop the current sound instead of letting it run on.
			string anAudio = GetCharacterAnimAudio( mCurAnimName );
			if ( string.IsNullOrEmpty(anAudio) == true )
			{
				audioSource.Stop();
				return;
			}

			// Loads from the Resources "Sounds" folder; a missing asset stops playback.
			AudioClip anAudioClip = Resources.Load("Sounds/" + anAudio, typeof(AudioClip)) as AudioClip;
			if ( anAudioClip == null )
			{
				audioSource.Stop();
				return;
			}
			audioSource.clip =	anAudioClip;
			audioSource.Play();
		}
		//获取动作对应的声音    return the  sound  file from animation
		public string GetCharacterAnimAudio( string pTargetAnimName )
		{
			// Unmapped animation names give an empty string, which callers treat as no sound.
			if ( dicCharacterAnimAudio.ContainsKey(pTargetAnimName) == false )
				return string.Empty;
			return dicCharacterAnimAudio[pTargetAnimName] ;
		}

		void Update()
		{
			PlayAnimAudio();
		}
		/// <summary>
		/// Clearing the flag means the next OnRegister keeps the buttons' default target scenes.
		/// </summary>
		public void ChangeNextSceneId()
		{ 
			//the next button change 
			if (gameRecord.FirstRestaurantClickNextButton)
			{
				gameRecord.FirstRestaurantClickNextButton = false;
			}
		}
		/// <summary>
		/// Losing focus reports an app close with the current lock state of this scene.
		/// </summary>
		void OnApplicationFocus(bool focus)
		{
			if(!focus){
				pluginManager.StartAppCloseFlurry (gameMainController.GetSceneIsLocked (mCurSceneId),mCurSceneId);
			}
		}
		void OnApplicationQuit()
		{
			pluginManager.StartAppCloseFlurry (gameMainController.GetSceneIsLocked (mCurSceneId),mCurSceneId);
		}

		//fully scene event  
		private IEnumerator StartFlurryEvent()
		{
			// Waits until the scene transition is done before reporting scene entry.
			while(!gameMainController.SceneTransitionFinished)
			{
				yield return new WaitForEndOfFrame ();
			}

			pluginManager.StartSceneEntryFlurry (gameMainController.GetSceneIsLocked (mCurSceneId),mCurSceneId);
			// For a locked scene, duration tracking starts as locked, and waitSceneUnlock switches
			// it once the lock is lifted.
			if (gameMainController.GetSceneIsLocked (mCurSceneId)) 
			{
				pluginManager.RecordSceneEnteredFlurry (mCurSceneId, true);
				pluginManager.StartCurSceneDurationFlurry (mCurSceneId, true);
				// Started by name so OnUnRegister can stop it with the string form.
				StartCoroutine ("waitSceneUnlock");
			} 
			else
			{
				pluginManager.RecordSceneEnteredFlurry (mCurSceneId, false);
				pluginManager.StartCurSceneDurationFlurry (mCurSceneId, false);
			}
		}
		private IEnumerator waitSceneUnlock()
		{
			while(gameMainController.GetSceneIsLocked (mCurSceneId))
			{
				yield return new WaitForEndOfFrame();
			}
			pluginManager.ChangeCurSceneDurationFlurry ();
		}
		/// <summary>
		/// Ends duration tracking, removes listeners, stops idle cycles, resets the Restaurant
		/// scene value to 0 and detaches the animator controller.
		/// </summary>
		protected override void OnUnRegister()
		{
			if (gameMainController.GetSceneIsLocked (mCurSceneId)) {
				StopCoroutine ("waitSceneUnlock");
				pluginManager.EndCurSceneDurationFlurry (mCurSceneId, true);
			} else {
				pluginManager.EndCurSceneDurationFlurry (mCurSceneId, false);
			}

			gameRequestGiftSignal.RemoveListener(StopPlayIdleAnima);
			giftGoldMoveFinishSignal.RemoveListener (SceneTimesAdd);
			isPlayingIdle = false;
			StopCoroutine("PlayIdleAnima");
			mRestaurantPlayAniSignal.RemoveListener(PlayAni);
			gameData.SetSceneValue (GameSceneId.Restaurant, 0f);
			mSceneRootTrans.localPosition = Vector3.zero;
			characterAnimator.runtimeAnimatorController = null;
			targetAnimatorController = null;
			base.OnUnRegister ();
		}
		/// <summary>
		/// Dictionary.Add throws on duplicate keys, so this must run only once per instance.
		/// </summary>
		private void InitData()
		{
			GameGenerateItemCount.Add (GameRestaurantItemId.Hamburg, 5);
			GameGenerateItemCount.Add (GameRestaurantItemId.Cake, 5);
			GameGenerateItemCount.Add (GameRestaurantItemId.Salad, 5);
			GameGenerateItemCount.Add (GameRestaurantItemId.Juice, 5);
			GameGenerateItemCount.Add (GameRestaurantItemId.coffee, 5);

			GameGenerateItemValue.Add (GameRestaurantItemId.Hamburg, 50);
			GameGenerateItemValue.Add (GameRestaurantItemId.Cake, 50);
			GameGenerateItemValue.Add (GameRestaurantItemId.Salad, 50);
			GameGenerateItemValue.Add (GameRestaurantItemId.Juice, 50);
			GameGenerateItemValue.Add (GameRestaurantItemId.coffee, 50);

			mCharacterRestaurantAniNames = new Dictionary<GameRestaurantItemId, string>();
			mCharacterRestaurantAniNames.Add(GameRestaurantItemId.Hamburg, "Base Layer.EatHamburger");
			mCharacterRestaurantAniNames.Add(GameRestaurantItemId.Cake, "Base Layer.EatCake");
			mCharacterRestaurantAniNames.Add(GameRestaurantItemId.Salad, "Base Layer.EatSalad");
			mCharacterRestaurantAniNames.Add(GameRestaurantItemId.Juice, "Base Layer.DrinkJuice");
			mCharacterRestaurantAniNames.Add(GameRestaurantItemId.coffee, "Base Layer.DrinkCoffee");

			mCharacterRestaurantStateNames = new Dictionary<GameRestaurantItemId, string>();
			mCharacterRestaurantStateNames.Add(GameRestaurantItemId.Hamburg, "IsEatHamburger");
			mCharacterRestaurantStateNames.Add(GameRestaurantItemId.Cake, "IsEatCake");
			mCharacterRestaurantStateNames.Add(GameRestaurantItemId.Salad, "IsEatSalad");
			mCharacterRestaurantStateNames.Add(GameRestaurantItemId.Juice, "IsDrinkJuice");
			mCharacterRestaurantStateNames.Add(GameRestaurantItemId.coffee, "IsDrinkCoffee");

			ItemCompleteState.Add (GameRestaurantItemId.Hamburg, false);
			ItemCompleteState.Add (GameRestaurantItemId.Cake, false);
			ItemCompleteState.Add (GameRestaurantItemId.Salad, false);
			ItemCompleteState.Add (GameRestaurantItemId.Juice, false);
			ItemCompleteState.Add (GameRestaurantItemId.coffee, false);

			// Maps animation clip names to audio resource names under Sounds/, read by
			// GetCharacterAnimAudio.
			dicCharacterAnimAudio = new Dictionary<string,string>();

			dicCharacterAnimAudio.Add("restaurant_dengdaishiwu","2.28");
			dicCharacterAnimAudio.Add("restaurant_cake" , "2.24");
			dicCharacterAnimAudio.Add("restaurant_hamburger" , "2.25");
			dicCharacterAnimAudio.Add("restaurant_salad" , "2.26");
			dicCharacterAnimAudio.Add("restaurant_heguozhi" , "2.23");
			dicCharacterAnimAudio.Add("restaurant_coffee" , "2.22");
			dicCharacterAnimAudio.Add("restaurant_chibaohezu" , "2.27");
		}
		public void PlayAni(GameRestaurantItemId itemid)
		{
			if (isPlaying == true) {
				return;
			}
			isPlaying = true;
			// Blocks dragging until PlayAniFinish dispatches true.
			mIsCanDragSignal.Dispatch (false);
			StopCoroutine ("PlayCharaterAni");
			// Restarted by name so only one serving coroutine runs at a time.
			StartCoroutine ("PlayCharaterAni",itemid);
		}
		private IEnumerator PlayCharaterAni(GameRestaurantItemId itemid)
		{
			// Clears a leftover Win flag from an earlier completion so the eat transition can
			// start.
			if(characterAnimator.GetBool("IsWin"))
			{
				characterAnimator.SetBool ("IsWin", false);
			}
			// Idle is stopped before the eat bools are set so the look cycle cannot override them.
			isPlayingIdle = false;
			StopCoroutine ("PlayIdleAnima");
			string eatStateName= mCharacterRestaurantStateNames[itemid];
			string eatAnimName = mCharacterRestaurantAniNames [itemid];
			itemCompleteCount ++;
			characterAnimator.SetBool (lookStateName, false);
			characterAnimator.SetBool(playAnimStateName,true);
			characterAnimator.SetBool (eatStateName, true);
			itemAnims [(int)itemid-1].Play ();
			switch(itemid){
			case GameRestaurantItemId.coffee:
				soundManager.PlaySound(CustomSoundMapping.Map.EatCoffee, SoundLayer.Main, false);
				break;
			case GameRestaurantItemId.Hamburg:
				soundManager.PlaySound(CustomSoundMapping.Map.EatHamburg, SoundLayer.Main, false);
				break;
			case GameRestaurantItemId.Juice:
				soundManager.PlaySound(CustomSoundMapping.Map.EatJuice, SoundLayer.Main, false);
				break;
			case GameRestaurantItemId.Cake:
				forkAnims.Play (cakeForkAnimName);
				soundManager.PlaySound(CustomSoundMapping.Map.EatCake, SoundLayer.Main, false);
				break;
			case GameRestaurantItemId.Salad:
				forkAnims.Play (saladForkAnimName);
				soundManager.PlaySound(CustomSoundMapping.Map.EatSalad, SoundLayer.Main, false);
				break;
			}
			animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
			// Waits for the animator to enter the eat state, then clears the trigger bools so it
			// does not re-enter.
			while (!animatorInfo.IsName(eatAnimName))
			{
				animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
				yield return new WaitForEndOfFrame();
			}
			characterAnimator.SetBool(eatStateName,false);
			characterAnimator.SetBool(playAnimStateName,false);
			// Waits until the eat state has been left.
			while (animatorInfo.IsName(mCharacterRestaurantAniNames[itemid]))
			{
				animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
				yield return new WaitForEndOfFrame();
			}
			// Called before the post-animation waits, so dragging is re-enabled and stars
			// dispatched while the follow-up animation still runs.
			PlayAniFinish (itemid);
			// Win plays only when the count equals exactly 5. For example, a third serving (3 of
			// 5) or a sixth one takes this branch, waiting one frame plus the current state's
			// length.
			if (itemCompleteCount != ItemCompleteState.Count) {
				yield return new WaitForEndOfFrame();
				yield return new WaitForSeconds(animatorInfo.length);
				if (!characterAnimator.GetBool (playAnimStateName)) {
					characterAnimator.SetBool (playAnimStateName, true);
				}
			} else {
				if (itemCompleteCount == ItemCompleteState.Count)
				{
					characterAnimator.SetBool ("IsWin", true);
				}
				// Waits for the Win state, holds for its length, then clears IsWin.
				while (!animatorInfo.IsName ("Win")) {
					animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo (0);
					yield return new WaitForEndOfFrame();
				}
				yield return new WaitForSeconds(animatorInfo.length);
				characterAnimator.SetBool ("IsWin", false);
			}
			// Both branches end by resuming idle cycles.
			isPlayingIdle = true;
			StartCoroutine("PlayIdleAnima");
		}

		/// <summary>
		/// Unlocks serving and dragging, then picks the star value by visit count: 1→35, 2→25,
		/// 3→20, and any other count, 0 included, →18.
		/// </summary>
		void PlayAniFinish(GameRestaurantItemId itemid)
		{
			ItemCompleteState [itemid] = true;
			isPlaying = false;
			mIsCanDragSignal.Dispatch (true);
			int starValue = 0;
			switch (gameRecord.restaurantSceneTimes) {
			case 1:
				starValue = starValues [0];
				break;
			case 2:
				starValue = starValues [1];
				break;
			case 3:
				starValue = starValues [2];
				break;
			default:
				starValue = starValues [3];
				break;
			}
			// Sends the item's count (5) with the chosen value to the star-generation signal.
			mGenerateStarSingal.Dispatch (GameGenerateItemCount [itemid],starValue);
		}
		/// <summary>
		/// One idle cycle, run only while fewer than 5 servings are done and the scene value is
		/// below 100.
		/// </summary>
		private IEnumerator PlayIdleAnima()
		{
			if (itemCompleteCount < 5 && gameData.GetSceneValue(GameSceneId.Restaurant)<100) 
			{
				// The integer overload excludes the max, so the wait is 4 to 8 whole seconds.
				yield return new WaitForSeconds (UnityEngine.Random.Range (4, 9));
				// Rechecked after the wait because a serving, gift request or value change may
				// have happened in the meantime.
				if (isPlayingIdle && itemCompleteCount < 5 && gameData.GetSceneValue(GameSceneId.Restaurant) < 100) 
				{
					characterAnimator.SetBool (playAnimStateName, false);

					characterAnimator.SetBool (lookStateName, true);

					animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo (0);
					// Waits until the look state is entered; it gives up early if idle is
					// cancelled.
					while (!animatorInfo.IsName (lookAnimName) && isPlayingIdle) {
						animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo (0);
						yield return new WaitForEndOfFrame ();
					}
					characterAnimator.SetBool (lookStateName, false);

					if (isPlayingIdle == false)
						yield break;
					if (itemCompleteCount >= 5)
						yield break;
					if (gameData.GetSceneValue (GameSceneId.Restaurant) >= 100)
						yield break;
					yield return new WaitForSeconds (animatorInfo.length);
					// Runs at most once: it relaunches this coroutine by name for the next cycle
					// and then ends.
					while (isPlayingIdle) {
						if (itemCompleteCount >= 5)
							yield break;
						if (gameData.GetSceneValue (GameSceneId.Restaurant) >= 100)
							yield break;
						characterAnimator.SetBool (playAnimStateName, true);
						StartCoroutine ("PlayIdleAnima");
						yield break;
					}	
				}
			}
			yield break;
		}
		/// <summary>
		/// Raised when the gift gold move finishes, so later servings use the next, smaller
		/// starValues entry.
		/// </summary>
		void SceneTimesAdd()
		{
			gameRecord.restaurantSceneTimes += 1; 
		}
		/// <summary>
		/// Handles a gift request: stops idle, and if the last sampled state was look, sets
		/// playAnimStateName to leave it.
		/// </summary>
		private void StopPlayIdleAnima(GameSceneId id)
		{
			StopCoroutine ("PlayIdleAnima");

			// animatorInfo is the cached sample from the idle or serving coroutine, not a fresh
			// read.
			if (animatorInfo.IsName (lookAnimName)) {
				this.characterAnimator.SetBool (playAnimStateName, true);
			}
			StartCoroutine ("StopAni");
		}
		private IEnumerator  StopAni()
		{
			// Polls until the look state is left, then clears playAnimStateName.
			while (animatorInfo.IsName (lookAnimName)) 
			{
				animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo (0);
				yield return new WaitForEndOfFrame ();
			}
			this.characterAnimator.SetBool (playAnimStateName, false);
		}
	}
}
