/*
 * Runs a hair-salon scene. A character is built and dressed in the hair id stored in
 * recordStateModel, and the player steps through a row of salon items (SalonGameObjects, each with
 * a matching plate) selected by currentIndex. Injected signals drive the scene: a pay-item signal
 * marks the current item complete, awards stars the first time, and plays a character reaction
 * that may then slide in the next item; other signals change hair color, hair type and a material
 * tint. A hair design id is looked up in gamedata.HairTypeID by hairType and then hairColor, and
 * it is saved back through the character controller. Listeners are added in OnRegister and removed
 * in OnUnRegister, which also re-requests the final hair and clears the animator; analytics calls
 * report scene entry, duration and app close.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using strange.extensions.mediation.impl;
using System.Collections.Generic;
namespace TabTale.Zenmenia
{
    public class GameHairSalonSceneManager : GameView
    {
        /// <summary>
        /// Starting color; InitCharacter overwrites it from the recorded hair id when that color is
        /// one of the mapped cases.
        /// </summary>
        public AssetColorType hairColor = AssetColorType.Color_LightBrown;
        public Animation allItemAnima;

        /// <summary>
        /// plates and SalonGameObjects are indexed together by currentIndex in NextItem, so plates
        /// needs at least as many entries as SalonGameObjects.
        /// </summary>
        public GameObject[] plates;
        public GameObject[] SalonGameObjects;
        /// <summary>
        /// Besides picking the active item, this index is cast to GameSalonItemId to read the three
        /// item dictionaries, so item order must line up with the enum values used as keys there.
        /// </summary>
        int currentIndex;
        /// <summary>
        /// True while NextItem runs its down/up clips; keyboard stepping and the reward and
        /// reaction part of ChangeNextItem are skipped while it is set.
        /// </summary>
        bool IsMoving;
        Animator characterAnimator;
        public RuntimeAnimatorController targetAnimatorController;
        Transform mSceneRootTrans;
        private Transform mCharacterTrans;
        GameCharacterController characterController;
        HairType hairType;
        Vector3 initPos;
        /// <summary>
        /// Per salon item: the star count and star value sent with the star signal, and whether the
        /// item has already paid out; filled in InitData.
        /// </summary>
        Dictionary<GameSalonItemId, int> GameGenerateItemCount = new Dictionary<GameSalonItemId, int>();
        Dictionary<GameSalonItemId, int> GameGenerateItemValue = new Dictionary<GameSalonItemId, int>();
        Dictionary<GameSalonItemId, bool> ItemCompleteState = new Dictionary<GameSalonItemId, bool>();
        AnimatorStateInfo animatorInfo;
        /// <summary>
        /// Each "...StateName" is an Animator bool parameter that is set to enter a state; the
        /// matching "...AniName" is the full state path checked with IsName to confirm the state
        /// has actually been entered.
        /// </summary>
        private string IdleStateName = "IsStandLook";
        private string IdleAniName = "Base Layer.Stand_look";
        private string Mirror01StateName = "IsMirror01";
        private string Mirror01AniName = "Base Layer.Mirror_01";
        private string Mirror02StateName = "IsMirror02";
        private string Mirror02AniName = "Base Layer.Mirror_02";
        private string SmileStateName = "IsSmile";
        private string SmileAniName = "Base Layer.Smile";
        private string WinStateName = "IsWin";
        private string WinAniName = "Base Layer.Win";
        public Material[] materials;
        Transform hairDecoTrans;
        public ParticleSystem BigPar;
        public ParticleSystem SmallPar;
        public GameObject previousButton;
        private AudioSource audioSource;
        /// <summary>
        /// Maps a full animator state name to a clip name loaded from Resources/Sounds by
        /// PlayAnimAudio.
        /// </summary>
        private Dictionary<string, string> dicCharacterAnimAudio;
        /// <summary>
        /// Read by PlayIdleAnima after each wait, so clearing it stops the idle chain at its next
        /// check.
        /// </summary>
        private bool isPlayingIdle;
        public Camera avatarCamera;
        /// <summary>
        /// Current hair design id; ResetHairType reads digits in it to choose hairType, and
        /// InitCharacter uses it to decide which hair meshes stay visible.
        /// </summary>
        string hairId = string.Empty;
        /// <summary>
        /// Set once the avatar capture has started, so ProcessLoadLevelEvent starts it at most
        /// once.
        /// </summary>
        bool isEndScene;
        GameSceneId mCurSceneId = GameSceneId.HairSalon;

        /// <summary>
        /// gamedata and gameData are both injected GameData; the hair lookups use gamedata, while
        /// the scene value and character name use gameData.
        /// </summary>
        [Inject]
        public GameData gamedata { get; set; }
        [Inject]
        public GamePlayerDressController dressController { get; set; }
        [Inject]
        public PayItemAnimationSignal mPayItemAnimationSignal { get; set; }
        [Inject]
        public GenerateStarSingal mGenerateStarSingal { get; set; }
        [Inject]
        public ChangeHairColorSignal mChangeHairColorSignal { get; set; }
        [Inject]
        public PlayIdleAniSignal mPlayIdleAniSignal { get; set; }
        [Inject]
        public ChangeMaterialColorSignal mChangeMaterialColorSignal { get; set; }
        [Inject]
        public ChangeNextItemSignal mChangeNextItemSignal { get; set; }
        [Inject]
        public ChangeHairTypeSignal mChangeHairTypeSignal { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        [Inject]
        public ChangePreviousItemSignal mChangePreviousItemSignal { get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        [Inject]
        public GameMainController gameMainController { get; set; }

        [Inject]
        public ChangeColorToNextSignal mChangeColorToNextSignal { get; set; }

        [Inject]
        public GameLoadLevelSignal loadLevelSignal { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        /// <summary>
        /// InitData fills the item and audio dictionaries with Add, so it must run only once per
        /// instance, or it throws on duplicate keys.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            InitData();
            StartCoroutine(InitCharacter());
        }

        /// <summary>
        /// Builds the main character, swaps in this scene's animator controller, reads the saved
        /// hair id (seeding it on a first visit), turns it into hairColor and hairType, requests
        /// that hair and waits for it to load, then hides the deco bone and every skinned hair mesh
        /// that does not belong to the current hair id.
        /// </summary>
        IEnumerator InitCharacter()
        {
            Transform characterTrans = dressController.CreateMainCharacter(true).transform;

            mCharacterTrans = characterTrans;

            // The character's parent is used as the scene root; it is zeroed here and its position
            // is restored in OnUnRegister.
            mSceneRootTrans = characterTrans.parent;
                
            mSceneRootTrans.localPosition = Vector3.zero;
            characterTrans.localPosition = Vector3.zero;

            characterController = characterTrans.gameObject.GetComponent<GameCharacterController>();

            characterAnimator = characterTrans.GetComponent<Animator>();
            characterAnimator.runtimeAnimatorController = targetAnimatorController;
            // Reuses an AudioSource already on this object, or adds one; PlayAnimAudio plays
            // animation sounds through it.
            audioSource = GetComponent<AudioSource>()==null?gameObject.AddComponent<AudioSource>():GetComponent<AudioSource>();
            audioSource.playOnAwake = false;

            if(recordStateModel.GetString(characterController.gameDataManager.hairKey) == string.Empty)//第一次進入換髮型場景
            {
                characterController.InitClothRecordData();

                // Seeds the record with the initial hair id, so the reads below and on later
                // visits get a non-empty id.
                recordStateModel.SetString(characterController.gameDataManager.hairKey,GameDataManager.HairId_Init);
            }

            DebugLogger.Log("A55 : record!! : " + recordStateModel.GetString(characterController.gameDataManager.hairKey));

            CharacterFoodColorType curHairColor = GameDataManager.GetHairColorTypeByHairId(recordStateModel.GetString(characterController.gameDataManager.hairKey));

            // One-to-one mapping from the recorded color enum to the asset color enum; a value
            // with no case leaves hairColor as it was (LightBrown by default).
            switch(curHairColor)
            {
            case CharacterFoodColorType.Black: 
                hairColor = AssetColorType.Color_Black;
                break;
            case CharacterFoodColorType.LightBrown: 
                hairColor = AssetColorType.Color_LightBrown;
                break;
            case CharacterFoodColorType.Cyan: 
                hairColor = AssetColorType.Color_Cyan;
                break;
            case CharacterFoodColorType.Yellow: 
                hairColor = AssetColorType.Color_Yellow;
                break;
            case CharacterFoodColorType.Purple: 
                hairColor = AssetColorType.Color_Purple;
                break;
            case CharacterFoodColorType.Red: 
                hairColor = AssetColorType.Color_Red;
                break;
            case CharacterFoodColorType.Pink: 
                hairColor = AssetColorType.Color_Pink;
                break;
            case CharacterFoodColorType.Yellow_Green: 
                hairColor = AssetColorType.Color_Yellow_Green;
                break;
            case CharacterFoodColorType.White: 
                hairColor = AssetColorType.Color_White;
                break;
            case CharacterFoodColorType.Orange: 
                hairColor = AssetColorType.Color_Orange;
                break;
            }

            // hairId must be set before ResetHairType, which reads it.
            hairId = recordStateModel.GetString(characterController.gameDataManager.hairKey);

            ResetHairType();

            // Looks up the design by type, then color; for example, a recorded id containing "003"
            // with color Red requests HairTypeID[Hair_03][Color_Red].
            characterController.RequestNewClothByDesign(gamedata.HairTypeID[hairType][hairColor]);
               
            // Polls once per frame until the controller reports all clothing loaded; the bone
            // search and renderer pass below need the loaded meshes in place.
            while(!characterController.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }

            // The deco bone stays hidden for the whole scene and is reactivated in OnUnRegister.
            Transform deco = characterController.FindSubTransformByName(characterTrans,"Stage1_Bone_Deco");

            if(deco != null)
            {
                hairDecoTrans = deco;

                deco.gameObject.SetActive(false);
            }


            // Taken after the root was zeroed above; OnUnRegister writes it back to the root.
            initPos = mSceneRootTrans.localPosition;

            yield return null;
            // Waits one more frame before reading the hair dress-up status.
            CocoAssetData cocoAssetData = characterController.GetDressupStatusRef(AssetCategoryType.HairSalon_Hair);

            // Walks subcategory, then asset (a child with CocoAssetData), then mesh (a child with
            // a SkinnedMeshRenderer). For each mesh of an asset whose design token does not
            // contain hairId, the same-named transform on the character has its renderer disabled,
            // so only meshes of the current hair stay visible.
            foreach (Transform childTrans in cocoAssetData.GetSubCategoryRoot(AssetParamType.Cloth)) 
            {
               
                foreach (Transform grandchildTrans in childTrans) 
                {
                    if (grandchildTrans.GetComponent<CocoAssetData>() != null) 
                    {
                        foreach (Transform targetTrans in grandchildTrans.transform) 
                        {
                            if (targetTrans.GetComponent<SkinnedMeshRenderer>() != null) 
                            {
                                string[] tagArray = grandchildTrans.GetComponent<CocoAssetData>().GetCategories();
                                // Meshes of the asset that matches the current hair id are left
                                // enabled.
                                if (grandchildTrans.GetComponent<CocoAssetData>().GetDesignToken().Contains(hairId)) 
                                {
                                    continue;
                                }

                                Transform tempTrans = characterController.FindSubTransformByName(mCharacterTrans, targetTrans.name);

                                if (tempTrans == null) 
                                {
                                    // A mesh with no matching transform on the character is logged
                                    // and skipped, and the loop goes on.
                                    DebugLogger.LogError(string.Format("can find target trans for item with id {0} !!", targetTrans.name));
                                    continue;
                                }

                                tempTrans.GetComponent<SkinnedMeshRenderer>().enabled = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks hairType from the first of "001" to "008" found anywhere in hairId, checked in
        /// that order. Both "007" and "008" give Hair_07. With no match, hairType keeps its
        /// previous value. Example: an id containing "005" gives Hair_05.
        /// </summary>
        void ResetHairType(){
            if (hairId.Contains("001")) 
            {
                hairType = HairType.Default;
            } 
            else if (hairId.Contains("002")) 
            {
                hairType = HairType.Hair_02;
            } 
            else if (hairId.Contains("003")) 
            {
                hairType = HairType.Hair_03;
            } 
            else if (hairId.Contains("004")) 
            {
                hairType = HairType.Hair_04;
            } 
            else if (hairId.Contains("005")) 
            {
                hairType = HairType.Hair_05;
            } 
            else if (hairId.Contains("006")) 
            {
                hairType = HairType.Hair_06;
            } 
            else if (hairId.Contains("007")) 
            {
                hairType = HairType.Hair_07;
            } 
            else if (hairId.Contains("008")) 
            {
                hairType = HairType.Hair_07;
            }
        }
            
        /// <summary>
        /// Sets up six salon items, each worth 5 stars of value 18 when first completed, all
        /// starting incomplete. It also maps only the Win state to a sound clip, so every other
        /// state plays no sound.
        /// </summary>
        void InitData()
        {
            GameGenerateItemCount.Add(GameSalonItemId.Shampo, 5);

            GameGenerateItemCount.Add(GameSalonItemId.Shower, 5);

            GameGenerateItemCount.Add(GameSalonItemId.Drier, 5);

            GameGenerateItemCount.Add(GameSalonItemId.Bacteria_comb, 5);

            GameGenerateItemCount.Add(GameSalonItemId.Dye, 5);

            GameGenerateItemCount.Add(GameSalonItemId.Comb, 5);

            GameGenerateItemValue.Add(GameSalonItemId.Shampo, 18);

            GameGenerateItemValue.Add(GameSalonItemId.Shower, 18);

            GameGenerateItemValue.Add(GameSalonItemId.Drier, 18);

            GameGenerateItemValue.Add(GameSalonItemId.Bacteria_comb, 18);

            GameGenerateItemValue.Add(GameSalonItemId.Dye, 18);

            GameGenerateItemValue.Add(GameSalonItemId.Comb, 18);

            ItemCompleteState.Add(GameSalonItemId.Shampo, false);

            ItemCompleteState.Add(GameSalonItemId.Shower, false);

            ItemCompleteState.Add(GameSalonItemId.Drier, false);

            ItemCompleteState.Add(GameSalonItemId.Bacteria_comb, false);

            ItemCompleteState.Add(GameSalonItemId.Dye, false);

            ItemCompleteState.Add(GameSalonItemId.Comb, false);

            dicCharacterAnimAudio = new Dictionary<string, string>();

            dicCharacterAnimAudio.Add("Base Layer.Win", "2.09");
        }

        /// <summary>
        /// Resets the scene value, restarts the looping room music, resets the item index,
        /// subscribes every signal handler and starts the entry analytics.
        /// </summary>
        protected override void OnRegister()
        {
            base.OnRegister();
            gameData.SetSceneValue(GameSceneId.HairSalon, 0);

            // Stops whatever is on the music layer before starting the room music on loop.
            soundManager.StopSoundLayer(SoundLayer.Music);
            
            soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);

            currentIndex = 0;

            loadLevelSignal.AddListener(ProcessLoadLevelEvent);

            mPayItemAnimationSignal.AddListener(ChangeNextItem);

            mChangeHairColorSignal.AddListener(ChangeHairColor);

            mPlayIdleAniSignal.AddListener(PlayIdleAnim);

            mChangeMaterialColorSignal.AddListener(SetMaterialColor);

            mChangeNextItemSignal.AddListener(StartNext);

            mChangePreviousItemSignal.AddListener(StartPrevious);

            mChangeHairTypeSignal.AddListener(ChangeHairType);

            StartCoroutine(StartFlurryEvent());
            // OnUnRegister removes each listener added here.
            mChangeColorToNextSignal.AddListener(ChangeHairColorToNext);
        }

        void OnApplicationFocus(bool focus)
        {
            // Reports an app close, with the scene's locked state, whenever the app loses focus.
            if (!focus)
            {
                pluginManager.StartAppCloseFlurry(gameMainController.GetSceneIsLocked(mCurSceneId), mCurSceneId);

            }
        }

        void OnApplicationQuit()
        {
            pluginManager.StartAppCloseFlurry(gameMainController.GetSceneIsLocked(mCurSceneId), mCurSceneId);
        }

        /// <summary>
        /// Waits until the scene transition is done before logging entry. A locked scene starts its
        /// duration tracking as locked and then watches for an unlock.
        /// </summary>
        IEnumerator StartFlurryEvent()
        {
            while (gameMainController.SceneTransitionFinished == false)
            {
                yield return new WaitForEndOfFrame();
            }

            pluginManager.StartSceneEntryFlurry(gameMainController.GetSceneIsLocked(mCurSceneId), mCurSceneId);

            if (gameMainController.GetSceneIsLocked(mCurSceneId))
            {
                pluginManager.RecordSceneEnteredFlurry(mCurSceneId, true);

                pluginManager.StartCurSceneDurationFlurry(mCurSceneId, true);

                // Started by name so OnUnRegister can stop it by name; StopCoroutine with a string
                // only stops coroutines started with a string.
                StartCoroutine("waitSceneUnlock");
            }
            else
            {
                pluginManager.RecordSceneEnteredFlurry(mCurSceneId, false);

                pluginManager.StartCurSceneDurationFlurry(mCurSceneId, false);
            }
        }

        /// <summary>
        /// Polls each frame until the scene is no longer locked, then switches the running duration
        /// tracking once.
        /// </summary>
        IEnumerator waitSceneUnlock()
        {
            while (gameMainController.GetSceneIsLocked(mCurSceneId))
            {
                yield return new WaitForEndOfFrame();
            }

            pluginManager.ChangeCurSceneDurationFlurry();
        }

        /// <summary>
        /// Ends duration tracking, shows the deco bone again and re-requests the hair for the final
        /// hairType and hairColor. It then unsubscribes every handler, resets the root position and
        /// index, stops the name-started animation coroutines and detaches the animator controller.
        /// </summary>
        protected override void OnUnRegister()
        {
            if (gameMainController.GetSceneIsLocked(mCurSceneId))
            {
                StopCoroutine("waitSceneUnlock");

                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, true);
            }
            else
            {
                pluginManager.EndCurSceneDurationFlurry(mCurSceneId, false);
            }
                
            if (hairDecoTrans != null)
            {
                hairDecoTrans.gameObject.SetActive(true);
            }

            // Uses hairType, which ChangeHairType leaves unchanged for Default, so the last
            // non-default type chosen is the one re-requested here.
            characterController.RequestNewClothByDesign(gamedata.HairTypeID[hairType][hairColor],false);

            mChangeColorToNextSignal.RemoveListener(ChangeHairColorToNext);
            
            loadLevelSignal.RemoveListener(ProcessLoadLevelEvent);
                
            mChangeNextItemSignal.RemoveListener(StartNext);

            mChangePreviousItemSignal.RemoveListener(StartPrevious);

            mSceneRootTrans.localPosition = initPos;

            currentIndex = 0;

            mPayItemAnimationSignal.RemoveListener(ChangeNextItem);

            mChangeHairColorSignal.RemoveListener(ChangeHairColor);

            mPlayIdleAniSignal.RemoveListener(PlayIdleAnim);

            // This later assignment is the one that stands, so the root ends at zero whatever
            // initPos held.
            mSceneRootTrans.localPosition = Vector3.zero;

            // Both coroutines were started by name, which is what lets these string overloads stop
            // them.
            StopCoroutine("PlayCharacterAnimation");

            StopCoroutine("PlayIdleAnima");

            mChangeMaterialColorSignal.RemoveListener(SetMaterialColor);

            mChangeHairTypeSignal.RemoveListener(ChangeHairType);

            // Clears the controller set in InitCharacter; the serialized field is cleared as well.
            characterAnimator.runtimeAnimatorController = null;
               
            targetAnimatorController = null;

            base.OnUnRegister();
        }

        void Update()
        {
            // Keyboard stepping: S moves forward and W moves back, ignored while an item change is
            // animating.
            if (Input.GetKeyDown(KeyCode.S) && !IsMoving)
            {
                StartCoroutine("NextItem", 1);
            }

            if (Input.GetKeyDown(KeyCode.W) && !IsMoving)
            {
                StartCoroutine("NextItem", -1);
            }
        }

        /// <summary>
        /// Particles and sound always play. When no item change is running, the current item pays
        /// its stars only the first time it completes, and the character reaction always plays;
        /// with isChangeItem true, that reaction then advances to the next item.
        /// </summary>
        void ChangeNextItem(bool isChangeItem)
        {
            StartCoroutine("PlayParicleEffect");

            if (!IsMoving)
            {
                // Reads the dictionaries with the index cast to an item id, for example
                // currentIndex 4 reads key (GameSalonItemId)4; a cast value that is not one of the
                // six keys throws KeyNotFoundException.
                if (ItemCompleteState[(GameSalonItemId)currentIndex] == false)
                {
                    ItemCompleteState[(GameSalonItemId)currentIndex] = true;

                    mGenerateStarSingal.Dispatch(GameGenerateItemCount[(GameSalonItemId)currentIndex], GameGenerateItemValue[(GameSalonItemId)currentIndex]);
                }

                StartCoroutine("PlayCharacterAnimation", isChangeItem);
            }
        }

        /// <summary>
        /// The big burst plays for every item but the last and the small burst for the last; for
        /// example, with six items, indices 0 to 4 get BigPar and index 5 gets SmallPar. Both are
        /// switched off after one second.
        /// </summary>
        IEnumerator PlayParicleEffect()
        {
            soundManager.PlaySound(CustomSoundMapping.Map.CompleteStarParticle, SoundLayer.Main, false);

            if (currentIndex < SalonGameObjects.Length - 1)
            {
                BigPar.gameObject.SetActive(true);
            }
            else
            {
                SmallPar.gameObject.SetActive(true);
            }

            yield return new WaitForSeconds(1f);

            BigPar.gameObject.SetActive(false);

            SmallPar.gameObject.SetActive(false);
        }

        /// <summary>
        /// Signal handler; unlike Update it does not check IsMoving.
        /// </summary>
        private void StartNext()
        {
            StartCoroutine("NextItem", 1);
        }

        private void StartPrevious()
        {
            // Shows the default-shape hair in the current color before stepping back; hairId
            // changes but hairType keeps its last non-default value.
            ChangeHairType(HairType.Default);
            StartCoroutine("NextItem", -1);
        }

        /// <summary>
        /// index is the step, +1 or -1. Because &amp;&amp; binds tighter than ||, the move runs
        /// only if it stays inside the array; for example, at index 5 of 6 items a +1 does nothing.
        /// Items and plates are swapped between the full down clip and the full up clip, so the
        /// switch is hidden from view.
        /// </summary>
        IEnumerator NextItem(int index)
        {
            if (index > 0 && currentIndex < SalonGameObjects.Length - 1 || index < 0 && currentIndex > 0)
            {
                IsMoving = true;
                allItemAnima.clip = allItemAnima.GetClip("Salon_ItemDown");
                allItemAnima.Play();
            
                yield return new WaitForSeconds(allItemAnima.clip.length);

                SalonGameObjects[currentIndex].SetActive(false);

                plates[currentIndex].SetActive(false);

                // The index changes only after the down clip has finished, so the old item and
                // plate are hidden at their own index.
                currentIndex += index;

                SalonGameObjects[currentIndex].SetActive(true);

                plates[currentIndex].SetActive(true);
            
                allItemAnima.clip = allItemAnima.GetClip("Salon_ItemUp");
                allItemAnima.Play();

                yield return new WaitForSeconds(allItemAnima.clip.length);
                IsMoving = false;
            }
        }

        /// <summary>
        /// Plays the sound mapped to an animation state. If the music layer is muted, no clip is
        /// mapped, or the clip fails to load from Resources/Sounds, it stops the source instead, so
        /// an earlier sound does not keep playing.
        /// </summary>
        private void PlayAnimAudio(string name)
        {
            if (soundManager.IsLayerMuted(TabTale.SoundLayer.Music))
            {
                audioSource.Stop();

                return;
            }

            var audioName = GetCharacterAnimAudio(name);

            if (string.IsNullOrEmpty(audioName))
            {
                audioSource.Stop();

                return;
            }

            AudioClip audio = Resources.Load("Sounds/" + audioName, typeof(AudioClip)) as AudioClip;

            if (audio == null)
            {
                audioSource.Stop();

                return;
            }

            audioSource.clip = audio;

            audioSource.Play();
        }

        /// <summary>
        /// Returns an empty string for any unmapped state; IdleAniName has no entry, so the idle
        /// cycle stops any sound that is playing.
        /// </summary>
        public string GetCharacterAnimAudio(string pTargetAnimName)
        {
            if (!dicCharacterAnimAudio.ContainsKey(pTargetAnimName))
            {
                return string.Empty;
            }

            return dicCharacterAnimAudio[pTargetAnimName];
        }

        /// <summary>
        /// The color is always stored for later lookups (hair type changes, OnUnRegister), but it
        /// is saved to the record and copied to hairId only after the Comb item has been completed.
        /// </summary>
        void ChangeHairColor(AssetColorType color)
        {
            hairColor = color;

            if (ItemCompleteState[GameSalonItemId.Comb])
            {
                characterController.SaveHairRecord(gamedata.HairTypeID[hairType][hairColor]);

                hairId = gamedata.HairTypeID[hairType][hairColor];
            }
        }

        /// <summary>
        /// Requests the default-shape hair in the current color, then saves it once it has loaded.
        /// </summary>
        void ChangeHairColorToNext()
        {
            string id = gamedata.HairTypeID[HairType.Default][hairColor];

            characterController.RequestNewClothByDesign(gamedata.HairTypeID[HairType.Default][hairColor],false);

            StartCoroutine("changeColor", id);
        }

        /// <summary>
        /// Waits for the requested hair to finish loading before saving it as the record and making
        /// it the current hairId.
        /// </summary>
        IEnumerator changeColor(string id)
        {
            while (!characterController.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }
            characterController.SaveHairRecord(id);

            hairId = id;
        }

        /// <summary>
        /// Shows the hair for any type and makes it the current hairId without saving a record.
        /// Default is not stored in hairType, so hairType remembers the last non-default shape.
        /// </summary>
        void ChangeHairType(HairType type)
        {
            string id = gamedata.HairTypeID[type][hairColor];

            characterController.RequestNewClothByDesign(id,false);

            hairId = id;

            if (type == HairType.Default)
            {
                return;
            }

            hairType = type;
        }

        /// <summary>
        /// true starts the name-started idle cycle; false stops it and clears the Win and idle
        /// bools so the animator leaves those states.
        /// </summary>
        void PlayIdleAnim(bool value)
        {
            if (value) 
            {
                isPlayingIdle = true;

                StartCoroutine("PlayIdleAnima");
            } 
            else 
            {
                isPlayingIdle = false;

                StopCoroutine("PlayIdleAnima");

                characterAnimator.SetBool(WinStateName, false);

                characterAnimator.SetBool(IdleStateName, false);
            }
        }

        /// <summary>
        /// Waits a random 2 to 5 whole seconds (the int Range excludes 6), then sets the idle bool
        /// and waits for the animator to enter the idle state. It plays that state's sound, waits
        /// out its length, clears the bool and starts itself again by name, so one
        /// StopCoroutine("PlayIdleAnima") can end the chain.
        /// </summary>
        IEnumerator PlayIdleAnima()
        {
            int ranNum = UnityEngine.Random.Range(2, 6);

            yield return new WaitForSeconds(ranNum);
            
            // isPlayingIdle is rechecked after every wait, because PlayIdleAnim(false) may have run
            // meanwhile and cleared the flags.
            if (isPlayingIdle)
            {
                characterAnimator.SetBool(IdleStateName, true);

                animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);

                while (!animatorInfo.IsName(IdleAniName) && isPlayingIdle)
                {
                    animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);

                    yield return new WaitForEndOfFrame();
                }

                if (!isPlayingIdle)
                {
                    yield break;
                }
                
                PlayAnimAudio(IdleAniName);

                yield return new WaitForSeconds(animatorInfo.length);

                if (!isPlayingIdle)
                {
                    yield break;
                }

                characterAnimator.SetBool(IdleStateName, false);
                
                // Each round starts a fresh coroutine instead of looping, so the name-based
                // StopCoroutine in PlayIdleAnim and OnUnRegister reaches the current round.
                StartCoroutine("PlayIdleAnima");
            }
        }

        /// <summary>
        /// Chooses a reaction from currentIndex: a smile for 0 and 1, a random mirror pose between
        /// 2 and the second-to-last index, and a win with sound on the last. With six items, 0 and
        /// 1 smile, 2 to 4 mirror and 5 wins. Each waits until the state is entered and then for
        /// its length before clearing the bool; afterwards it restarts the idle cycle and, if
        /// asked, advances.
        /// </summary>
        IEnumerator PlayCharacterAnimation(bool isChangeItem)
        {
            yield return new WaitForEndOfFrame();

            if (currentIndex <= 1)
            {
                characterAnimator.SetBool(SmileStateName, true);

                animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);

                // This wait has no other exit; if the state is never entered it keeps polling
                // until the coroutine is stopped, as OnUnRegister does.
                while (!animatorInfo.IsName(SmileAniName))
                {
                    animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);

                    yield return new WaitForEndOfFrame();
                }

                yield return new WaitForSeconds(animatorInfo.length);

                characterAnimator.SetBool(SmileStateName, false);
            }
            else if (currentIndex < SalonGameObjects.Length - 1 && currentIndex > 1)
            {
                // The int Range excludes 3, so this is 1 or 2, an even choice between the two
                // mirror poses.
                int ranNumber = UnityEngine.Random.Range(1, 3);

                if (ranNumber == 1)
                {
                    characterAnimator.SetBool(Mirror01StateName, true);

                    animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);

                    while (!animatorInfo.IsName(Mirror01AniName))
                    {
                        animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);

                        yield return new WaitForEndOfFrame();
                    }

                    yield return new WaitForSeconds(animatorInfo.length);

                    characterAnimator.SetBool(Mirror01StateName, false);
                }
                else
                {
                    characterAnimator.SetBool(Mirror02StateName, true);

                    animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);

                    while (!animatorInfo.IsName(Mirror02AniName))
                    {
                        animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);

                        yield return new WaitForEndOfFrame();
                    }

                    yield return new WaitForSeconds(animatorInfo.length);

                    characterAnimator.SetBool(Mirror02StateName, false);
                }
            }
            else if (currentIndex == SalonGameObjects.Length - 1)
            {
                characterAnimator.SetBool(WinStateName, true);

                animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);

                while (!animatorInfo.IsName(WinAniName))
                {
                    animatorInfo = characterAnimator.GetCurrentAnimatorStateInfo(0);

                    yield return new WaitForEndOfFrame();
                }

                PlayAnimAudio(WinAniName);

                yield return new WaitForSeconds(animatorInfo.length);

                characterAnimator.SetBool(WinStateName, false);
            }

            // The idle round only goes past its first check if isPlayingIdle is set.
            StartCoroutine("PlayIdleAnima");

            if (isChangeItem)
            {
                StartCoroutine("NextItem", 1);
            }
        }

        /// <summary>
        /// Tints every assigned material's "_Discolor" property with the color resolved for the
        /// current hairColor.
        /// </summary>
        void SetMaterialColor()
        {
            Color targetColor = dressController.GetTargetColorByColorType(hairColor);

            foreach (Material mtl in materials) 
            {
                mtl.SetColor("_Discolor", targetColor);
            }
        }

        /// <summary>
        /// Faces the character forward and resets its animator to Idle, then parents the avatar
        /// camera at a fixed offset facing back at it and captures an 80 by 80 image. Pixels are
        /// cut out where the mask is transparent, and the image is saved along with the character
        /// name and clothing record; the camera is then switched off.
        /// </summary>
        IEnumerator TakeCharacterAvatarImage()
        {
            mCharacterTrans.localEulerAngles = Vector3.zero;

            characterAnimator.Play("Idle", 0, 0);
            characterAnimator.SetBool("IsWave", false);
            characterAnimator.SetBool("IsDress", false);

            // Lets the pose reset take effect for a frame before the camera is placed.
            yield return new WaitForEndOfFrame();

            avatarCamera.gameObject.SetActive(true);

            avatarCamera.transform.SetParent(mCharacterTrans);

            avatarCamera.transform.localPosition = new Vector3(0, 1.06f, 0.56f);

            avatarCamera.transform.localEulerAngles = new Vector3(0, -180, 0);
          
            // One frame with the camera in place before capturing.
            yield return new WaitForEndOfFrame();

            Texture2D tempTex2d = pluginManager.TakeCameraScreenCapture(avatarCamera, 80, 80);
            Color[] pixels = tempTex2d.GetPixels();        

            Texture2D brushTexture = Resources.Load("brush/AvatarMask", typeof(Texture)) as Texture2D;

            var brushPixels = brushTexture.GetPixels();

            Texture2D finalTex = new Texture2D(80, 80, TextureFormat.ARGB32, false);

            // Each pixel where the mask's alpha is 0 becomes fully transparent, while the rest
            // keep their captured alpha; the mask must have at least as many pixels as the 80 by
            // 80 capture, in the same order.
            for (int i = 0; i < pixels.Length; i++)
            {
                if (brushPixels[i].a == 0)
                {
                    pixels[i].a = 0;
                }
            }
            finalTex.SetPixels(pixels);  
            finalTex.Apply();
            pluginManager.SaveTextureToPersistentDataPath(finalTex,pluginManager.characterAvatarImagePath);  

            // Stores the current character name under its key next to the saved avatar.
            recordStateModel.SetString(gameData.characterNameKey,gameData.curCharacterName);

            dressController.SaveMainCharacterClothRecord();
                
            yield return new WaitForEndOfFrame();

            avatarCamera.gameObject.SetActive(false);
        }

        /// <summary>
        /// Saves the avatar only once per scene visit, and only after the Comb step has been
        /// completed at least once; isEndScene is never reset here, so later load events are
        /// ignored.
        /// </summary>
        void ProcessLoadLevelEvent(GameSceneId pSceneID)
        {
            if (!ItemCompleteState[GameSalonItemId.Comb]) 
            {
                return;
            }

            if(isEndScene) 
            {  
                return;
            }

            isEndScene = true;

            StartCoroutine(TakeCharacterAvatarImage());
        }
    }
}
