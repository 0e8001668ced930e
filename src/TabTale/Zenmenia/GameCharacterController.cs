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
		public GameData gameData { get; set; }

		private Dictionary<AssetCategoryType, CocoAssetData> mDressupStatus = new Dictionary<AssetCategoryType, CocoAssetData>();
		private List<CocoAssetData> mRequestingCloth = new List<CocoAssetData>();

		public string selfCharacterName { get; private set; }

		public bool IsAllClothReady
		{
			get { return mRequestingCloth.Count == 0; }
		}

		protected override void OnRegister()
		{
			base.OnRegister();
			initCharacterSignal.AddListener(OnInitCharacter);
			resultClothSignal.AddListener(OnClothReady);
		}

		protected override void OnUnRegister()
		{
			initCharacterSignal.RemoveListener(OnInitCharacter);
			resultClothSignal.RemoveListener(OnClothReady);
			base.OnUnRegister();
		}

		public void RequestNewClothByDesign(string pItemId)
		{
			CocoAssetData tData = itemConfigModel.GetCocoAssetDataById(pItemId);
			if (tData == null)
			{
				Debug.LogWarning("No item " + pItemId + " in the catalogue");
				return;
			}
			mRequestingCloth.Add(tData);
			requestClothSignal.Dispatch(tData);
		}

		public void RequestNewClothByDesign(string pItemId, bool pSendSelect)
		{
			RequestNewClothByDesign(pItemId);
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

		/// <summary>
		/// 100 for each worn piece of the dress code's main property, 50 for its second one, up to
		/// the result bar's 600.
		/// </summary>
		public int GetDressScore()
		{
			int tScore = 0;
			foreach (CocoAssetData item in mDressupStatus.Values)
			{
				ItemConfigData tItem = itemConfigModel.GetItem(item.targetAssetId);
				string tProperty = tItem == null ? null : tItem.GetProperty("property");
				if (string.IsNullOrEmpty(tProperty))
					continue;
				if (tProperty == gameData.CurMasterProperty)
					tScore += 100;
				else if (tProperty == gameData.CurDeputyProperty)
					tScore += 50;
			}
			return Mathf.Min(tScore, 600);
		}

		public void MakeCharacterFaceToCamera(Transform pTargetCameraTrans = null, Transform pTargetTrans = null)
		{
			Transform tCamera = pTargetCameraTrans != null ? pTargetCameraTrans : (Camera.main != null ? Camera.main.transform : null);
			Transform tTarget = pTargetTrans != null ? pTargetTrans : transform;
			if (tCamera == null)
				return;
			tTarget.LookAt(new Vector3(tCamera.position.x, tTarget.position.y, tCamera.position.z));
		}

		public CocoAssetData GetDressupStatusRef(AssetCategoryType pCategoryType)
		{
			CocoAssetData tData;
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

		private void OnInitCharacter(CocoCharacterData pData)
		{
			if (pData.targetBoneTrans == transform)
				selfCharacterName = pData.targetPersonName;
		}

		private void OnClothReady(CocoAssetData pData)
		{
			if (!mRequestingCloth.Remove(pData))
				return;
			CocoAssetData tOld = GetDressupStatusRef(pData.targetCategoryType);
			if (tOld != null)
			{
				foreach (GameObject item in tOld.targetGameObjs.Where(item => item != null))
					Destroy(item);
			}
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
	}
}
