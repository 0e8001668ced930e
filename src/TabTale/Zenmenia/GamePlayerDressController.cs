/*
 * Creates and tracks dressable character dolls, and manages the asset bundles and random outfits
 * used for them. Each character is an instance of the "doll" prefab. It gets its own new parent
 * object, a trigger collider and a GameCharacterController, is announced through
 * initCharacterSignal, and is stored by name in dicCharacters. A new character replaces any
 * earlier one with the same name. A UI category selection sets the current dress-up category, and
 * a later color pick tints that category's meshes on the current character. Downloaded bundles sit
 * in a static cache keyed by URL plus version, so GetAssetBundle returns them only after
 * DownloadAssetBundle has stored them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TabTale.Zenmenia
{
    public class GamePlayerDressController : GameView
    {
        private string mDollPrefabName = "doll";

        public GameObject skinnedParticleEffectPrefab;

        /// <summary>
        /// Set by the first CreateMainCharacter call, so later calls return the cached main
        /// character instead of building another doll.
        /// </summary>
        private bool mIsUpdatedCharacterDress = false;

        public List<string> changedCategory;

        public List<string> changedDress;

        /// <summary>
        /// Maps character names to controllers. AddCharacterController keeps one entry per name,
        /// and the most recently added entry becomes mCurCharacterController.
        /// </summary>
        private Dictionary<string, GameCharacterController> dicCharacters;

        private AssetCategoryType mCurCategoryType;

        /// <summary>
        /// Category whose worn item OnChangeSkinnedMRColor recolors; it is set from the first entry
        /// of the latest UI category selection.
        /// </summary>
        private AssetCategoryType mCurDressupCategoryType;

        /// <summary>
        /// Static, and OnRegister makes it only once, so bundles loaded by an earlier instance stay
        /// in the cache and can still be unloaded.
        /// </summary>
        private static Dictionary<string, AssetBundleRef> dicAssetBundleRefs;

        /// <summary>
        /// Holds URLs, not ids. DownloadAssetBundle adds a URL here only when its download fails,
        /// and it throws before its removal step, so the URL stays and AllDownloadTaskFinished
        /// reports false.
        /// </summary>
        private List<string> listDownloadTask;
        /// <summary>
        /// Ids passed to DownloadAssetBundle, each added once, whether the bundle was downloaded or
        /// already cached.
        /// </summary>
        private List<string> listDownloadId;

        public string currentCategory = "Dressup_Leotards";

        /// <summary>
        /// Cache entry for one loaded bundle. The constructor stores only the URL and version;
        /// DownloadAssetBundle assigns the bundle after it loads.
        /// </summary>
        private class AssetBundleRef
        {
            public AssetBundle assetBundle;
            public int version;
            public string url;

            public AssetBundleRef(string pUrl, int pVersion)
            {
                url = pUrl;
                version = pVersion;
            }
        }

        [Inject]
        public InitCharacterSignal initCharacterSignal { get; set; }

        [Inject]
        public RequestAddClothGroupSignal requestClothSignal { get; set; }

        [Inject]
        public UICategoryButtonSelectSignal categoryButtonSelectSignal { get; set; }

        [Inject]
        public ChangeColorSignal changeColorSignal { get; set; }

        [Inject]
        public ItemConfigModel itemConfigModel { get; set; }

        [Inject]
        public InventoryStateModel inventoryStateModel {get; set;}

        [Inject]
        public GameData gameData {get; set;}

        protected override void OnRegister()
        {
            base.OnRegister();

            changedCategory = new List<string>();
            changedDress = new List<string>();
            Debug.Log("shuliangshuliang" + changedDress.Count);
            if (dicAssetBundleRefs == null)
                dicAssetBundleRefs = new Dictionary<string, AssetBundleRef>();

            listDownloadTask = new List<string>();
            listDownloadId = new List<string>();
            dicCharacters = new Dictionary<string, GameCharacterController>();

            // The listeners added here are removed in OnUnRegister, so an unregistered view stops
            // reacting to category and color signals.
            categoryButtonSelectSignal.AddListener(OnDressupItemsCreateEvent);
            changeColorSignal.AddListener(OnChangeSkinnedMRColor);
        }

        protected override void OnUnRegister()
        {
            categoryButtonSelectSignal.RemoveListener(OnDressupItemsCreateEvent);
            changeColorSignal.RemoveListener(OnChangeSkinnedMRColor);
            base.OnUnRegister();
        }

        public GameCharacterController CreateMainCharacter(bool pLoadBasicDress = true)
        {
            // Only the first call builds the doll. Later calls ignore pLoadBasicDress and return
            // the same controller.
            if (mIsUpdatedCharacterDress)
                return mCharacterController;

            mIsUpdatedCharacterDress = true;

            mCharacterController = CreateNewCharaterTrans("MainCharacter");

            mCharacterTrans = mCharacterController.transform;

            // The root is the "_Parent" object made by CreateNewCharaterTrans, so keeping it
            // across scene loads keeps the whole doll alive.
            mCharacterRootTrans = mCharacterTrans.parent;
            DontDestroyOnLoad(mCharacterRootTrans.gameObject);

            // The basic group is requested by character name through a signal, so whatever handles
            // RequestAddClothGroupSignal dresses the new doll.
            if (pLoadBasicDress)
                requestClothSignal.Dispatch("MainCharacter", GameDressGroup.Basic);
                
            return mCharacterController;
        }

        /// <summary>
        /// Instantiates the "doll" prefab from Resources, wraps it in a new parent named
        /// pCharacterName + "_Parent" (for "Guest" that is "Guest_Parent"), and makes it the
        /// current character.
        /// </summary>
        public GameCharacterController CreateNewCharaterTrans
            (string pCharacterName, DressPersonType pPersonType = DressPersonType.coco, int pIndex = 0)
        {
            Transform targetParent = null;
            Transform mTargetBoneTrans;
            mTargetBoneTrans = (
                Instantiate(Resources.Load(mDollPrefabName, typeof(GameObject)))
                as GameObject
            ).transform;
            if (mTargetBoneTrans == null)
            {
                Debug.LogError("Target Bone is NULL !!");
            }

            targetParent = new GameObject("SceneRootTrans").transform;
            targetParent.name = pCharacterName + "_Parent";
            mTargetBoneTrans.SetParent(targetParent);

            // Any collider settings from the prefab are overwritten. The trigger capsule spans
            // local heights 0 to 1.2, with its center 0.6 up, height 1.2 and radius 0.4.
            CapsuleCollider tCollider = mTargetBoneTrans.GetComponent<CapsuleCollider>();
            if (tCollider == null)
            {
                tCollider = mTargetBoneTrans.gameObject.AddComponent<CapsuleCollider>();
            }
            tCollider.isTrigger = true;
            tCollider.center = Vector3.up * 0.6f;
            tCollider.radius = 0.4f;
            tCollider.height = 1.2f;

            GameCharacterController tController = mTargetBoneTrans.GetComponent<GameCharacterController>();
            if (tController == null)
            {
                tController = mTargetBoneTrans.gameObject.AddComponent<GameCharacterController>();
            }

            CocoCharacterData tData = new CocoCharacterData();
            tData.targetPersonName = pCharacterName;
            tData.targetPersonIndex = pIndex;
            tData.targetPersonType = pPersonType;
            tData.targetBoneTrans = mTargetBoneTrans;

            // Dispatched after the components exist on the doll. The shadow controller on a doll
            // takes the name only when targetBoneTrans equals its own transform.
            initCharacterSignal.Dispatch(tData);

            mCurCharacterTrans = mTargetBoneTrans;

            // Registering destroys any existing character of the same name and makes this one
            // mCurCharacterController.
            AddCharacterController(pCharacterName, tController);

            return tController;
        }

        public Transform mCharacterTrans { get; set; }

        public GameCharacterController mCharacterController { get; set; }

        public Transform mCharacterRootTrans { get; set; }

        public Transform mCurCharacterTrans { get; set; }

        public GameCharacterController mCurCharacterController { get; set; }

        /// <summary>
        /// Applies to every registered character, not only the current one.
        /// </summary>
        public void ShowOrHideCharacters(bool pStatus)
        {
            foreach (var item in dicCharacters.Values)
            {
                item.ShowOrHideCharacter(pStatus);
            }
        }

        // Add Character In Name
        private void AddCharacterController(string pName, GameCharacterController pController)
        {
            // Called first so that Add never throws on a duplicate name.
            RemoveCharacterController(pName);
            dicCharacters.Add(pName, pController);

            mCurCharacterController = pController;
        }

        // Remove Character In Name
        public void RemoveCharacterController(string pName)
        {
            // Destroys the character's entire root object, not just the controller, and then drops
            // the name. An unknown name only logs a warning.
            if (dicCharacters.ContainsKey(pName))
            {
                Debug.LogWarning("Target name [ " + pName + " ] exist ! Replace it !");
                GameCharacterController tController = dicCharacters[pName];
                tController.ClearDressupStatusRef();
                if (tController != null)
                {
                    Destroy(tController.mCharacterRootTrans.gameObject);
                }
                dicCharacters.Remove(pName);
            }
            else
            {
                Debug.LogWarning("Target name is not exist !");
            }
        }

        /// <summary>
        /// A missing name is not an error: it builds and registers a new doll with the default
        /// person type and index 0, and that doll also becomes the current character.
        /// </summary>
        public GameCharacterController GetCharacterControllerByName(string pName = "MainCharacter")
        {
            if (dicCharacters.ContainsKey(pName))
            {
                return dicCharacters[pName];
            }
            else
            {
                return CreateNewCharaterTrans(pName);
            }
        }

        public void MakeCharacterFaceToCamera(Transform pTargetCameraTrans = null, Transform pTargetTrans = null)
        {

        }

        public void SaveMainCharacterClothRecord()
        {
            // Nothing is saved until CreateMainCharacter has run.
            if (mCharacterController == null)
                return;

            mCharacterController.SaveClothRecord();
        }

        //In Dressup, the dress color should follow your new select color
        private void OnDressupItemsCreateEvent(CocoUICategoryData pTargetData)
        {
            // Only the first category type of the selection counts, so the data must carry at
            // least one.
            mCurCategoryType = pTargetData.assetCategoryTypes[0];
            mCurDressupCategoryType = pTargetData.assetCategoryTypes[0];
        }

        private void OnChangeSkinnedMRColor(Color pTargetColor)
        {
            // Color picks target the current character, which is the one most recently created or
            // registered, not necessarily the main character.
            if (mCurCharacterController == null)
                return;

            CocoAssetData tTargetAssetData = mCurCharacterController.GetDressupStatusRef(mCurDressupCategoryType);
            ChangeTargetMRColor(tTargetAssetData, pTargetColor);
        }

        private void ChangeTargetMRColor(CocoAssetData pTargetAssetData, Color pTargetColor)
        {
            // No recolor happens when the current character wears nothing in that category.
            if (pTargetAssetData == null)
                return;

            SkinnedMeshRenderer[] tSMRs = pTargetAssetData.targetSMRs;
            foreach (SkinnedMeshRenderer smr in tSMRs)
            {
                // Renderer.materials returns this renderer's own material instances, so the tint
                // stays on this character. Materials with a _Discolor property take the tint
                // there; all others take it as their main _Color.
                foreach (Material material in smr.materials)
                {
                    if (material.HasProperty("_Discolor"))
                    {
                        material.SetColor("_Discolor", pTargetColor);
                    }
                    else
                    {
                        material.SetColor("_Color", pTargetColor);
                    }
                }
            }
        }

        /// <summary>
        /// Default differs from unlisted values: Default gives white with alpha 0, while a type
        /// with no case gives Color.clear, which is black with alpha 0.
        /// </summary>
        public Color GetTargetColorByColorType(AssetColorType pTargetColorType)
        {
            Color tColor = Color.white;
            switch (pTargetColorType)
            {
                case AssetColorType.Color_Blue:
                    tColor = new Color(0f, 76f / 255f, 1f, 1f);
                    break;
                case AssetColorType.Color_Red:
                    tColor = new Color(1f, 0f, 0f, 1f);
                    break;
                case AssetColorType.Color_Green:
                    tColor = new Color(0f, 1f, 33f / 255f, 1f);
                    break;
                case AssetColorType.Color_Purple:
                    tColor = new Color(135f / 255f, 0f, 1f, 1f);
                    break;
                case AssetColorType.Color_Yellow:
                    tColor = new Color(1f, 227f / 255f, 0f, 1f);
                    break;
                case AssetColorType.Color_Mauve:
                    tColor = new Color(1f, 0f, 248f / 255f, 1f);
                    break;
                case AssetColorType.Color_Cyan:
                    tColor = new Color(0f, 244f / 255f, 1f, 1f);
                    break;
                case AssetColorType.Color_Lime:
                    tColor = new Color(167f / 255f, 1f, 0f, 1f);
                    break;
                case AssetColorType.Color_Brown:
                    tColor = new Color(150f / 255f, 50f / 255f, 0f, 1f);
                    break;
                case AssetColorType.Color_LightBrown:
                    tColor = new Color(99f / 255f, 53f / 255f, 8f / 255f, 1f);
                    break;
                case AssetColorType.Default:
                    tColor.a = 0f;
                    break;
                default:
                    tColor = Color.clear;
                    break;
            }
            return tColor;
        }

        public string assetBundlePath
        {
            get
            {
                var prePath = (Application.platform == RuntimePlatform.Android) ? string.Empty : "file://";

                var assetsFolderPath = "/assetbundles_android";
                return prePath + Application.streamingAssetsPath + assetsFolderPath + "/models/";
            }
        }

        public AssetBundle GetAssetBundle(string targetUrl, int targetVersion)
        {
            // Cache keys join URL and version with no separator, e.g. "dress_a" with version 3
            // becomes "dress_a3". The result is null until DownloadAssetBundle has stored that
            // pair, and again after Unload.
            var pUrl = targetUrl + targetVersion.ToString();

            if (dicAssetBundleRefs.ContainsKey(pUrl))
            {
                return dicAssetBundleRefs[pUrl].assetBundle;
            }
            else
                return null;
        }

        public bool AllDownloadTaskFinished
        {
            get
            {
                return listDownloadTask.Count == 0;
            }
        }

        public List<string> GetListDownloadIds
        {
            get
            {
                return listDownloadId;
            }
        }

        public IEnumerator DownloadAssetBundle(string pId, string pUrl, int pVersion)
        {
            // Waits a frame at a time until Caching.ready is true, before LoadFromCacheOrDownload
            // uses the disk cache.
            while (!Caching.ready)
                yield return new WaitForEndOfFrame();

            var pRefUrl = pUrl + pVersion.ToString();

            // A bundle already in the static cache is not fetched again; only the id is recorded.
            if (dicAssetBundleRefs.ContainsKey(pRefUrl) == false)
            {
                WWW www = null;
                // Using CachingAssetBundle
                www = WWW.LoadFromCacheOrDownload(pUrl, pVersion);

                if (listDownloadId.Contains(pId) == false)
                    listDownloadId.Add(pId);

                yield return www;

                // On error the URL is recorded in listDownloadTask and the exception ends the
                // coroutine, so the removal at the end never runs for that call.
                if (www.error != null)
                {
                    if (listDownloadTask.Contains(pUrl) == false)
                        listDownloadTask.Add(pUrl);
                    www.Dispose();
                    throw new bException("Load Asset Bundle Error with Load From Cache Or Download!");
                }

                // The bundle is read from the WWW object before it is disposed.
                var pBundle = www.assetBundle;
                www.Dispose();
                if (pBundle == null)
                {
                    throw new bException("Error occur when DownloadAssetBundle!");
                }
                else
                {
                    var pBundleRef = new AssetBundleRef(pUrl, pVersion);

                    pBundleRef.assetBundle = pBundle;
                    dicAssetBundleRefs.Add(pRefUrl, pBundleRef);
                }
            }
            else
            {

                Debug.Log(" pId = " + pId + " downloader pId exist");

                if (listDownloadId.Contains(pId) == false)
                    listDownloadId.Add(pId);
            }

            // Reached only when no exception was thrown. It removes the URL whether or not it had
            // been listed.
            listDownloadTask.Remove(pUrl);
        }

        public void Unload(string pUrl, int pVersion, bool allObjects = false)
        {
            var url = pUrl + pVersion.ToString();

            if (dicAssetBundleRefs.ContainsKey(url))
            {
                var assetBundleRef = dicAssetBundleRefs[url];
                // Unload(true) also destroys objects already loaded from the bundle, while false
                // leaves them in place. A key that is not cached is ignored.
                assetBundleRef.assetBundle.Unload(allObjects);
                assetBundleRef.assetBundle = null;
                dicAssetBundleRefs.Remove(url);
            }
        }

        public IEnumerator UnloadByCoro(string pUrl, int pVersion, bool allObjects = false)
        {
            // Same as Unload, but waits until the end of the current frame first.
            yield return new WaitForEndOfFrame();

            var url = pUrl + pVersion.ToString();

            if (dicAssetBundleRefs.ContainsKey(url))
            {
                var assetBundleRef = dicAssetBundleRefs[url];
                assetBundleRef.assetBundle.Unload(allObjects);
                assetBundleRef.assetBundle = null;
                dicAssetBundleRefs.Remove(url);
            }

        }

        public List<string> RandomCharacterDress(bool pIncludeLocked = false)
        {
            var list = new List<string>();

            var listTarget = new List<AssetCategoryType>();

            // Random.Range with int arguments excludes the max, so category is 0 or 1 and the
            // default branch never runs. Case 0 adds a tutu only; case 1 adds leotards, plus
            // tights and skirts at 50% each.
            int category = Random.Range(0, 2);
            switch (category)
            {
                case 0:
                    listTarget.Add(AssetCategoryType.Dressup_Tutus);
                    break;
                case 1:
                    listTarget.Add(AssetCategoryType.Dressup_Leotards);
                    if (Random.value > 0.5f)
                        listTarget.Add(AssetCategoryType.Dressup_Tights);
                    if (Random.value > 0.5f)
                        listTarget.Add(AssetCategoryType.Dressup_Skirts);

                    break;
                default:
                    break;
            }

            // Seven categories are always added and four accessories at 50% each, so listTarget
            // holds 8 to 12 categories after case 0 and 8 to 14 after case 1.
            listTarget.Add(AssetCategoryType.Dressup_Shoes);
            listTarget.Add(AssetCategoryType.HairSalon_Hair);
            listTarget.Add(AssetCategoryType.Basic_Body);
            listTarget.Add(AssetCategoryType.Basic_Head);
            listTarget.Add(AssetCategoryType.Makeup_Eyebrow);
            listTarget.Add(AssetCategoryType.Makeup_Eyecolor);
            listTarget.Add(AssetCategoryType.Makeup_Eyelash);

            if (Random.value > 0.5f)
                listTarget.Add(AssetCategoryType.Dressup_Hairdeco);
            if (Random.value > 0.5f)
                listTarget.Add(AssetCategoryType.Dressup_Earrings);
            if (Random.value > 0.5f)
                listTarget.Add(AssetCategoryType.Dressup_Necklace);
            if (Random.value > 0.5f)
                listTarget.Add(AssetCategoryType.Dressup_Gloves);

            for (int i = 0; i < listTarget.Count; i++)
            {
                // One random id is taken per category, so the result holds one id per listTarget
                // entry, in the same order.
                var allItems = itemConfigModel.GetItemsByCategory(listTarget[i]).Select(item => item.id).ToList();
                var unlockedItems = new List<string>(allItems);
                // Locked items are left out unless pIncludeLocked is set or the inventory owns the
                // all-items product.
                if (!pIncludeLocked && !inventoryStateModel.HasItem(gameData.GetProductBundleIdentifier(GameProductId.AllItems)))
                {
                    unlockedItems = allItems.Where(item => ItemConfigModelExtension.GetLockDefault(itemConfigModel, item) == false).ToList();
                }
                var id = unlockedItems.GetRandomItem();
                list.Add(id);
            }


            return list;
        }

        public List<string> RandomCharacterMakeup(bool pIncludeLocked = false)
        {
            var list = new List<string>();

            var listTarget = new List<AssetCategoryType>();

            // Each of four categories has a 50% chance. The lip slot is filled half the time, with
            // lipgloss or lipstick at 25% each, so the list may be empty.
            if (Random.value > 0.5f)
                listTarget.Add(AssetCategoryType.Makeup_Eyeline);
            if (Random.value > 0.5f)
                listTarget.Add(AssetCategoryType.Makeup_EyeShadow);
            if (Random.value > 0.5f)
                listTarget.Add(AssetCategoryType.Makeup_Cheek);
            if (Random.value > 0.5f)
                listTarget.Add(AssetCategoryType.Makeup_Painting);
            if (Random.value > 0.5f)
            {
                if (Random.value > 0.5f)
                    listTarget.Add(AssetCategoryType.Makeup_Lipgloss);
                else
                    listTarget.Add(AssetCategoryType.Makeup_Lipstick);
            }

            // Same per-category pick and lock filter as RandomCharacterDress.
            for (int i = 0; i < listTarget.Count; i++)
            {
                var allItems = itemConfigModel.GetItemsByCategory(listTarget[i]).Select(item => item.id).ToList();
                var unlockedItems = new List<string>(allItems);
                if (!pIncludeLocked && !inventoryStateModel.HasItem(gameData.GetProductBundleIdentifier(GameProductId.AllItems)))
                {
                    unlockedItems = allItems.Where(item => ItemConfigModelExtension.GetLockDefault(itemConfigModel, item) == false).ToList();
                }
                var id = unlockedItems.GetRandomItem();
                list.Add(id);
            }

            return list;
        }
    }
}
