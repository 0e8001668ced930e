using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// One doll: asks for the cloth of catalogue items through the cloth request signal and wears
	/// each piece when its meshes and materials come back, one piece a category.
	/// </summary>
	public class GameCharacterController : GameView
	{
		[Inject]
		public ItemConfigModel itemConfigModel { get; set; }
		[Inject]
		public InitCharacterSignal initCharacterSignal { get; set; }
		[Inject]
		public RequestClothAssetBundleSignal requestClothSignal { get; set; }
		[Inject]
		public ResultClothAssetBundleSignal resultClothSignal { get; set; }
		[Inject]
		public GameRecordStateModel recordStateModel { get; set; }
		[Inject]
		public RequestAddClothGroupSignal requestClothGroupSignal { get; set; }
		[Inject]
		public UICategoryItemButtonSelectSignal itemButtonSelectSignal { get; set; }
		[Inject]
		public GameData gameData { get; set; }
		[Inject]
		public GameMakeupSetupSignal makeupSetupSignal { get; set; }
		[Inject]
		public GameRoleSignal roleSignal { get; set; }
		[Inject]
		public GameDesignCharacterFinishedSignal designFinishedSignal { get; set; }

		private Dictionary<AssetCategoryType, CocoAssetData> mDressupStatus = new Dictionary<AssetCategoryType, CocoAssetData>();
		private List<CocoAssetData> mRequestingCloth = new List<CocoAssetData>();
		private Dictionary<AssetCategoryType, CocoAssetData> mPaintedStatus = new Dictionary<AssetCategoryType, CocoAssetData>();

		public string selfCharacterName { get; private set; }

		public readonly GameDataManager gameDataManager = new GameDataManager();

		public bool IsAllClothReady
		{
			get { return mRequestingCloth.Count == 0; }
		}

		public bool IsProcessCloth
		{
			get { return mRequestingCloth.Count > 0; }
		}

		protected override void OnRegister()
		{
			base.OnRegister();
			initCharacterSignal.AddListener(OnInitCharacter);
			resultClothSignal.AddListener(OnClothReady);
			requestClothGroupSignal.AddListener(OnRequestClothGroup);
			roleSignal.AddListener(OnRoleSignal);
		}

		protected override void OnUnRegister()
		{
			initCharacterSignal.RemoveListener(OnInitCharacter);
			resultClothSignal.RemoveListener(OnClothReady);
			requestClothGroupSignal.RemoveListener(OnRequestClothGroup);
			roleSignal.RemoveListener(OnRoleSignal);
			base.OnUnRegister();
		}

		public void RequestNewClothByDesign(string pItemId, bool pSelectButton = false)
		{
			CocoAssetData tData = itemConfigModel.GetCocoAssetDataById(pItemId);
			if (tData == null)
			{
				Debug.LogWarning("No item " + pItemId + " in the catalogue");
				return;
			}
			RequestNewClothByClothAssetData(tData, pSelectButton);
		}

		/// <summary>
		/// Wears the item unless it is worn or loading; with pSelectButton the item buttons of its category mark it as selected.
		/// </summary>
		public void RequestNewClothByClothAssetData(CocoAssetData pData, bool pSelectButton = true)
		{
			CocoAssetData tWorn = GetDressupStatusRef(pData.targetCategoryType);
			if ((tWorn == null || tWorn.targetAssetId != pData.targetAssetId) && !mRequestingCloth.Any(item => item.targetAssetId == pData.targetAssetId))
			{
				mRequestingCloth.Add(pData);
				requestClothSignal.Dispatch(pData);
			}
			if (pSelectButton)
				itemButtonSelectSignal.Dispatch(pData);
		}

		/// <summary>
		/// Takes the item off if it is worn; with pSelectButton the buttons of its category lose their mark.
		/// </summary>
		public void RemoveClothByClothAssetData(CocoAssetData pData, bool pSelectButton = true)
		{
			CocoAssetData tWorn = GetDressupStatusRef(pData.targetCategoryType);
			if (tWorn != null && tWorn.targetAssetId == pData.targetAssetId && !mPaintedStatus.Remove(pData.targetCategoryType))
			{
				DestroyCloth(tWorn);
				mDressupStatus.Remove(pData.targetCategoryType);
			}
			if (pSelectButton)
				itemButtonSelectSignal.Dispatch(new CocoAssetData { targetCategoryType = pData.targetCategoryType });
		}

		public Dictionary<AssetCategoryType, SkinnedMeshRenderer[]> GetDressupSkinnedMeshRenderersDic
		{
			get { return mDressupStatus.ToDictionary(item => item.Key, item => item.Value.targetSMRs); }
		}

		public bool IsFacingCamera { get; private set; }

		/// <summary>
		/// Turns the target, or this doll, about its vertical axis to face the camera, in 0.2 s.
		/// </summary>
		public void MakeCharacterFaceToCamera(Transform pTargetCameraTrans = null, Transform pTargetTrans = null)
		{
			Transform tCamera = pTargetCameraTrans ?? Camera.main.transform;
			Transform tTarget = pTargetTrans ?? transform;
			Vector3 tDir = tCamera.position - tTarget.position;
			tDir.y = 0f;
			if (tDir.sqrMagnitude <= 0f)
				return;
			Quaternion tRotation = Quaternion.LookRotation(tDir);
			if (tTarget.parent != null)
				tRotation = Quaternion.Inverse(tTarget.parent.rotation) * tRotation;
			IsFacingCamera = true;
			LeanTween.rotateLocal(tTarget.gameObject, tRotation.eulerAngles, 0.2f).setOnComplete(() => IsFacingCamera = false);
		}

		/// <summary>
		/// 100 for each worn piece of the dress code's main property, 50 for its second one, at most 600.
		/// </summary>
		public int GetDressScore()
		{
			int tScore = 0;
			foreach (CocoAssetData item in mDressupStatus.Values)
			{
				string tProperty = itemConfigModel.GetItem(item.targetAssetId).GetProperty("property");
				if (tProperty == null)
					continue;
				if (tProperty == gameData.CurMasterProperty)
					tScore += 100;
				else if (tProperty == gameData.CurDeputyProperty)
					tScore += 50;
			}
			return Mathf.Min(tScore, 600);
		}

		public Transform mCharacterTrans
		{
			get { return transform; }
		}

		public Transform mCharacterRootTrans
		{
			get { return transform.parent; }
		}

		public Dictionary<AssetCategoryType, CocoAssetData> GetDressupStatusDic
		{
			get { return mDressupStatus; }
		}

		public CocoAssetData GetDressupStatusRef(AssetCategoryType pCategoryType)
		{
			CocoAssetData tData;
			if (mPaintedStatus.TryGetValue(pCategoryType, out tData))
				return tData;
			return mDressupStatus.TryGetValue(pCategoryType, out tData) ? tData : null;
		}

		public void ClearDressupStatusRef()
		{
			mDressupStatus.Clear();
		}

		public void ShowOrHideCharacter(bool pStatus)
		{
			gameObject.SetActive(pStatus);
		}

		public void SaveClothRecord()
		{
			CocoCharacterRecordData tRecord = recordStateModel.GetCharacterRecordData;
			tRecord.SetClothContentString(mDressupStatus.Values.Select(item => item.targetAssetId).ToList());
			recordStateModel.SetCharacterRecord(tRecord);
		}

		/// <summary>
		/// With no saved cloth record, the role's outfit becomes the record.
		/// </summary>
		public void InitClothRecordData()
		{
			CocoCharacterRecordData tRecord = recordStateModel.GetCharacterRecordData;
			if (tRecord.clothContent.Count > 0)
				return;
			tRecord.SetClothContentString(gameData.GameDesignDressInfos(gameData.curRole));
			recordStateModel.SetCharacterRecord(tRecord);
		}

		/// <summary>
		/// The hair goes under the hair key and in place of the salon hair in the cloth record.
		/// </summary>
		public void SaveHairRecord(string pHairId)
		{
			recordStateModel.SetString(gameDataManager.hairKey, pHairId);
			CocoCharacterRecordData tRecord = recordStateModel.GetCharacterRecordData;
			int tIndex = tRecord.clothContent.FindIndex(id => gameData.HairTypeID.Values.Any(tColors => tColors.ContainsValue(id)));
			if (tIndex < 0)
				return;
			tRecord.clothContent[tIndex] = pHairId;
			recordStateModel.SetCharacterRecord(tRecord);
		}

		public Transform FindSubTransformByName(Transform pRoot, string pName)
		{
			return pRoot.GetComponentsInChildren<Transform>(true).FirstOrDefault(item => item.name == pName);
		}

		private void OnInitCharacter(CocoCharacterData pData)
		{
			if (pData.targetBoneTrans == transform)
			{
				selfCharacterName = pData.targetPersonName;
				name = pData.targetPersonName;
			}
		}

		/// <summary>
		/// The main doll wears the saved outfit, else its role's outfit.
		/// </summary>
		private void OnRequestClothGroup(string pCharacterName, GameDressGroup pGroup)
		{
			if (pCharacterName != selfCharacterName)
				return;
			List<string> tCloth = recordStateModel.GetCharacterRecordData.clothContent;
			if (tCloth == null || tCloth.Count == 0)
				tCloth = gameData.GameDesignDressInfos(gameData.curRole);
			foreach (string item in tCloth)
				RequestNewClothByDesign(item);
		}

		/// <summary>
		/// The named doll wears the role's outfit; the main doll then tells when all of it is worn.
		/// </summary>
		private void OnRoleSignal(GameCharacterTypes pRole, GameCharacterController pController, bool pIsMain)
		{
			if (pController != this)
				return;
			List<string> tCloth = gameData.GameDesignDressInfos(pRole);
			foreach (CocoAssetData item in mDressupStatus.Values.Where(item => !tCloth.Contains(item.targetAssetId)).ToList())
				RemoveClothByClothAssetData(item, false);
			foreach (string item in tCloth)
				RequestNewClothByDesign(item);
			if (pIsMain)
				StartCoroutine(SendDesignFinished());
		}

		private IEnumerator SendDesignFinished()
		{
			while (!IsAllClothReady)
				yield return null;
			designFinishedSignal.Dispatch();
		}

		private void OnClothReady(CocoAssetData pData)
		{
			if (!mRequestingCloth.Remove(pData))
				return;
			if (pData.targetSMRPaths.Length == 0)
			{
				OnPaintedItemReady(pData);
				return;
			}
			mPaintedStatus.Remove(pData.targetCategoryType);
			CocoAssetData tOld = GetDressupStatusRef(pData.targetCategoryType);
			if (tOld != null)
				DestroyCloth(tOld);
			Material[] tMats = pData.targetMats.Where(item => item != null).ToArray();
			foreach (SkinnedMeshRenderer item in pData.targetSMRs.Where(item => item != null))
			{
				item.transform.SetParent(transform, false);
				if (tMats.Length > 0)
					item.sharedMaterials = tMats;
				item.gameObject.SetActive(true);
			}
			mDressupStatus[pData.targetCategoryType] = pData;
		}

		private void DestroyCloth(CocoAssetData pData)
		{
			foreach (GameObject item in pData.targetGameObjs.Where(item => item != null))
				Destroy(item);
		}

		/// <summary>
		/// A painted item has a material and no model: its texture becomes the paint, and the
		/// category keeps its model.
		/// </summary>
		private void OnPaintedItemReady(CocoAssetData pData)
		{
			CocoAssetData tModel;
			if (mDressupStatus.TryGetValue(pData.targetCategoryType, out tModel))
				pData.targetSMRs = tModel.targetSMRs;
			mPaintedStatus[pData.targetCategoryType] = pData;
			if (!gameData.MakeupToolsRecordNameList.Contains(pData.targetAssetId))
				gameData.MakeupToolsRecordNameList.Add(pData.targetAssetId);
			makeupSetupSignal.Dispatch(pData.targetCategoryType, pData.targetMats.Length > 0 && pData.targetMats[0] != null ? pData.targetMats[0].mainTexture as Texture2D : null);
		}
	}
}
