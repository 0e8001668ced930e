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
