/*
 * Runs the clinic scene. It builds a separate patient character, plays an Animator reaction for
 * each treatment item the player applies, and tracks which items are done. Signal listeners call
 * PlayAni, PlayStandLoop, StopPlayStandLoop and StartPlaySprayAnima, which start coroutines by
 * name. Each coroutine sets Animator bools, polls the current state until an expected state name
 * appears, waits that state's length, then resumes the idle loop. isPlaying and the drag signal
 * keep a second treatment from starting while one plays, and Update plays a sound matched to the
 * current animation clip.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.XPath;
using TabTale;
using System;

namespace TabTale.Zenmenia
{
	public class GameClinicSceneManager : GameView
	{
		public Animation CupAnim;
		public Animation IceBagAnim;
		public Animation TowelAnim;
		public Animation PillAnim;
		/// <summary>
		/// Set in PlayAni and cleared in PlayAniFinish; while true, further PlayAni calls are
		/// ignored.
		/// </summary>
		bool isPlaying;
		/// <summary>
		/// Full Animator state paths, matched with AnimatorStateInfo.IsName to detect that a
		/// reaction has started or ended.
		/// </summary>
		Dictionary<GameClinicItemId,string> mCharacterClinicAniNames;
		/// <summary>
		/// Animator bool parameter names that trigger each reaction; Corron and Spray share the
		/// same parameter and state.
		/// </summary>
		Dictionary<GameClinicItemId,string> mCharacterClinicStateNames;
		/// <summary>
		/// Shared by several coroutines, so each one re-reads it before relying on it; its length
		/// is used for the waits after a state is reached.
		/// </summary>
		AnimatorStateInfo animatorInfo;
		Animator characterAnimator;
		public RuntimeAnimatorController targetAnimatorController;
		private Transform mCharacterTrans = null;
		Dictionary<GameClinicItemId,int> GameGenerateItemCount = new Dictionary<GameClinicItemId, int>();
		string hairId = string.Empty;
		/// <summary>
		/// Besides giving the star value, its entry count (8 after InitData) is the number of
		/// completions that triggers the win animation.
		/// </summary>
		Dictionary<GameClinicItemId,int> GameGenerateItemValue = new Dictionary<GameClinicItemId, int>();
		private GameCharacterController characterController = null;
		[Inject]
		public GamePlayerDressController dressController {get;set;}
		[Inject]
		public GameData gameData {get;set;}
		[Inject]
		public IsClinicCanDragSignal mIsCanDragSignal {get;set;}
		[Inject]
		public ClinicPlayAniSignal mClinicPlayAniSignal {get;set;}
		[Inject]
		public GenerateStarSingal mGenerateStarSingal {get;set;}
		[Inject]
		public PlayStandLoopSignal mPlayStandLoopSignal {get;set;}
		[Inject]
		public StopPlayStandLoopSignal mStopPlayStandLoopSignal {get;set;}
		[Inject]
		public PlaySparyAnimSingal mPlaySparyAnimSingal {get;set;}
		[Inject]
		public GameMakeupController makeupController {get;set;}
		[Inject]
		public ClinicItemUpDownStateSignal mClinicItemUpDownStateSignal {get;set;}	
		/// <summary>
		/// Main character's active flag, saved in OnRegister before it is hidden and restored in
		/// OnUnRegister.
		/// </summary>
		bool characterActiveStatus;
		public Material faceMaterial;
		public Material headMaterial;
		public ParticleSystem IceBagPar;
		[Inject]
		public GameMainController gameMainController {get;set;}
		[Inject]
		public GamePluginManager pluginManager {get;set;}
		[Inject]
		public SoundManager soundManager {get;set;}
		private GameSceneId mCurSceneId = GameSceneId.Clinic;
		protected override void Start ()
		{
			base.Start();
			// Runs as a coroutine because the character's clothes load over several frames.
			StartCoroutine(InitCharacter());
		}

		private IEnumerator InitCharacter()
		{
			// Makes the new character the dress controller's current one so dress and morph calls
			// act on it; OnUnRegister hands control back to the main character.
			characterController = dressController.CreateNewCharaterTrans("Stooge_0",DressPersonType.coco,0);
			dressController.mCurCharacterController = characterController;
			mCharacterTrans = characterController.transform;	
			characterController.RequestNewClothByDesign (@"model_basic_001_body_001", false);//身体
			characterController.RequestNewClothByDesign (@"model_basic_001_head_001", false);//头
			characterController.RequestNewClothByDesign (@"model_makeup_001_eyecolor_001", false);//眼珠
			characterController.RequestNewClothByDesign (@"model_makeup_001_eyebrow_001", false);//眉毛
			characterController.RequestNewClothByDesign (@"model_makeup_001_eyelash_001", false);//眼睫毛
			characterController.RequestNewClothByDesign (@"model_basic_001_eyeshadow_001", false);//眼影
			characterController.RequestNewClothByDesign (@"towel_hospitalgown_item", false);//衣服
			// hairId is copied from the main character in OnRegister; if it is still empty here, a
			// default hair is used.
			if(hairId != string.Empty)//头发
			{
				characterController.RequestNewClothByDesign(hairId, false);
			}else
			{
				characterController.RequestNewClothByDesign (@"hairsalon_hair_item_002_1", false);
			}
			mCharacterTrans.localPosition = Vector3.zero;
			characterAnimator = mCharacterTrans.GetComponent<Animator>();
			characterAnimator.runtimeAnimatorController = targetAnimatorController;
			// Morph values and extra head materials need every requested cloth loaded, so the
			// coroutine waits frame by frame until then.
			while(!characterController.IsAllClothReady)
			{
				yield return new WaitForEndOfFrame();
			}
			gameData.setTargetMorphValueSignal.Dispatch(mCharacterTrans);
			yield return new WaitForEndOfFrame();
			if(faceMaterial != null && headMaterial != null)
			{
				// Appends two materials to the head's first skinned renderer. Existing materials
				// keep their indices, the face goes at Length-2 and the head at Length-1; with 3
				// materials the array has 5, face at 3 and head at 4.
				var basicHead = characterController.GetDressupStatusRef(AssetCategoryType.Basic_Head);
				Material[] listHeadMats = new Material[basicHead.targetSMRs[0].materials.Length + 2];
				for (int i = 0; i < basicHead.targetSMRs[0].materials.Length; i++) 
				{
					listHeadMats[i] = basicHead.targetSMRs[0].materials[i];
				}
				listHeadMats[listHeadMats.Length-1] = headMaterial;
				listHeadMats[listHeadMats.Length-2] = faceMaterial;
				// Both colors are reset to opaque white so MaterialColorFade starts from alpha 1.
				headMaterial.SetColor("_Color",new Color(1,1,1,1));
				faceMaterial.SetColor("_Color",new Color(1,1,1,1));
				basicHead.targetSMRs[0].sharedMaterials = listHeadMats;
			}

			// Reuses an existing AudioSource or adds one; PlayAnimAudio does nothing until this
			// has run.
			audioSource = GetComponent<AudioSource>()==null?gameObject.AddComponent<AudioSource>():GetComponent<AudioSource>();
			audioSource.playOnAwake = false;
			audioSource.spread = 0;
		}

		AudioSource audioSource;
		Dictionary<string,string> dicCharacterAnimAudio;

		/// <summary>
		/// Last clip name and normalized time seen by PlayAnimAudio, used to detect a new or
		/// restarted clip.
		/// </summary>
		string mCurAnimName = string.Empty;
		float mCurAnimTime;
		protected override void OnRegister ()
		{
			base.OnRegister ();
			soundManager.StopSoundLayer(SoundLayer.Music);
			soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);
			// Each listener added here is removed in OnUnRegister.
			mClinicPlayAniSignal.AddListener(PlayAni);
			mPlayStandLoopSignal.AddListener(PlayStandLoop);
			mStopPlayStandLoopSignal.AddListener(StopPlayStandLoop);
			mPlaySparyAnimSingal.AddListener(StartPlaySprayAnima);
			// InitData uses Dictionary.Add, which throws on a repeated key, so it must run once
			// per instance.
			InitData();
			StartCoroutine(StartFlurryEvent());
			// Hides the main character while the clinic character is shown.
			if(dressController.mCharacterTrans != null)
			{
				hairId = dressController.mCharacterController.GetDressupStatusRef(AssetCategoryType.HairSalon_Hair).targetAssetId;
				characterActiveStatus = dressController.mCharacterTrans.gameObject.activeSelf;
				dressController.mCharacterTrans.gameObject.SetActive(false);
			}
			// Started by name so StopCoroutine("PlayIdleAnima") can interrupt it.
			StartCoroutine("PlayIdleAnima");
		}
		/// <summary>
		/// Waits for the scene transition, then records scene entry and starts duration tracking
		/// with the current lock state; while locked, waitSceneUnlock switches tracking once the
		/// scene unlocks.
		/// </summary>
		private IEnumerator StartFlurryEvent()
		{
			while(!gameMainController.SceneTransitionFinished)
			{
				yield return new WaitForEndOfFrame();
			}
			if(gameMainController.GetSceneIsLocked(mCurSceneId))
			{
				pluginManager.RecordSceneEnteredFlurry(mCurSceneId,true);
				pluginManager.StartCurSceneDurationFlurry(mCurSceneId,true);
				StartCoroutine("waitSceneUnlock");
			}
			else
			{
				pluginManager.RecordSceneEnteredFlurry(mCurSceneId,false);
				pluginManager.StartCurSceneDurationFlurry(mCurSceneId,false);
			}
		}
		private IEnumerator waitSceneUnlock()
		{
			while(gameMainController.GetSceneIsLocked(mCurSceneId))
			{
				yield return new WaitForEndOfFrame();
			}
			pluginManager.ChangeCurSceneDurationFlurry();
		}
		protected override void OnUnRegister ()
		{
			// Ends duration tracking with the lock state at exit and stops the unlock watcher if
			// it may still be running.
			if(gameMainController.GetSceneIsLocked(mCurSceneId))
			{
				StopCoroutine("waitSceneUnlock");
				pluginManager.EndCurSceneDurationFlurry(mCurSceneId,true);
			}
			else
			{
				pluginManager.EndCurSceneDurationFlurry(mCurSceneId,false);
			}
			mClinicPlayAniSignal.RemoveListener(PlayAni);
			gameData.InitClinicData();
			gameData.SetSceneValue(GameSceneId.Clinic,0F);
			mPlayStandLoopSignal.RemoveListener(PlayStandLoop);
			mStopPlayStandLoopSignal.RemoveListener(StopPlayStandLoop);
			mPlaySparyAnimSingal.RemoveListener(StartPlaySprayAnima);

			makeupController.Clean();
			if(characterAnimator != null)
			{
				characterAnimator.runtimeAnimatorController = null;
			}
			targetAnimatorController = null;
			// Control goes back to the main character before the clinic character is removed by
			// name.
			dressController.mCurCharacterController = dressController.mCharacterController;
			dressController.RemoveCharacterController(characterController.selfCharacterName);

			if(dressController.mCharacterTrans != null)
			{
				dressController.mCharacterTrans.gameObject.SetActive(characterActiveStatus);
			}
			base.OnUnRegister ();
		}
		void PlayAnimAudio()
		{
			if(audioSource == null)
			{
				return;
			}
			
			// When the main layer is muted, a playing clip is stopped and no new clip starts.
			if (soundManager.IsLayerMuted(SoundLayer.Main)) {
				audioSource.Stop();
				return;
			}
			AnimatorClipInfo[] animClipInfo = characterAnimator.GetCurrentAnimatorClipInfo(0);
			if(animClipInfo.Length == 0)
			{
				return;
			}
			// Audio starts only on the first frame a clip is seen, or seen again from its start.
			// Because Update calls this every frame, the check keeps a clip from restarting on
			// each frame.
			float curAnimTime = characterAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
			// Example: normalized time 0.9 on the previous frame and 0.02 now means the state
			// began again, so its audio replays.
			bool isRestarted = curAnimTime < mCurAnimTime;
			mCurAnimTime = curAnimTime;
			if(animClipInfo[0].clip.name == mCurAnimName && !isRestarted)
			{
				return;
			}
			mCurAnimName = animClipInfo[0].clip.name;
			string audioName = GetCharacterAnimAudio(mCurAnimName);
			if(string.IsNullOrEmpty(audioName))
			{
				audioSource.Stop();
				return;
			}
			// Loads from a Resources "Sounds" folder; an unmapped clip or a missing file stops any
			// audio that is playing.
			AudioClip clip = Resources.Load("Sounds/" + audioName, typeof(AudioClip)) as AudioClip;
			if(clip == null)
			{
				audioSource.Stop();
				return;
			}
			audioSource.clip = clip;
			audioSource.Play();
		}
		void Update()
		{
			PlayAnimAudio();
		}
		/// <summary>
		/// Unmapped animation names give an empty string, which PlayAnimAudio treats as "stop
		/// audio".
		/// </summary>
		public string GetCharacterAnimAudio(string pTargetAnimName)
		{
			if(!dicCharacterAnimAudio.ContainsKey(pTargetAnimName))
				return string.Empty;
			else
				return dicCharacterAnimAudio[pTargetAnimName];
		}
		string idleStateName = "IsLook";
		string idleAnimName = "Base Layer.Stand_Look";
		/// <summary>
		/// Alpha lost per second in MaterialColorFade; from 1 the fade takes about 2 seconds.
		/// </summary>
		float fadeSpeed = 0.5f;
		void InitData()
		{
			itemCompleteCount = 0;
			// Every item gets the same two numbers, 5 and 13, passed to the star signal when it
			// finishes.
			GameGenerateItemCount.Add(GameClinicItemId.Corron,5);
			GameGenerateItemCount.Add(GameClinicItemId.IceBag,5);
			GameGenerateItemCount.Add(GameClinicItemId.Injector,5);
			GameGenerateItemCount.Add(GameClinicItemId.Pill,5);
			GameGenerateItemCount.Add(GameClinicItemId.Spray,5);
			GameGenerateItemCount.Add(GameClinicItemId.Stethoscope,5);
			GameGenerateItemCount.Add(GameClinicItemId.Termomete,5);
			GameGenerateItemCount.Add(GameClinicItemId.Perspective,5);

			GameGenerateItemValue.Add(GameClinicItemId.Corron,13);
			GameGenerateItemValue.Add(GameClinicItemId.IceBag,13);
			GameGenerateItemValue.Add(GameClinicItemId.Injector,13);
			GameGenerateItemValue.Add(GameClinicItemId.Pill,13);
			GameGenerateItemValue.Add(GameClinicItemId.Spray,13);
			GameGenerateItemValue.Add(GameClinicItemId.Stethoscope,13);
			GameGenerateItemValue.Add(GameClinicItemId.Termomete,13);
			GameGenerateItemValue.Add(GameClinicItemId.Perspective,13);

			mCharacterClinicAniNames = new Dictionary<GameClinicItemId, string>();
			mCharacterClinicAniNames.Add(GameClinicItemId.Corron,"Base Layer.Spray");
			mCharacterClinicAniNames.Add(GameClinicItemId.IceBag,"Base Layer.IceBag");
			mCharacterClinicAniNames.Add(GameClinicItemId.Injector,"Base Layer.Injection");
			mCharacterClinicAniNames.Add(GameClinicItemId.Pill,"Base Layer.Pill");
			mCharacterClinicAniNames.Add(GameClinicItemId.Spray,"Base Layer.Spray");
			mCharacterClinicAniNames.Add(GameClinicItemId.Stethoscope,"Base Layer.Stethoscope");
			mCharacterClinicAniNames.Add(GameClinicItemId.Termomete,"Base Layer.Thermometer");
			mCharacterClinicAniNames.Add(GameClinicItemId.Perspective,"Base Layer.Smile");

			mCharacterClinicStateNames = new Dictionary<GameClinicItemId, string>();
			mCharacterClinicStateNames.Add(GameClinicItemId.Corron,"IsSpray");
			mCharacterClinicStateNames.Add(GameClinicItemId.IceBag,"IsIceBag");
			mCharacterClinicStateNames.Add(GameClinicItemId.Injector,"IsInjection");
			mCharacterClinicStateNames.Add(GameClinicItemId.Pill,"IsEatPill");
			mCharacterClinicStateNames.Add(GameClinicItemId.Spray,"IsSpray");
			mCharacterClinicStateNames.Add(GameClinicItemId.Stethoscope,"IsStethoscope");
			mCharacterClinicStateNames.Add(GameClinicItemId.Termomete,"IsThermometer");
			mCharacterClinicStateNames.Add(GameClinicItemId.Perspective,"IsSmile");

			ItemCompleteState.Add(GameClinicItemId.Corron,false);
			ItemCompleteState.Add(GameClinicItemId.IceBag,false);
			ItemCompleteState.Add(GameClinicItemId.Injector,false);
			ItemCompleteState.Add(GameClinicItemId.Pill,false);
			ItemCompleteState.Add(GameClinicItemId.Spray,false);
			ItemCompleteState.Add(GameClinicItemId.Stethoscope,false);
			ItemCompleteState.Add(GameClinicItemId.Termomete,false);
			ItemCompleteState.Add(GameClinicItemId.Perspective,false);

			// Keys are animation clip names and values are names of sound files.
			dicCharacterAnimAudio = new Dictionary<string, string>();
			dicCharacterAnimAudio.Add("Clinic_fubingdai","2.10");
			dicCharacterAnimAudio.Add("Clinic_daiji02","2.15");
			dicCharacterAnimAudio.Add("Clinic_dazhen","2.16");
			dicCharacterAnimAudio.Add("Clinic_shengli","2.17");
		}
		public Dictionary<GameClinicItemId,bool> ItemCompleteState = new Dictionary<GameClinicItemId, bool>();
		/// <summary>
		/// Rises on each accepted PlayAni call, whichever item it is, before the reaction plays.
		/// </summary>
		int itemCompleteCount = 0;
		/// <summary>
		/// Ignored while a reaction is playing. Otherwise it disables dragging, stops any running
		/// reaction and restarts PlayCharaterAni by name with the item.
		/// </summary>
		public void PlayAni(GameClinicItemId itemid)
		{
			if(isPlaying)
			{
				return;
			}
			itemCompleteCount++;
			isPlaying = true;
			mIsCanDragSignal.Dispatch(false);
			StopCoroutine("PlayCharaterAni");
			characterAnimator.SetBool("IsPlayAin",false);
			StartCoroutine("PlayCharaterAni",itemid);
		}
		
		private IEnumerator PlayCharaterAni(GameClinicItemId itemid)
		{
			// These three items skip an item-specific reaction: completion is recorded at once,
			// then the character plays either the win animation (on the eighth completion) or a
			// smile.
			if(itemid == GameClinicItemId.Perspective || itemid == GameClinicItemId.Spray || itemid == GameClinicItemId.Corron)
			{
				PlayAniFinish(itemid);
				StopCoroutine("PlayIdleAnima");
				if (itemCompleteCount==GameGenerateItemValue.Count)
				{
					characterAnimator.SetBool("IsWin",true);
					// animatorInfo is not refreshed before this loop, so the first check uses the
					// last state read elsewhere.
					while(!animatorInfo.IsName("Win"))
					{
						animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
						yield return new WaitForEndOfFrame();
					}
					TowelAnim.Play("prop_maojin_shengli");
					characterAnimator.SetBool("IsWin",false);
					yield return new WaitForSeconds(animatorInfo.length);
				}else
				{
					characterAnimator.SetBool("IsPlayAin",false);
					characterAnimator.SetBool("IsSmile",true);
					animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
					while(!animatorInfo.IsName("Base Layer.Smile"))
					{
						animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
						yield return new WaitForEndOfFrame();
					}
					characterAnimator.SetBool("IsSmile",false);
					yield return new WaitForSeconds(animatorInfo.length);
					characterAnimator.SetBool("IsPlayAin",true);
				}
				// The idle loop restarts here after both the win and the smile.
				StartCoroutine("PlayIdleAnima");
				yield break;
			}
			// Pill, ice bag and stethoscope first start their prop animations or delay; Injector
			// and Termomete go straight to the Animator reaction.
			if(itemid == GameClinicItemId.Pill)
			{
				CupAnim.Play();
				PillAnim.Play();
				TowelAnim.Play("prop_maojin_chiyao");
			}else if(itemid == GameClinicItemId.IceBag)
			{
				IceBagAnim.Play();
				// The head-material fade also shows the ice particle after 1.5 seconds.
				StartCoroutine("MaterialColorFade",headMaterial);
			}else if(itemid == GameClinicItemId.Stethoscope)
			{
				yield return new WaitForSeconds(1f);
			}
			StopCoroutine("PlayIdleAnima");
			string aniStateName = mCharacterClinicStateNames[itemid];
			string aniString = mCharacterClinicAniNames[itemid];
			// Sequence: raise the item bool, poll until its state is entered, clear the bool so
			// the state is not re-entered, then poll until the state is left.
			characterAnimator.SetBool("IsPlayAin",true);
			characterAnimator.SetBool(aniStateName,true);
			animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
			while(!animatorInfo.IsName(aniString))
			{
				animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
				yield return new WaitForEndOfFrame();
			}
			characterAnimator.SetBool(aniStateName,false);
			characterAnimator.SetBool("IsPlayAin",false);
			while(animatorInfo.IsName(aniString))
			{
				animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
				yield return new WaitForEndOfFrame();
			}
			// Completion is recorded only after the reaction state has been left, plus one more
			// frame.
			yield return new WaitForEndOfFrame();
			PlayAniFinish(itemid);
			if (itemCompleteCount==GameGenerateItemValue.Count)
			{
				characterAnimator.SetBool("IsWin",true);
				animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
				while(!animatorInfo.IsName("Win"))
				{
					animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
					yield return new WaitForEndOfFrame();
				}
				TowelAnim.Play("prop_maojin_shengli");
				characterAnimator.SetBool("IsWin",false);
				yield return new WaitForSeconds(animatorInfo.length);
			}else
			{
				// After waiting the last state's length, IsPlayAin is set again each frame until
				// the Animator reports it true.
				yield return new WaitForSeconds(animatorInfo.length);
				while(!characterAnimator.GetBool("IsPlayAin"))
				{
					characterAnimator.SetBool("IsPlayAin",true);
					yield return new WaitForEndOfFrame();
				}
			}
			// After a win the idle loop is not restarted on this path.
			if(itemCompleteCount!=GameGenerateItemValue.Count)
			{
				StartCoroutine("PlayIdleAnima");
			}
		}
		/// <summary>
		/// Marks the item done. When Corron, IceBag, Spray and Perspective are all done and fewer
		/// than 8 completions have happened, it sends Down; the other four items send Up. Example:
		/// those first four done with count 4 sends Down. Both checks run on every later finish
		/// below 8, and at 8 neither fires.
		/// </summary>
		void PlayAniFinish(GameClinicItemId itemid)
		{
			ItemCompleteState[itemid] = true;
			if(itemCompleteCount < ItemCompleteState.Count && ItemCompleteState[GameClinicItemId.Corron] && ItemCompleteState[GameClinicItemId.IceBag] && ItemCompleteState[GameClinicItemId.Spray] && ItemCompleteState[GameClinicItemId.Perspective])
			{
				mClinicItemUpDownStateSignal.Dispatch(MoveType.Down);
			}
			if(itemCompleteCount < ItemCompleteState.Count && ItemCompleteState[GameClinicItemId.Injector] && ItemCompleteState[GameClinicItemId.Termomete] && ItemCompleteState[GameClinicItemId.Pill] && ItemCompleteState[GameClinicItemId.Stethoscope])
			{
				mClinicItemUpDownStateSignal.Dispatch(MoveType.Up);
			}
			// Clearing isPlaying and re-enabling dragging here lets the next item be used while
			// the rest of the reaction still plays.
			isPlaying = false;
			mIsCanDragSignal.Dispatch(true);
			mGenerateStarSingal.Dispatch(GameGenerateItemCount[itemid],GameGenerateItemValue[itemid]);
			if(itemid == GameClinicItemId.Injector)
			{
				StartCoroutine("MaterialColorFade",faceMaterial);
			}
		}
		/// <summary>
		/// A material whose name contains "head" waits 1.5 s and shows the ice particle first. Then
		/// alpha drops by deltaTime*fadeSpeed each frame; at 60 fps that is about 0.0083 per frame,
		/// near 120 frames from 1 to 0. RGB is held at white.
		/// </summary>
		IEnumerator MaterialColorFade(Material mat)
		{
			if(mat.name.ToLower().Contains("head"))
			{
				yield return new WaitForSeconds(1.5f);
				IceBagPar.gameObject.SetActive(true);
			}
			while(mat.GetColor("_Color").a >0)
			{
				mat.SetColor("_Color",new Color(1,1,1,mat.GetColor("_Color").a - Time.deltaTime*fadeSpeed));
				yield return new WaitForEndOfFrame();
			}
			if(mat.name.ToLower().Contains("head") && IceBagPar!=null)
			{
				GameObject.Destroy(IceBagPar.gameObject);
			}
		}
		/// <summary>
		/// The flag makes PlayIdleAnima stop triggering the idle state, and the idle bool is
		/// cleared so a pending idle transition does not fire.
		/// </summary>
		void PlayStandLoop()
		{
			isPlayingStandLoop = true;
			StopCoroutine("PlayIdleAnima");
			characterAnimator.SetBool("IsPlayAin",true);
			characterAnimator.SetBool(idleStateName,false);
		}
		void StopPlayStandLoop()
		{
			isPlayingStandLoop = false;
			StartCoroutine("PlayIdleAnima");
		}
		bool isPlayingStandLoop = false;
		/// <summary>
		/// Clears the spray bool and restarts the coroutine; its one-frame wait keeps the bool low
		/// for a frame before raising it again.
		/// </summary>
		void StartPlaySprayAnima()
		{
			characterAnimator.SetBool(mCharacterClinicStateNames[GameClinicItemId.Spray],false);
			StopCoroutine("PlaySprayAnima");
			StartCoroutine("PlaySprayAnima");
		}
		IEnumerator PlaySprayAnima()
		{
			yield return new WaitForEndOfFrame();
			characterAnimator.SetBool(mCharacterClinicStateNames[GameClinicItemId.Spray],true);
			animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
			while(!animatorInfo.IsName(mCharacterClinicAniNames[GameClinicItemId.Spray]))
			{
				animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
				yield return new WaitForEndOfFrame();
			}
			yield return new WaitForSeconds(animatorInfo.length);
			characterAnimator.SetBool(mCharacterClinicStateNames[GameClinicItemId.Spray],false);
		}
		/// <summary>
		/// Random.Range with ints excludes the maximum, so the pause is 2 to 5 whole seconds. If a
		/// stand loop begins before or while the idle state is reached, the towel stops and the
		/// loop ends. Otherwise it waits the state's length and restarts itself by name, so
		/// StopCoroutine by name also stops the next round.
		/// </summary>
		IEnumerator PlayIdleAnima()
		{
			int idleTime = UnityEngine.Random.Range(2,6);
			yield return new WaitForSeconds(idleTime);
			if(!isPlayingStandLoop)
			{
				characterAnimator.SetBool("IsPlayAin",false);
				characterAnimator.SetBool(idleStateName,true);
				TowelAnim.Play("prop_maojin_daiji02");
				animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
				while(!animatorInfo.IsName(idleAnimName) && !isPlayingStandLoop)
				{
					animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
					yield return new WaitForEndOfFrame();
				}
				characterAnimator.SetBool(idleStateName,false);
				if(isPlayingStandLoop)
				{
					TowelAnim.Stop();
					yield break;
				}
				yield return new WaitForSeconds(animatorInfo.length);
				characterAnimator.SetBool("IsPlayAin",true);
				StartCoroutine("PlayIdleAnima");
			}
		}
	}
}
