/*
 * Runs a rope-jumping training minigame on the character chosen through the name button signal.
 * ProcessNameButtonClick enables the view when the name is in selfNames and starts StartNewGame.
 * After a 3 s countdown, StartNewGame clears isTimeUp and starts the StartGame loop, which plays
 * rope01 and then repeated rope02 cycles. Update watches rope02's normalized time: a player who is
 * not jumping inside one window falls, and a later point counts one jump and dispatches a star
 * value. Taps start the Jumping coroutine, and the timeout or gift panel signals set isTimeUp,
 * which ends the loop after the next rope01 pass.
 */
using System;
using strange.extensions.mediation.impl;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using strange.extensions.context.api;
using UnityEngine.UI;
using TabTale;
using System.Linq;

namespace TabTale.Zenmenia
{
	public class GameJumpTrainingView : GameView
	{
		[Inject]
		public GameMainController mainController {get;set;}
		[Inject]
		public GameCommonNameButtonSignal nameButtonSignal {get;set;}
		[Inject]
		public GamePlayerDressController dressController {get;set;}
		[Inject]
		public TapGestureSignal TapGestureSignal{ get; set; }
		[Inject]
		public TimeOutSignal mTimeOutSignal{ get; set; }
		[Inject]
		public StartTimingSignal mStartTimingSignal{ get; set; }
		[Inject]
		public SetTrainingTypeSignal mSetTrainingTypeSignal{ get; set; }
		[Inject]
		public ScoreAddAnimationSignal mScoreAddAnimationSignal{ get; set; }
		[Inject]
		public GameRecordStateModel gameRecord{ get; set; }
		[Inject]
		public PauseTimeSignal mPauseTimeSignal{ get; set; }
		[Inject]
		public GenerateTraningStarSignal mGenerateTraningStarSignal{ get; set; }
		[Inject]
		public GiftGoldMoveFinishSignal giftGoldMoveFinishSignal { get; set; }
		[Inject]
		public TrainingOpenGiftPanel mTrainingOpenGiftPanel { get; set; }
		[Inject]
		public SoundManager soundManager { get; set; }
		[Inject]
		public GamePluginManager pluginManager{ get; set; }

		public Transform targetTrans;
		public Transform ropeTrans;
		public Animator targetAnimator;
		private Animation ropeAnimation;
		public Text JumpCountText;
		public GameObject Tip;
		public GameObject countDown;
		[SerializeField]
		private bool enableSelf;
		[SerializeField]
		private List<string> selfNames;
		/// <summary>
		/// True while the fall sequence runs; it blocks taps and a second fall.
		/// </summary>
		private bool isFall;
		/// <summary>
		/// Cleared each time rope02 starts, so Update counts at most one jump per rope cycle.
		/// </summary>
		private bool AddCount;

		/// <summary>
		/// Starts true so Update and taps do nothing until StartNewGame's countdown ends; StopGame
		/// and disabling set it back.
		/// </summary>
		private bool isTimeUp = true;
		private AudioSource audioSource;
		private Dictionary<string, string> dicCharacterAnimAudio;
		/// <summary>
		/// Star value by ropeJumpSceneTimes: 1 gives 20, 2 gives 17, 3 gives 9, and any other
		/// count, including 0, gives 5.
		/// </summary>
		private int[] starValues = { 20, 17, 9, 5 };
		/// <summary>
		/// Set while the Jumping coroutine runs; it stops overlapping jumps and suppresses the fall
		/// check.
		/// </summary>
		private bool isJump;
		private bool isUGUITouched;

		protected override void OnRegister ()
		{
			base.OnRegister ();

			// Fallback so an empty inspector list still matches the "Training_Jumping" name.
			if (null == selfNames || 0 == selfNames.Count) {

				selfNames = new List<string> ();
				selfNames.Add ("Training_Jumping");

			}

			ropeAnimation = ropeTrans.GetComponent<Animation> ();

			nameButtonSignal.AddListener (ProcessNameButtonClick);
			TapGestureSignal.AddListener (ProcessTapGesture);
			giftGoldMoveFinishSignal.AddListener (SceneTimesAdd);
			mTrainingOpenGiftPanel.AddListener (StopGame);
			mTimeOutSignal.AddListener (StopGame);

			// Keys are the names passed to PlayAnimAudio; values are clip names loaded from
			// Resources under "Sounds/".
			dicCharacterAnimAudio = new Dictionary<string, string> ();
			dicCharacterAnimAudio.Add ("Jump01", "2.11");
			dicCharacterAnimAudio.Add ("Jump02", "2.12");
			dicCharacterAnimAudio.Add ("JumpFailed", "2.13");
		}

		protected override void OnUnRegister ()
		{
			nameButtonSignal.RemoveListener (ProcessNameButtonClick);
			TapGestureSignal.RemoveListener (ProcessTapGesture);
			mTimeOutSignal.RemoveListener (StopGame);
			giftGoldMoveFinishSignal.RemoveListener (SceneTimesAdd);
			mTrainingOpenGiftPanel.RemoveListener (StopGame);

			ropeAnimation = null;
			targetTrans = null;

			countDown = null;
			Tip = null;

			targetTrans = null;
			ropeTrans = null;
			targetAnimator = null;
			JumpCountText = null;
			base.OnUnRegister ();

		}

		private void SceneTimesAdd ()
		{
			// Counted only while this view is active; the count selects the star value in Update.
			if (this.enableSelf) {
				gameRecord.ropeJumpSceneTimes += 1;
			}
		}


		private void StopGame ()
		{
			// targetAnimator is non-null only while this view is enabled, so these signals leave
			// isTimeUp alone otherwise. Setting it makes StartGame hide the rope after its next
			// rope01 pass.
			if (targetAnimator != null) {
				if (Tip.activeSelf)
					Tip.SetActive (false);
				isTimeUp = true;
			}
		}

		void Update ()
		{

			if (false == enableSelf) {
				return;
			}
			if (null == targetTrans) {
				return;
			}

			if (isTimeUp) {
				return;
			}
			// A fall happens only if the player is neither jumping nor falling while rope02's
			// normalized time is between 0.32 and 0.36. StartGame is stopped so the fall sequence
			// controls the rope until it restarts the loop.
			if (!isFall && !isJump && ropeAnimation.clip.name == "rope02" && ropeAnimation ["rope02"].normalizedTime > 0.32f && ropeAnimation ["rope02"].normalizedTime < 0.36f) {
				StopCoroutine ("StartGame");
				StartCoroutine (PlayFallAnimation ());
			}

			// Past 0.41 in the same cycle, one jump is counted: a text of "4" becomes "5", and
			// with ropeJumpSceneTimes at 2 the star signal carries 17.
			if (ropeAnimation ["rope02"].normalizedTime > 0.41f && !AddCount) {
				AddCount = true;
				JumpCountText.text = (int.Parse (JumpCountText.text) + 1).ToString ();
				mScoreAddAnimationSignal.Dispatch ();
				int starValue = 0;
				switch (gameRecord.ropeJumpSceneTimes) {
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
				mGenerateTraningStarSignal.Dispatch (starValue);

			} 

		}

		/// <summary>
		/// Plays rope01 once, then either hides the rope if time is up or plays one rope02 cycle
		/// and restarts itself by name, so StopCoroutine("StartGame") can end the loop.
		/// </summary>
		IEnumerator StartGame ()
		{

			ropeAnimation.Stop ();
			ropeAnimation.clip = ropeAnimation.GetClip ("rope01");
			ropeAnimation.Play ();
			yield return new WaitForSeconds (ropeAnimation.clip.length);
			if (isTimeUp) {
				StopCoroutine ("StartGame");
				ropeTrans.gameObject.SetActive (false);
			} else {
				// rope02 starts only when its state is rewound to zero; resetting AddCount lets
				// the new cycle be counted once.
				if (ropeAnimation ["rope02"].normalizedTime == 0) {
					ropeAnimation.Stop ();
					ropeAnimation.clip = ropeAnimation.GetClip ("rope02");
					ropeAnimation.Play ();
					AddCount = false;
					while (ropeAnimation.IsPlaying ("rope02"))
						yield return new WaitForEndOfFrame ();
				}
				yield return new WaitForEndOfFrame ();
				StartCoroutine ("StartGame");
			}
		}

		/// <summary>
		/// Started by name so disabling can stop it; it resets the count, waits out the countdown,
		/// then starts timing and the rope loop.
		/// </summary>
		IEnumerator StartNewGame ()
		{
			countDown.SetActive (true);
			JumpCountText.text = "0";
			yield return new WaitForSeconds (3.0f);
			isTimeUp = false;   
			mStartTimingSignal.Dispatch ();  
			mSetTrainingTypeSignal.Dispatch (TrainingGameType.Jumping);
			StartCoroutine ("StartGame");
			// 1.6 s later, the first run ever freezes rope02 and the timer and shows the tip; the
			// next tap resumes both.
			yield return new WaitForSeconds (3.6f - 2.0f);

			if (!gameRecord.firstTrainingJumpingTipShowed) {
				gameRecord.firstTrainingJumpingTipShowed = true;
				ropeAnimation ["rope02"].speed = 0.0f;
				mPauseTimeSignal.Dispatch (true);
				Tip.SetActive (true);
			}
		}

		/// <summary>
		/// isFall blocks taps and fall detection until 0.8 s after the fall animation ends; the
		/// loop then restarts from rope01.
		/// </summary>
		IEnumerator PlayFallAnimation ()
		{
			
			isFall = true;
			RopeFallAni ();
			PlayAnimAudio ("JumpFailed");
			yield return StartCoroutine (PlayCharacterAnimation ("StartFall", "Base Layer.Jump_Fall"));
			yield return new WaitForSeconds (0.8f);
			isFall = false;
			StartCoroutine ("StartGame");

		}

		void RopeFallAni ()
		{
			ropeAnimation.Stop ();
			ropeAnimation.clip = ropeAnimation.GetClip ("rope03");
			ropeAnimation.Play ();
		}

		/// <summary>
		/// Raises the bool, polls each frame until the base layer reaches stateName, clears the
		/// bool so the transition does not repeat, then waits for the state's length.
		/// </summary>
		IEnumerator PlayCharacterAnimation (string value, string stateName)
		{
			targetAnimator.SetBool (value, true);
			AnimatorStateInfo info = targetAnimator.GetCurrentAnimatorStateInfo (0);
			while (!info.IsName (stateName)) {
					
				info = targetAnimator.GetCurrentAnimatorStateInfo (0);
				yield return new WaitForEndOfFrame ();
			};
			targetAnimator.SetBool (value, false);
			yield return new WaitForSeconds (info.length);
		}

		IEnumerator Jumping ()
		{
			if (isJump) {
				yield break;
			}
				
			soundManager.PlaySound (CustomSoundMapping.Map.Jumping, SoundLayer.Main, false);
			isJump = true;
			// The integer Range excludes its upper bound, so value is 1 or 2; it drives the Blend
			// parameter and picks the matching sound.
			int value = UnityEngine.Random.Range (1, 3);
			targetAnimator.SetFloat ("Blend", value);
			if (value == 1) {
				PlayAnimAudio ("Jump02");
			} else {
				PlayAnimAudio ("Jump01");
			}
			// isJump stays true until the whole jump state has played.
			yield return StartCoroutine (PlayCharacterAnimation ("StartJump", "Base Layer.JumpTree"));
			isJump = false;

		}

		void ProcessTapGesture (TapGesture pTapGesture)
		{
			if (!enableSelf) {
				return;
			}
			if (isFall) {
				return;
			}

			if (isTimeUp) {
				return;
			}

			// A tap while the tip is shown resumes the rope and timer and starts a jump; the
			// second StartCoroutine in the same tap then meets the isJump guard and returns.
			if (Tip.activeSelf) {
				ropeAnimation ["rope02"].speed = 1.0f;
				mPauseTimeSignal.Dispatch (false);
				Tip.SetActive (false);		
				StartCoroutine ("Jumping");
			}


			// Before the tip has ever been shown, taps do not jump.
			if (!gameRecord.firstTrainingJumpingTipShowed) {
				return;
			}
			// Taps on UI elements do not start a jump.
			isUGUITouched = mainController.IsUGUITouched;
			if (!isUGUITouched)
				StartCoroutine ("Jumping");
		}

		private void ProcessNameButtonClick (string pTargetName)
		{
			// Any name not in selfNames disables the view, clears the character references and
			// hides the rope.
			enableSelf = selfNames.Contains (pTargetName);

			targetTrans = enableSelf ? dressController.mCharacterTrans : null;
			ropeTrans.gameObject.SetActive (enableSelf);
			targetAnimator = enableSelf ? dressController.mCharacterTrans.GetComponent<Animator> () : null;
			if (enableSelf) {
				LeanTween.moveLocal (Camera.main.gameObject, new Vector3 (0.0f, 1.05f, 3.3f), 0.8f);
				isTimeUp = true;  
				StartCoroutine ("StartNewGame");
				// audioSource is assigned only here, so PlayAnimAudio depends on the view having
				// been enabled.
				audioSource = GetComponent<AudioSource> () != null ? GetComponent<AudioSource> () : gameObject.AddComponent<AudioSource> ();
				audioSource.playOnAwake = false;
				audioSource.spread = 0;
				// The analytics record is skipped for the "Training_Close" name.
				if (pTargetName != "Training_Close") {
					pluginManager.CommonButtonClickRecord ("Gym_Choose_Exercise", new string[]{ "Exercise" }, new string[]{ "Jump" }, false);
				}

			} else {
				isTimeUp = true;
				StopCoroutine ("StartNewGame");
				StopCoroutine ("StartGame");
			}

		}

		private void PlayAnimAudio (string name)
		{
			// Each early exit (muted layer, unknown name, missing resource) stops the current clip
			// instead of leaving an earlier one playing.
			if (soundManager.IsLayerMuted (SoundLayer.Main)) {
				audioSource.Stop ();
				return;
			}
			string audioName = GetCharacterAnimAudio (name);
			if (string.IsNullOrEmpty (audioName)) {
				audioSource.Stop ();
				return;
			}
			AudioClip clip = Resources.Load ("Sounds/" + audioName, typeof(AudioClip)) as AudioClip;
			if (clip == null) {
				audioSource.Stop ();
				return;
			}
			audioSource.clip = clip;
			audioSource.Play ();
		}



		public string GetCharacterAnimAudio (string pTargetAnimName)
		{
			// Unknown names return an empty string, which PlayAnimAudio treats as no sound.
			return dicCharacterAnimAudio.ContainsKey (pTargetAnimName) ? dicCharacterAnimAudio [pTargetAnimName] : string.Empty;
		}

	}

}
