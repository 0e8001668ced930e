/*
 * Plays back a saved or randomly generated stage show as an in-scene video. A
 * playRecordVideoSignal call finds the show's JSON record or builds a random one. Its
 * semicolon-separated fields are parsed into clothes, makeup, scene prefabs, a dance order, timed
 * effects and face morphs, all built under one temporary environment object. The StartPlayDance
 * coroutine then drives curtain, character, camera and music, while StartPlayCameraAnim and
 * StartPlayDanceEffect run beside it and are stopped through shared flags. Button names routed
 * through nameButtonSignal pause, close or finish the video, and StopVideoAndBack tears everything
 * down and restores the UI.
 */
using UnityEngine;
using System.Collections;
using strange.extensions.signal.impl;
using System.Collections.Generic;
using LitJson;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// The view acts both as a back-button listener and as the owner of one playback at a time;
	/// gameData.isPlayingRecord marks that a playback is running.
	/// </summary>
	public class ShowRecordVideoManagerView : GameView, IBackButtonListener
	{
		/// <summary>
		/// Tracks whether the "TheVideoPopUp" duration event is open, so every start call is paired
		/// with a single end call.
		/// </summary>
		private bool isProcessingFlurry;

		#region Unity Editor Fields
		public GameObject hideTargetParent;
		public GameObject transitionParent;
		public GameObject showTargetParent;
		public GameObject recordUITip;
		public GameObject grayBg;
		public GameObject shieldBg;
        public GameObject backUIButton;
		#endregion

		#region Models && Services Injection
		[Inject]
		public GameData gameData { get; set; }

		[Inject]
		public GamePlayerDressController dressController { get; set; }

		[Inject]
		public GameRecordStateModel recordStateModel { get; set; }

		[Inject]
		public GameCommonNameButtonSignal nameButtonSignal { get; set; }

		[Inject]
		public SoundManager soundManager { get; set; }

		[Inject]
		public RequestAssetMaterialSignal requestMatSignal { get; set; }

		[Inject]
		public ResultAssetMaterialSignal resultMatSignal { get; set; }

		[Inject]
		public ItemConfigModel itemConfigModel { get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        [Inject]
        public IBackButtonService backButtonService { get; set; }

        [Inject]
        public HandleCommonNameButtonSignal handleNameButtonSignal { get; set; }
		#endregion

        private bool isPlayingVideo = false;
		private JsonData recordData;

		private GameObject environmentParent;
		private Camera mainCamera;

		private GameObject cameraAnimParent;
		private GameCharacterController targetCharacterController;
		private GamePlayerShadowController shadowController;
		private Animator characterAnimator;
		private Transform mCharacterTrans;

		private RuntimeAnimatorController animatorController;
		private GameObject curCurtainParent;
		private GameObject curMusicParent;
		private bool isProcessDance = false;
		private List<int> animIndexList;

		private List<RecordEffectData> effectDataList;
		private Transform roseParticle;
		private Dictionary<DesignFaceStep, int> morphDataDic;
		private List<CocoAssetData> makeupDataList;

		private bool paused = false;
		private bool closeVideo = false;
		private bool animIsPlaying = false;
		private bool isCameraAnimPlaying = false;
		private int timeRecord = 0;

        /// <summary>
        /// Selects between the theater flow and the voting flow; it changes analytics, back-button
        /// handling and how the video ends.
        /// </summary>
        public bool isTheraterVideo = true;

        /// <summary>
        /// In the voting flow this is cleared when the dance starts and set again by
        /// "VotingStarFinished" or a missing curtain animator; the final loop of StartPlayDance
        /// waits on it.
        /// </summary>
        private bool votingFinished = true;

		protected override void OnRegister()
		{
			base.OnRegister();

			// handleNameButtonSignal is forwarded straight into nameButtonSignal, so dispatching
			// either one reaches ProcessNameButtonClickEvent.
			gameData.playRecordVideoSignal.AddListener(StartInitVideoData);
			nameButtonSignal.AddListener(ProcessNameButtonClickEvent);
			handleNameButtonSignal.AddListener(nameButtonSignal.Dispatch);
			resultMatSignal.AddListener(ProcessMakeupData);
            SubscribeToBackButtonEvent();

            // The popup duration event opens only once, even if the view registers again while it
            // is still open.
            if(!isProcessingFlurry && isTheraterVideo)
                {
                    pluginManager.ShowSceneStartDurationFlurry("TheVideoPopUp");
                    pluginManager.ShowVideoUIPopupFlurry("Action", "Open");
                isProcessingFlurry = true;
                }
            
            if (shieldBg != null)
            {
                shieldBg.transform.localScale = Vector3.zero;
            }
		}

		/// <summary>
		/// References are dropped and curRandomVideoData is reset, so the next random video is
		/// generated fresh instead of replaying this one. Each listener added in OnRegister is
		/// removed here to match.
		/// </summary>
		protected override void OnUnRegister()
		{
			hideTargetParent = null;
			transitionParent = null;
			showTargetParent = null;
			recordUITip = null;
			grayBg = null;

			gameData.curRandomVideoData = null;

            if(isProcessingFlurry && isTheraterVideo)
                {
                    pluginManager.ShowSceneEndDurationFlurry("TheVideoPopUp");
                    isProcessingFlurry = false;
                }
            UnSubscribeFromBackButtonEvent();
			gameData.playRecordVideoSignal.RemoveListener(StartInitVideoData);
			nameButtonSignal.RemoveListener(ProcessNameButtonClickEvent);
			handleNameButtonSignal.RemoveListener(nameButtonSignal.Dispatch);
			resultMatSignal.RemoveListener(ProcessMakeupData);

			Resources.UnloadUnusedAssets();
			System.GC.Collect();

			base.OnUnRegister();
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
        /// If consumed, returns true. If not consumed, returns false.
        /// </summary>
        public bool HandleBackButtonPress()
        {
            if (!isTheraterVideo)
            { 
                return false;
            }
            //if video
            if (gameData.isPlayingRecord)
            {
                if(isPlayingVideo)
                    handleNameButtonSignal.Dispatch("VideoPause");
            }
            //if preview
            else
                handleNameButtonSignal.Dispatch("VideoExit");
            return true;
        }

		/// <summary>
		/// Entry point for playback; the isPlayingRecord check makes a second request ignored until
		/// StopVideoAndBack clears the flag.
		/// </summary>
		private void StartInitVideoData(string pName, bool isRandomVideo)
		{
			if (gameData.isPlayingRecord)
			{
				return;
			}
            gameData.processRecordVideoSignal.Dispatch(true);

			// Playback starting closes the popup duration event; StopVideoAndBack reopens it on
			// the way back.
			if(isProcessingFlurry && isTheraterVideo)
                {
                    pluginManager.ShowSceneEndDurationFlurry("TheVideoPopUp");
                    isProcessingFlurry = false;
                }
				
            if(isTheraterVideo)
                pluginManager.ShowVideoManagerFlurry("Videos_Play");
			gameData.isPlayingRecord = true;
					
			// The regular character is hidden while a separate "pNewCharacter" performs.
			if (dressController.mCharacterRootTrans != null)
			{
				dressController.mCharacterRootTrans.gameObject.SetActive(false);
			}
			soundManager.PauseSoundLayer(SoundLayer.Music);

			if (isRandomVideo)
			{
				CreateRandomVideoData();
			}
			else
			{
				// Stored records are JSON strings; a record without "showName" compares as "-1".
				// Only the first match is used, and it is marked as no longer new before the list
				// is written back. If nothing matches, recordData keeps its current value, which
				// is null after a previous playback.
				for (int i = 0; i < recordStateModel.ShowRecordList.Count; i++)
				{
					string tStr = recordStateModel.ShowRecordList[i];
					if (string.IsNullOrEmpty(tStr))
					{
						continue;
					}
					
					JsonData tData = JsonMapper.ToObject(tStr);
					string showName = tData.Contains("showName") ? tData["showName"].ToString() : "-1";
					if (pName == showName)
					{
						recordData = tData;
						tData["isNew"].SetBoolean(false);
						recordStateModel.ShowRecordList[i] = tData.ToJson();
						recordStateModel.ShowRecordList = recordStateModel.ShowRecordList;//for saving.
						break;
					}
				}
			}

			// The transition UI stays visible while clothes load; StartPlayDance swaps it for
			// showTargetParent once the character is ready.
			transitionParent.transform.localScale = Vector3.one;
			if (hideTargetParent != null)
			{
				hideTargetParent.transform.localScale = Vector3.zero;
			}
			if (grayBg != null)
			{
				grayBg.transform.localScale = Vector3.zero;
			}

			// Everything built for the video is parented under this object, so one Destroy in
			// StopVideoAndBack removes camera, stage, effects and character together.
			environmentParent = new GameObject("environmentParent_New");
			environmentParent.transform.position = Vector3.zero;
			environmentParent.transform.rotation = Quaternion.identity;
			environmentParent.transform.localScale = Vector3.one;
			
			// Order matters: the character must exist before InitMakeupData requests materials for
			// it. animIndexList must be filled before StartPlayCameraAnim reads its count.
			InitCameraData();
			InitCharacterData();
			InitMakeupData();
			InitSceneModels();
			InitAnimData();
			InitDanceEffectData();
			InitMorphData();

            // Building happens at the origin, then the whole stage is shifted 1000 units along x
            // with every child moving with it.
            environmentParent.transform.position = Vector3.right * 1000.0f;

			StartCoroutine("StartPlayDance");
		}

		/// <summary>
		/// A random video already made during this view's lifetime is reused through a JSON
		/// round-trip, so replaying shows the same random show.
		/// </summary>
		private void CreateRandomVideoData()
		{
			if (gameData.curRandomVideoData != null)
			{
				string jStr = JsonMapper.ToJson(gameData.curRandomVideoData);
				recordData = JsonMapper.ToObject(jStr);
				return;
			}

			gameData.curRandomVideoData = new RecordVideoData();

			// Every field is built as a semicolon-terminated list such as "id1;id2;"; the Init
			// methods split on ';' and skip the empty trailing element.
			List<string> clothIdList = dressController.RandomCharacterDress(true);
			for (int i = 0; i < clothIdList.Count; i++)
			{
				gameData.curRandomVideoData.allCloths += (clothIdList[i] + ";");
			}
			
			List<string> makeupIdList = dressController.RandomCharacterMakeup(false);
			for (int i = 0; i < makeupIdList.Count; i++)
			{
				if (string.IsNullOrEmpty(makeupIdList[i]))
				{
					continue;
				}
				gameData.curRandomVideoData.allMakeupTools += (makeupIdList[i] + ";");
			}
			
			gameData.curRandomVideoData.animController = "ShowAnimController";
			// Each name gets a suffix from Random.Range(1, 6), which yields 1 to 5 for integers;
			// for example "opera_stage_floor_0" plus 3 becomes "opera_stage_floor_03".
			string[] sceneModelArr = { "opera_stage_floor_0", "opera_stage_background_0", "opera_stage_curtain_0", "Light_scene_0", "opera_stage_music_0" };
			gameData.curRandomVideoData.sceneModels += "theater_base;";
			for (int i = 0; i < sceneModelArr.Length; i++)
			{
				gameData.curRandomVideoData.sceneModels += (sceneModelArr[i] + UnityEngine.Random.Range(1, 6).ToString() + ";");
			}
			
			int[] fullAnimArr = { 1, 3, 4, 9, 10, 12, 13 };
			int[] shortAnimArr = { 0, 2, 5, 6, 7, 8, 11, 14, 15, 16, 17, 18, 19 };
			// Four dance entries are drawn, and each entry has a 30% chance of coming from the
			// first array. With four entries, StartPlayCameraAnim always picks the short camera
			// variants for random videos.
			for (int i = 0; i < 4; i++)
			{
				int fullIndex = fullAnimArr[UnityEngine.Random.Range(0, fullAnimArr.Length)];
				int shortIndex = shortAnimArr[UnityEngine.Random.Range(0, shortAnimArr.Length)];
				
				string aStr = (UnityEngine.Random.value > 0.7f) ? fullIndex.ToString() : shortIndex.ToString();
				gameData.curRandomVideoData.animOrderIndex += (aStr + ";");
			}
			
			string[] danceEffectArr = { "Particle_bubble_01", "Particle_butterfly_01", "Particle_flower_01", "Particle_hart_base_01",
				"Light_Effect_1", "Light_Effect_2", "Light_Effect_3", "Character_Effect_1", "Character_Effect_2", "Character_Effect_3",
				"Viewer_Effect_1", "Viewer_Effect_2" };
			// Effect times are ticks of 0.1 s. Starting at tick 106, the loop adds Random.Range(3,
			// 15) plus the loop's own increment, so gaps run from 4 to 15 ticks below 426. Each
			// effect name has a 20% chance per tick, so several effects can share one tick. Ticks
			// rise across the string, which the playback loop depends on.
			for (int i = 106; i < 426; i += UnityEngine.Random.Range(3, 15), i++)
			{
				for (int j = 0; j < danceEffectArr.Length; j++)
				{
					if (UnityEngine.Random.value < 0.2f)
					{
						gameData.curRandomVideoData.danceEffectData += i + "," + danceEffectArr[j] + ";";
					}
				}
			}
			
			DesignFaceStep[] faceStepArr = { DesignFaceStep.Eye, DesignFaceStep.Face, DesignFaceStep.Mouth, DesignFaceStep.Nose, DesignFaceStep.Skin };
			for (int i = 0; i < faceStepArr.Length; i++)
			{
				// Each face step gets a value from 0 to 5, written as "Eye,3;" style pairs.
				gameData.curRandomVideoData.morphData += (faceStepArr[i].ToString() + "," + UnityEngine.Random.Range(0, 6) + ";");
			}
			
			string jsonStr = JsonMapper.ToJson(gameData.curRandomVideoData);
			recordData = JsonMapper.ToObject(jsonStr);
		}

		/// <summary>
		/// If the camera prefab is missing, mainCamera and cameraAnimParent stay unset.
		/// StartPlayCameraAnim then logs an error and does nothing.
		/// </summary>
		private void InitCameraData()
		{
			GameObject cameraPrefab = Resources.Load("Show/ShowRecordCamera", typeof(GameObject)) as GameObject;
			if (cameraPrefab == null)
			{
				return;
			}

			GameObject targetCamera = GameObject.Instantiate(cameraPrefab);
			mainCamera = targetCamera.GetComponentInChildren<Camera>();
			targetCamera.transform.SetParent(environmentParent.transform);

			GameObject animPrefab = Resources.Load("Show/ShowCameraAnimParent", typeof(GameObject)) as GameObject;
			if (animPrefab == null)
			{
				return;
			}
			
			cameraAnimParent = GameObject.Instantiate(animPrefab);
			cameraAnimParent.transform.SetParent(environmentParent.transform);
		}

		/// <summary>
		/// Without an "allCloths" entry no character is created. StartPlayDance then ends at once
		/// because targetCharacterController is null.
		/// </summary>
		private void InitCharacterData()
		{
			string clothStr = string.Empty;
			string animStr = string.Empty;
			if (recordData == null)
			{
				return;
			}

			clothStr = recordData.Contains("allCloths") ? recordData["allCloths"].ToString() : string.Empty;
			animStr = recordData.Contains("animController") ? recordData["animController"].ToString() : string.Empty;
			if (string.IsNullOrEmpty(clothStr))
			{
				return;
			}

			// The "pNewCharacter" name is the key StopVideoAndBack uses to remove this character.
			targetCharacterController = dressController.CreateNewCharaterTrans("pNewCharacter", DressPersonType.coco, 0);
			mCharacterTrans = targetCharacterController.mCharacterTrans;

			string[] clothArr = clothStr.Split(';');
			for (int i = 0; i < clothArr.Length; i++)
			{
				if (string.IsNullOrEmpty(clothArr[i]))
				{
					continue;
				}
				// Clothes are only requested here; StartPlayDance polls IsAllClothReady before
				// showing the character.
				targetCharacterController.RequestNewClothByDesign(clothArr[i], false);
			}

			targetCharacterController.mCharacterRootTrans.SetParent(environmentParent.transform);

			if (string.IsNullOrEmpty(animStr))
			{
				return;
			}
			
			characterAnimator = targetCharacterController.GetComponent<Animator>();
			// The controller comes from "Show/" plus the stored name; random videos use
			// "ShowAnimController". It is kept so ClearVideoData can unload it.
			animatorController = Resources.Load("Show/" + animStr, typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;
			
			if (characterAnimator != null)
			{
				characterAnimator.runtimeAnimatorController = animatorController;
			}
		}

		private void InitSceneModels()
		{
			string sceneModelsStr = string.Empty;
			if (recordData == null)
			{
				return;
			}
			sceneModelsStr = recordData.Contains("sceneModels") ? recordData["sceneModels"].ToString() : string.Empty;
			if (string.IsNullOrEmpty(sceneModelsStr))
			{
				return;
			}
			
			string[] sceneArr = sceneModelsStr.Split(';');
			for (int i = 0; i < sceneArr.Length; i++)
			{
				if (string.IsNullOrEmpty(sceneArr[i]))
				{
					continue;
				}
				
				GameObject scenePrefab = Resources.Load("Show/" + sceneArr[i], typeof(GameObject)) as GameObject;
				if (scenePrefab == null)
				{
					continue;
				}

				GameObject sceneObj = GameObject.Instantiate(scenePrefab);
				sceneObj.transform.SetParent(environmentParent.transform);

				// Names are matched case-insensitively and by substring, so instantiated names
				// with a "(Clone)" suffix still match. The last matching model of each kind wins.
				if (sceneObj.transform.name.ToLower().Contains("curtain"))
				{
					curCurtainParent = sceneObj;
				}
				else if (sceneObj.transform.name.ToLower().Contains("music"))
				{
					curMusicParent = sceneObj;
					// The stage music is stopped right away so it starts only through
					// PlayAnimBgMusic, after the entry animation.
					AudioSource audio = curMusicParent.GetComponentInChildren<AudioSource>();
					if (audio != null)
					{
						audio.playOnAwake = false;
						audio.Stop();
					}
				}
			}
		}

		private void InitAnimData()
		{
			// Each list is created before any early return, so later code sees an empty list
			// rather than null when the record lacks the field.
			animIndexList = new List<int>();
			
			string animStr = string.Empty;
			if (recordData == null)
			{
				return;
			}
			animStr = recordData.Contains("animOrderIndex") ? recordData["animOrderIndex"].ToString() : string.Empty;
			if (string.IsNullOrEmpty(animStr))
			{
				return;
			}

			string[] animArr = animStr.Split(';');
			for (int i = 0; i < animArr.Length; i++)
			{
				if (string.IsNullOrEmpty(animArr[i]))
				{
					continue;
				}

				// Entries that are not numbers or are negative are dropped, so the list holds only
				// valid blend-tree indexes in their stored order.
				int tIndex = -1;
				if (!int.TryParse(animArr[i], out tIndex))
				{
					tIndex = -1;
				}
				if (tIndex < 0)
				{
					continue;
				}
				animIndexList.Add(tIndex);
			}
		}
		
		private void InitDanceEffectData()
		{
			// The effects prefab is built even when the record has no effect data; its rose child
			// is looked up by name.
			effectDataList = new List<RecordEffectData>();

			GameObject effectPartPrefab = Resources.Load("Show/ShowPlayDanceEffects", typeof(GameObject)) as GameObject;
			if (effectPartPrefab == null)
			{
				return;
			}

			GameObject effectObj = GameObject.Instantiate(effectPartPrefab);
			effectObj.transform.SetParent(environmentParent.transform);
			roseParticle = effectObj.transform.FindChild("RosePartile");

			string effectStr = string.Empty;
			if (recordData == null)
			{
				return;
			}
			effectStr = recordData.Contains("danceEffectData") ? recordData["danceEffectData"].ToString() : string.Empty;
			if (string.IsNullOrEmpty(effectStr))
			{
				return;
			}

			string[] effectArr = effectStr.Split(';');
			for (int i = 0; i < effectArr.Length; i++)
			{
				if (string.IsNullOrEmpty(effectArr[i]))
				{
					continue;
				}
				// Each entry is "tick,effectName"; an entry with a non-numeric tick is skipped.
				// List order follows the string, which must rise by tick for StartPlayDanceEffect.
				string[] tDataArr = effectArr[i].Split(',');
				
				int tIndex = -1;
				if (!int.TryParse(tDataArr[0], out tIndex))
				{
					continue;
				}

				effectDataList.Add(new RecordEffectData(tIndex, tDataArr[1]));
			}
		}

		private void InitMorphData()
		{
			morphDataDic = new Dictionary<DesignFaceStep, int>();
			
			string morphStr = string.Empty;
			if (recordData == null)
			{
				return;
			}
			morphStr = recordData.Contains("morphData") ? recordData["morphData"].ToString() : string.Empty;
			if (string.IsNullOrEmpty(morphStr))
			{
				return;
			}
			string[] morphArr = morphStr.Split(';');
			for (int i = 0; i < morphArr.Length; i++)
			{
				if (string.IsNullOrEmpty(morphArr[i]))
				{
					continue;
				}
				// Each entry is "StepName,value"; a later entry for the same step replaces the
				// earlier one.
				string[] tempArr = morphArr[i].Split(',');

				int tValue = 0;
				if (!int.TryParse(tempArr[1], out tValue))
				{
					continue;
				}

				DesignFaceStep tStep = (DesignFaceStep)System.Enum.Parse(typeof(DesignFaceStep), tempArr[0]);
				if (morphDataDic.ContainsKey(tStep))
				{
					morphDataDic.Remove(tStep);
				}
				morphDataDic.Add(tStep, tValue);
			}
		}

		/// <summary>
		/// Morph values are applied only after the clothes are ready, when called from
		/// StartPlayDance.
		/// </summary>
		private void ProcessMorphDataToCharacter()
		{
			foreach (DesignFaceStep tStep in morphDataDic.Keys)
			{
				gameData.setTargetMorphValueByIndexSignal.Dispatch(mCharacterTrans, tStep, morphDataDic[tStep]);
			}
		}

		/// <summary>
		/// Each makeup id is sent as a material request; the results come back through
		/// resultMatSignal into ProcessMakeupData.
		/// </summary>
		private void InitMakeupData() 
		{
			makeupDataList = new List<CocoAssetData>();
			
			string makeupStr = string.Empty;
			if (recordData == null)
			{
				return;
			}
			makeupStr = recordData.Contains("allMakeupTools") ? recordData["allMakeupTools"].ToString() : string.Empty;
			if (string.IsNullOrEmpty(makeupStr))
			{
				return;
			}

			string[] makeupArr = makeupStr.Split(';');
			for (int i = 0; i < makeupArr.Length; i++)
			{
				if (string.IsNullOrEmpty(makeupArr[i]))
				{
					continue;
				}
				requestMatSignal.Dispatch(itemConfigModel.GetCocoAssetDataById(makeupArr[i]));
			}
		}

		private void ProcessMakeupData(CocoAssetData pTargetData)
		{
			makeupDataList.Add(pTargetData);
		}
		
		/// <summary>
		/// Lip, cheek and painting makeup go onto the first renderer whose name contains "_head_",
		/// and eye makeup onto "_eyeshadow_". Other categories are skipped. Each applied item adds
		/// a new material instance cloned from Show/MakeupMat, carrying the item's first texture,
		/// as an extra material slot after the renderer's existing ones.
		/// </summary>
		private void ProcessMakeupDataToCharacter()
		{
			foreach (CocoAssetData pTargetData in makeupDataList)
			{
				string targetRendName = string.Empty;
				switch (pTargetData.targetCategoryType)
				{
					case AssetCategoryType.Makeup_Lipstick:
					case AssetCategoryType.Makeup_Lipgloss:
					case AssetCategoryType.Makeup_Cheek:
					case AssetCategoryType.Makeup_Painting:
						targetRendName = "_head_";
						break;
					case AssetCategoryType.Makeup_Eyeline:
					case AssetCategoryType.Makeup_EyeShadow:
						targetRendName = "_eyeshadow_";
						break;
				}
				if (pTargetData.targetMats[0] == null)
				{
					continue;
				}
				if (string.IsNullOrEmpty(targetRendName))
				{
					continue;
				}

				SkinnedMeshRenderer targetRend = GetTargetRenderByName(targetRendName);
				if (targetRend == null)
				{
					continue;
				}

				Material sourceMat = Resources.Load("Show/MakeupMat", typeof(Material)) as Material;
				Material targetMat = GameObject.Instantiate(sourceMat);
				targetMat.mainTexture = pTargetData.targetMats[0].mainTexture;

				List<Material> targetMatList = new List<Material>();
				for (int i = 0; i < targetRend.materials.Length; i++)
				{
					targetMatList.Add(targetRend.materials[i]);
				}
				targetMatList.Add(targetMat);
				targetRend.materials = targetMatList.ToArray();
			}
		}

		/// <summary>
		/// Returns the first renderer in hierarchy order whose name contains the fragment, or null
		/// if none does.
		/// </summary>
		private SkinnedMeshRenderer GetTargetRenderByName(string pName)
		{
			SkinnedMeshRenderer targetRenderer = null;
			SkinnedMeshRenderer[] allRenderArr = mCharacterTrans.GetComponentsInChildren<SkinnedMeshRenderer>();
			for (int i = 0; i < allRenderArr.Length; i++)
			{
				if (allRenderArr[i].name.Contains(pName))
				{
					targetRenderer = allRenderArr[i];
					break;
				}
			}
			return targetRenderer;
		}

		/// <summary>
		/// Called from StopVideoAndBack before the environment is destroyed. Makeup assets get
		/// CleanAll, references are dropped, and the animator controller is detached before its
		/// asset is unloaded.
		/// </summary>
		private void ClearVideoData()
		{
			if (makeupDataList != null)
			{
				for (int i = 0; i < makeupDataList.Count; i++)
				{
					makeupDataList[i].CleanAll();
				}
			}
			makeupDataList = null;

			roseParticle = null;

			if (effectDataList != null)
			{
				for (int i = 0; i < effectDataList.Count; i++)
				{
					effectDataList[i] = null;
				}
			}
			effectDataList = null;
			
			animIndexList = null;
			curCurtainParent = null;
			curMusicParent = null;
			mainCamera = null;
			cameraAnimParent = null;
			shadowController = null;
			targetCharacterController = null;
			mCharacterTrans = null;
			if (characterAnimator != null)
			{
				characterAnimator.runtimeAnimatorController = null;
			}
			characterAnimator = null;
			
			Resources.UnloadAsset(animatorController);
		}

		private void ProcessNameButtonClickEvent(string pName)
		{
			switch (pName)
			{
				// closeVideo lets only one teardown start, however many times "VideoBack" arrives;
				// StopVideoAndBack clears it at the end.
				case "VideoBack":
					if (!closeVideo)
					{
						closeVideo = true;
						StartCoroutine(StopVideoAndBack());
					}
					break;
				case "VideoPause":
					// A time scale of 0 freezes the WaitForSeconds steps in the coroutines. Their
					// per-frame WaitForEndOfFrame polls keep running.
					paused = !paused;
					Time.timeScale = paused ? 0.0f : 1.0f;
					PauseAnimBgMusic(paused);
					gameData.pauseGameSignal.Dispatch(paused);
					break;

                    case "VotingStarFinished":
                    votingFinished = true;
                    nameButtonSignal.Dispatch("VideoBack");
                    break;
			}
		}

		#region Animation Control Logic
		/// <summary>
		/// Drives the whole show in order: wait for clothes, apply morphs and makeup, open the
		/// curtain, play the entry, play each dance index, play the end, close the curtain, then
		/// return. Every early exit uses yield break, so "VideoBack" is sent from here only after a
		/// full run.
		/// </summary>
		IEnumerator StartPlayDance()
		{
			if (targetCharacterController != null)
			{
				while (!targetCharacterController.IsAllClothReady)
				{
					yield return new WaitForEndOfFrame();
				}
				
				ProcessMorphDataToCharacter();
				ProcessMakeupDataToCharacter();

				// Analytics mark the start here. The voting flow clears votingFinished so the
				// final loop waits for the voting UI.
				yield return new WaitForSeconds(1.0f);

                if (isTheraterVideo)
                {
                    pluginManager.ShowSceneStartDurationFlurry("PlaySavedVideo_duration_unlocked");
                }
                else
                {
                    pluginManager.RecordDicFlurry("Theater_Voting_Video_Play");
                    pluginManager.RecordFirstFlowFlurry("FirstTimeFlow_Theater_Voting_Video_Play");
                    votingFinished = false;
                }
				
				gameData.canPlayDanceEffect = true;
				shadowController = mCharacterTrans.GetComponent<GamePlayerShadowController>();
				if (shadowController != null)
				{
					shadowController.offsetPos = Vector3.up * 0.01f;
				}
				animIsPlaying = true;
				StartCoroutine("StartPlayDanceEffect");

				transitionParent.transform.localScale = Vector3.zero;
				showTargetParent.transform.localScale = Vector3.one;
				
				isPlayingVideo = true;
				// The character is placed 10 units down until its Entry state begins, when it
				// moves back to zero.
				mCharacterTrans.localPosition = Vector3.down * 10.0f;
				isCameraAnimPlaying = true;
				StartCoroutine(StartPlayCameraAnim(0));

				if (curCurtainParent != null && curCurtainParent.GetComponentInChildren<Animator>() != null)
				{
					Animator curtainAnimator = curCurtainParent.GetComponentInChildren<Animator>();
					curtainAnimator.Play("Open", 0, 0.0f);
					soundManager.PlaySound(CustomSoundMapping.Map.ShowCurtainOpen, SoundLayer.Main);

					// Play only queues the state, so the loop polls each frame until the animator
					// actually reports "Open" before timing the 2.67 s wait.
					while (true)
					{
						AnimatorStateInfo tCurInfo = curtainAnimator.GetCurrentAnimatorStateInfo(0);
						if (tCurInfo.IsName("Open"))
						{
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

				if (characterAnimator != null)
				{
					soundManager.PlaySound(CustomSoundMapping.Map.ShowBeforeCurtainOpen, SoundLayer.Main);
					characterAnimator.SetBool("StartEntry", true);
					characterAnimator.Play("Entry", 0, 0.0f);

					while (true)
					{
						AnimatorStateInfo tCurInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
						if (tCurInfo.IsName("Entry"))
						{
							break;
						}
						yield return new WaitForEndOfFrame();
					}

					mCharacterTrans.localPosition = Vector3.zero;
					characterAnimator.SetBool("StartEntry", false);
					while (true)
					{
						AnimatorStateInfo tCurInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
						if (!tCurInfo.IsName("Entry"))
						{
							break;
						}
						yield return new WaitForEndOfFrame();
					}

					yield return new WaitForSeconds(1.5f);

					// Clearing the flag ends the running camera loop. The 0.5 s wait gives it
					// frames to see false before the flag is set again for the next camera
					// coroutine.
					isCameraAnimPlaying = false;

					yield return new WaitForSeconds(0.5f);

					PlayAnimBgMusic();

					isCameraAnimPlaying = true;
					StartCoroutine(StartPlayCameraAnim(1));

					isProcessDance = true;
					// Each index sets the Blend value and raises StartPos. Then the loop waits to
					// enter "Blend Tree", lowers the flag and waits to leave, so each index plays
					// exactly one pass.
					for (int i = 0; i < animIndexList.Count; i++)
					{
						Debug.LogWarning("index [" + i + "] target anim index is " + animIndexList[i]);
						if (animIndexList[i] < 0)
						{
							continue;
						}
						characterAnimator.SetBool("StartPos", true);
						characterAnimator.SetFloat("Blend", (float)animIndexList[i]);
						while (true)
						{
							AnimatorStateInfo tCurInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
							if (tCurInfo.IsName("Blend Tree"))
							{
								break;
							}
							yield return new WaitForEndOfFrame();
						}
						characterAnimator.SetBool("StartPos", false);

						while (true)
						{
							AnimatorStateInfo tCurInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
							if (!tCurInfo.IsName("Blend Tree"))
							{
								break;
							}
							yield return new WaitForEndOfFrame();
						}
					}

					StopAnimBgMusic();

					yield return new WaitForSeconds(1.5f);

					isCameraAnimPlaying = false;

					// closeVideo is checked both before and after the 0.5 s wait, so a "VideoBack"
					// during the wait keeps the end camera and end animation from starting.
					if(!closeVideo)
					{
						yield return new WaitForSeconds(0.5f);

						if (closeVideo)
						{
							yield break;
						}
						isCameraAnimPlaying = true;
						StartCoroutine(StartPlayCameraAnim(2));
						
						characterAnimator.SetBool("StartEnd", true);
						while (true)
						{
							AnimatorStateInfo tCurInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);
							if (tCurInfo.IsName("End"))
							{
								break;
							}
							yield return new WaitForEndOfFrame();
						}
						characterAnimator.SetBool("StartEnd", false);

						soundManager.PlaySound(CustomSoundMapping.Map.ShowEndEffect, SoundLayer.Main);
						soundManager.PlaySound(CustomSoundMapping.Map.ShowCurtainClose, SoundLayer.Main);
						isProcessDance = false;
						// The rose effect signal gets 0 at the end pose, 1 after the curtain
						// closes, and 2 from StopVideoAndBack.
						gameData.showEffectRoseSignal.Dispatch(0);

						yield return new WaitForSeconds(6.5f);

						animIsPlaying = false;
						if (curCurtainParent != null && curCurtainParent.GetComponentInChildren<Animator>() != null)
						{
							Animator curtainAnimator = curCurtainParent.GetComponentInChildren<Animator>();
							curtainAnimator.Play("Close", 0, 0.0f);
							while (true)
							{
								AnimatorStateInfo tCurInfo = curtainAnimator.GetCurrentAnimatorStateInfo(0);
								if (tCurInfo.IsName("Close"))
								{
									break;
								}
								yield return new WaitForEndOfFrame();
							}

							gameData.showEffectRoseSignal.Dispatch(1);
							yield return new WaitForSeconds(4.5f);

							gameData.canPlayDanceEffect = false;
                            // The voting flow shows the star UI here. "VotingStarFinished" later
                            // sets votingFinished and sends "VideoBack".
                            if (!isTheraterVideo)
                            {
                                nameButtonSignal.Dispatch("ShowVotingStarsUI");
                            }
							yield return new WaitForSeconds(2.5f);

						}
						else
						{
                            // Without a curtain animator the voting step is skipped, so
                            // votingFinished is set to let the final loop finish.
                            votingFinished = true;
							Debug.LogError("Curtain Without Animator and Close Animation State!");
						}
						isPlayingVideo = false;
						isCameraAnimPlaying = false;
						yield return new WaitForEndOfFrame();
					
					}
					else
					{
						yield break;
					}
				}
				else
				{
					yield break;
				}
			}
			else
			{
				yield break;
			}

            // Theater videos go back at once; voting videos poll each frame until voting finishes.
            while (true)
            {
                if (isTheraterVideo || votingFinished)
                {
                    handleNameButtonSignal.Dispatch("VideoBack");
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
		}

		/// <summary>
		/// Plays one camera clip and copies the animated "camera" node's position to the camera's
		/// parent every frame until isCameraAnimPlaying turns false. Index 0 is the intro, 1 the
		/// dance and 2 the end. Eight dance entries choose the long variants and any other count
		/// the short ones.
		/// </summary>
		IEnumerator StartPlayCameraAnim(int pIndex)
		{
			if (cameraAnimParent == null)
			{
				Debug.LogError("cameraAnimParent is null !");
				yield break;
			}
			Animator cameraAnimator = cameraAnimParent.GetComponentInChildren<Animator>();
			if (cameraAnimator == null)
			{
				Debug.LogError("cameraAnimator is null !");
				yield break;
			}

			int animCount = animIndexList.Count;
			string targetAnimName = string.Empty;
			switch (pIndex)
			{
				case 0://camera in anim
					if (animCount == 8)//8个动作
					{
						targetAnimName = "StartLong";
					}
					else
					{
						targetAnimName = "StartShort";
					}
					break;
				case 1://camera wave anim
					if (animCount == 8)//8个动作
					{
						targetAnimName = "PlayLongAnim";
					}
					else
					{
						targetAnimName = "PlayShortAnim";
					}
					break;
				case 2://camera out anim
					targetAnimName = "End";
					break;
			}
			if (string.IsNullOrEmpty(targetAnimName))
			{
				yield break;
			}
			
			cameraAnimator.Play(targetAnimName, 0, 0.0f);

			Transform cameraPosTrans = cameraAnimParent.transform.GetChild(0).FindChild("camera");
			Transform cameraTarTrans = cameraAnimParent.transform.GetChild(0).FindChild("cameratarget");
			while (isCameraAnimPlaying)
			{
				mainCamera.transform.parent.position = cameraPosTrans.position;
				// During the dance the camera tracks the character's first child at a fixed height
				// of 1.2 instead of the animated target node.
				if (pIndex != 1)
				{
					mainCamera.transform.LookAt(cameraTarTrans);
				}
				else
				{
					Vector3 targetCharPos = mCharacterTrans.GetChild(0).position;
					targetCharPos.y = 1.2f;
					Vector3 targetLookAtDir = targetCharPos - mainCamera.transform.position;
					Quaternion targetLookAtQua = Quaternion.LookRotation(targetLookAtDir);
					mainCamera.transform.rotation = targetLookAtQua;
				}
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// timeRecord counts 0.1 s ticks from the start of the effects. Effects leave the list from
		/// its head while the head's tick equals the current tick, so two entries at tick 106 both
		/// fire at about 10.6 s. A head whose tick does not match stops the inner loop for that
		/// tick.
		/// </summary>
		IEnumerator StartPlayDanceEffect()
		{
			while (animIsPlaying)
			{
				yield return new WaitForSeconds(0.1f);
				
				timeRecord++;
				while (effectDataList.Count > 0)
				{
					if (effectDataList[0].timeIndex == timeRecord)
					{
						gameData.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, effectDataList[0].effectName);
						effectDataList.RemoveAt(0);
					}
					else
					{
						break;
					}
				}
			}
		}

		IEnumerator StopVideoAndBack()
		{
			// Toggling pause off first restores the time scale and sound layers before teardown.
			if (paused)
			{
				handleNameButtonSignal.Dispatch("VideoPause");
			}

			gameData.showEffectRoseSignal.Dispatch(2);
			// Clearing these flags ends the effect and camera loops. The string-based
			// StopCoroutine calls work because both coroutines were started by name.
			animIsPlaying = false;
			isCameraAnimPlaying = false;
			recordData = null;
			StopCoroutine("StartPlayDance");
			StopCoroutine("StartPlayDanceEffect");
			dressController.RemoveCharacterController("pNewCharacter");
			// The regular character controller becomes the current one again after the temporary
			// one is removed.
			dressController.mCurCharacterController = dressController.mCharacterController;

			soundManager.UnPauseSoundLayer(SoundLayer.Music);
			soundManager.StopSoundLayer(SoundLayer.Main);

			// Reopens the popup duration event that StartInitVideoData closed.
			if (!isProcessingFlurry && isTheraterVideo)
            {
                pluginManager.ShowSceneStartDurationFlurry("TheVideoPopUp");
                pluginManager.ShowVideoUIPopupFlurry("Action", "Open");
                isProcessingFlurry = true;
            }

			if (isTheraterVideo)
			    pluginManager.ShowSceneEndDurationFlurry("PlaySavedVideo_duration_unlocked");
            else
            {
                pluginManager.RecordDicFlurry("Theater_Voting_Video_Completed");
                pluginManager.RecordFirstFlowFlurry("FirstTimeFlow_Theater_Voting_Video_Completed");
            }

			// One frame passes before clearing data, so the stopped loops are not left holding
			// freed objects mid-frame.
			yield return new WaitForEndOfFrame();

			gameData.processRecordVideoSignal.Dispatch(false);
			ClearVideoData();

			showTargetParent.transform.localScale = Vector3.zero;
			if (hideTargetParent != null)
			{
				hideTargetParent.transform.localScale = Vector3.one;
			}
			if (grayBg != null)
			{
				grayBg.transform.localScale = Vector3.one;
			}
			if (shieldBg != null)
			{
				shieldBg.transform.localScale = Vector3.zero;
			}

			// Destroying the environment removes the camera, stage, effects and temporary
			// character built for this video.
			Destroy(environmentParent);

			// Resetting isPlayingRecord lets the next playRecordVideoSignal start a new playback.
			gameData.isPlayingRecord = false;
			closeVideo = false;
			timeRecord = 0;
			paused = false;
			Time.timeScale = 1.0f;

			PauseAnimBgMusic(false);
			StopAnimBgMusic();
			soundManager.StopSoundLayer(SoundLayer.Main);

			if (dressController.mCharacterRootTrans != null)
			{
				dressController.mCharacterRootTrans.gameObject.SetActive(true);
			}

			// Assets are unloaded a frame after the destroy so the destroyed objects no longer
			// hold them.
			yield return new WaitForEndOfFrame();
			Resources.UnloadUnusedAssets();
			System.GC.Collect();

            if(!isTheraterVideo)
                nameButtonSignal.Dispatch("VotingClosePopup");
		}
		#endregion

		#region Sound Control Logic
		/// <summary>
		/// Does nothing when the music layer is muted or no music model was loaded; otherwise
		/// restarts the stage music from the beginning at full volume.
		/// </summary>
		private void PlayAnimBgMusic()
		{
			if (soundManager.IsLayerMuted(SoundLayer.Music))
			{
				return;
			}
			if (curMusicParent == null)
			{
				return;
			}
			AudioSource tAudio = curMusicParent.GetComponentInChildren<AudioSource>();
			if (tAudio == null)
			{
				return;
			}

			tAudio.volume = 1.0f;
			tAudio.time = 0.0f;
			tAudio.Play();
		}

		/// <summary>
		/// The Main sound layer is always paused or resumed. The stage music follows only during
		/// the dance phase, when isProcessDance is true.
		/// </summary>
		private void PauseAnimBgMusic(bool pPause)
		{
			if (pPause)
			{
				soundManager.PauseSoundLayer(SoundLayer.Main);
			}
			else
			{
				soundManager.UnPauseSoundLayer(SoundLayer.Main);
			}

			if (soundManager.IsLayerMuted(SoundLayer.Music))
			{
				return;
			}
			if (curMusicParent == null)
			{
				return;
			}
			if (!isProcessDance)
			{
				return;
			}
			AudioSource tAudio = curMusicParent.GetComponentInChildren<AudioSource>();
			if (tAudio == null)
			{
				return;
			}
			
			if (pPause)
			{
				tAudio.Pause();
			}
			else
			{
				tAudio.Play();
			}
		}

		/// <summary>
		/// By default the music fades from volume 1 to 0 over one second through ChangeAudioVolume;
		/// pAtOnce stops it at once instead.
		/// </summary>
		private void StopAnimBgMusic(bool pAtOnce = false)
		{
			if (soundManager.IsLayerMuted(SoundLayer.Music))
			{
				return;
			}
			if (curMusicParent == null)
			{
				return;
			}
			AudioSource tAudio = curMusicParent.GetComponentInChildren<AudioSource>();
			if (tAudio == null)
			{
				return;
			}

			if (!pAtOnce)
			{
				LeanTween.value(gameObject, 1.0f, 0.0f, 1.0f).setOnUpdate(ChangeAudioVolume);
			}
			else
			{
				tAudio.Stop();
			}
		}

		/// <summary>
		/// Called on every tween update; the source is stopped once the value reaches exactly 0.
		/// </summary>
		private void ChangeAudioVolume(float pValue)
		{
			if (curMusicParent == null)
			{
				return;
			}
			AudioSource tAudio = curMusicParent.GetComponentInChildren<AudioSource>();
			if (tAudio == null)
			{
				return;
			}
			tAudio.volume = pValue;
			if (pValue == 0.0f)
			{
				tAudio.Stop();
			}
		}
		#endregion
		
		/// <summary>
		/// One timed effect: the 0.1 s tick when it fires and the effect name passed to
		/// curDanceItemSelectSignal.
		/// </summary>
		private class RecordEffectData
		{
			public int timeIndex;
			public string effectName;
			
			public RecordEffectData(int pIndex, string pName)
			{
				timeIndex = pIndex;
				effectName = pName;
			}
		}
	}
}
