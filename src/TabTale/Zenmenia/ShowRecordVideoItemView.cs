/*
 * Fills one list item for a recorded show video and lets the player play or delete it. The view
 * listens on gameData.initRecordVideoItemSignal; InitUI takes the index it is given and parses
 * that entry of recordStateModel.ShowRecordList as JSON. It fills the title, fans count and new
 * badge, then starts a coroutine that loads the preview image from disk. Later play and delete
 * calls find the record again by the showName that InitUI stored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using LitJson;

namespace TabTale.Zenmenia
{
	public class ShowRecordVideoItemView : GameView
	{
		[Inject]
		public GameData gameData {get;set;}
		[Inject]
		public GameRecordStateModel recordStateModel {get;set;}
		[Inject]
		public GamePluginManager pluginManager {get;set;}

		public RawImage targetPreviwImage;
		public Text titleContentText;
		public Text fansNumText;
		public GameObject newTagObj;

		/// <summary>
		/// Index into ShowRecordList given by InitUI.
		/// </summary>
		public int targetIndex = 0;
		public int showTimesIndex = 0;
		private string previewTexturePath = string.Empty;
		private string targetShowName = string.Empty;

		protected override void OnRegister ()
		{
			base.OnRegister();

			this.gameData.initRecordVideoItemSignal.AddListener(InitUI);
		}

		protected override void OnUnRegister ()
		{
			// Your destroy code for this view goes here
			targetPreviwImage = null;
			titleContentText = null;
			fansNumText = null;
			newTagObj = null;

			// Also removes the listener here, for items unregistered before InitUI ran.
			this.gameData.initRecordVideoItemSignal.RemoveListener(InitUI);

			base.OnUnRegister();
		}

		private void InitUI(int pIndex)
		{
			targetIndex = pIndex;

			// Unsubscribes on the first call, so a later dispatch of the signal does not refill
			// this item.
			this.gameData.initRecordVideoItemSignal.RemoveListener(InitUI);

			string tempStr = recordStateModel.ShowRecordList[targetIndex];

			JsonData videoRecordInfo = JsonMapper.ToObject(tempStr);

			// Missing keys fall back to defaults: showTimesIndex 0, empty name and path, fans "0",
			// and not new.
			showTimesIndex = videoRecordInfo.Contains("showTimesIndex") ? (int)videoRecordInfo["showTimesIndex"] : 0;
			targetShowName = videoRecordInfo.Contains("showName") ? videoRecordInfo["showName"].ToString() : string.Empty;
			previewTexturePath = videoRecordInfo.Contains("preViewTexturePath") ? videoRecordInfo["preViewTexturePath"].ToString() : string.Empty;

			string tmpFansNumStr = videoRecordInfo.Contains("fansNum") ? videoRecordInfo["fansNum"].ToString() : "0";
			bool isNewRecord = videoRecordInfo.Contains("isNew") && (bool)videoRecordInfo["isNew"];

			newTagObj.SetActive(isNewRecord);
			fansNumText.text = tmpFansNumStr;

			string tempTitleStr = GameLocalization.Get("txt_map_performance");
			// The localized text holds an XX token for the show number, so with showTimesIndex 3
			// every XX becomes 3.
			tempTitleStr = tempTitleStr.Replace("XX", showTimesIndex.ToString());

			titleContentText.text = tempTitleStr;

			StartCoroutine(InitPreviewTexture());
		}

		IEnumerator InitPreviewTexture()
		{
			using (WWW www = new WWW("file:///" + previewTexturePath))
			{
				yield return www;

				Texture2D tempTexture = www.texture;
				if (tempTexture != null)
				{
					RawImage tempImg = targetPreviwImage;

					RectTransform TempRec = tempImg.transform.GetComponent<RectTransform>();

					bool isVertical = false;
					Rect rec = new Rect(0, 0, tempTexture.width, tempTexture.height);
					float TempHeight = TempRec.rect.height;
					float TempWidth = TempRec.rect.width;
					// The width follows the texture's aspect at the box height: a 200-unit-tall
					// box and a 1280x720 texture give floor(200*1280/720) = 355.
					int RealWidth = 0;
					if (isVertical)
					{
						isVertical = true;
						RealWidth = Mathf.FloorToInt(((9f * TempHeight / 16f) * rec.width / rec.height));
					}
					else
						RealWidth = Mathf.FloorToInt((TempHeight * rec.width / rec.height));

					TempWidth = RealWidth;
					rec.width = TempWidth;
					rec.height = TempHeight;

					tempImg.texture = tempTexture;
				}
			}

	    	yield return null;
		}

		public void PlayTargetVideo()
		{
			gameData.playRecordVideoSignal.Dispatch(targetShowName, false);

			// Re-reads the record after dispatching playback, so the badge shows whatever isNew
			// the play handler left in the list. The record is found by name, as targetIndex is
			// stale once an item above it was deleted.
			foreach (string tempStr in recordStateModel.ShowRecordList)
			{
				JsonData videoRecordInfo = JsonMapper.ToObject(tempStr);

				if (videoRecordInfo.Contains("showName") && videoRecordInfo["showName"].ToString() == targetShowName)
				{
					bool isNewRecord = videoRecordInfo.Contains("isNew") && (bool)videoRecordInfo["isNew"];
					newTagObj.SetActive(isNewRecord);
					break;
				}
			}
		}

		public void DeleteTargetVideo()
		{
			// Matches by showName rather than targetIndex and stops at the first match, so at most
			// one record is removed.
			for (int i = 0; i < recordStateModel.ShowRecordList.Count; i++)
			{
				string tempStr = recordStateModel.ShowRecordList[i];
				JsonData videoRecordInfo = JsonMapper.ToObject(tempStr);

				string tempName = videoRecordInfo.Contains("showName") ? videoRecordInfo["showName"].ToString() : "-1";

				if (tempName == targetShowName)
				{
					recordStateModel.RemoveShowRecordData(i);

					// The count is read after removal, so it reports how many records remain.
					pluginManager.ShowVideoDeleteFlurry(recordStateModel.ShowRecordList.Count.ToString());

					break;
				}
			}

			GridLayoutGroup tempGrLayoutGrp = this.GetComponentInParent<GridLayoutGroup>();
			if (tempGrLayoutGrp != null)
			{
				// Sizes the grid for one child fewer, since Destroy only takes effect at the end
				// of the frame. With 4 children, cell width 300 and spacing 20, the width is 300*3
				// + 20*2 = 940.
				float tempWidth = tempGrLayoutGrp.cellSize.x * (tempGrLayoutGrp.transform.childCount - 1) + tempGrLayoutGrp.spacing.x * (tempGrLayoutGrp.transform.childCount - 2);
				tempGrLayoutGrp.GetComponent<RectTransform>().SetWidth(tempWidth);
			}

			GameObject.Destroy(gameObject);
		}
	}
}
