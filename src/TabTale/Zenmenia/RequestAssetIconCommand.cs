using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TabTale.Zenmenia.UI;
using strange.extensions.injector.api;
using strange.extensions.command.api;
using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
	public class RequestAssetIconCommand : Command
	{
		[Inject]
		public CocoAssetData cocoAssetData {get;set;}

		[Inject]
		public ResultAssetIconSignal resultIconSignal {get; set;}

		[Inject]
		public GamePlayerDressController dressController {get;set;}

		public override void Execute ()
		{
			Retain ();
			dressController.StartCoroutine (DownloadAssetIconProcess ());
		}

		private IEnumerator DownloadAssetIconProcess () {
			cocoAssetData.targetIcons = new Texture2D[cocoAssetData.targetIconPaths.Length]; 

			for (int i = 0; i < cocoAssetData.targetIconPaths.Length; i++) {
				if (!String.IsNullOrEmpty (cocoAssetData.targetIconPaths [i])) {
					switch (cocoAssetData.targetCategoryType) {
					case AssetCategoryType.Photo_AlbumImage:
						var targetPrefix = Application.platform == RuntimePlatform.Android ? "file://":"file://";
						var dressUrl = targetPrefix + cocoAssetData.targetIconPaths [i];
						Debug.LogWarning("RequestAssetIconCommand {" + dressUrl + " : " + dressUrl + "}");
						var www = new WWW( dressUrl );
						yield return www;
						// On error the slot stays null and the loop moves to the next path.
						if (www.error != null) {
							Debug.LogWarning("www error : " + www.error);
							www.Dispose();
							continue;
						}
						cocoAssetData.targetIcons[i] = www.texture;
						www.Dispose();
						break;
					default:
						var bundleUrl = dressController.assetBundlePath + cocoAssetData.targetIconPaths [i];
						yield return dressController.StartCoroutine(dressController.DownloadAssetBundle (cocoAssetData.targetAssetId, bundleUrl, cocoAssetData.targetVersion));
						var ab = dressController.GetAssetBundle (bundleUrl, cocoAssetData.targetVersion);

						if (ab != null) {
							if (ab.mainAsset != null) {
								if (ab.mainAsset is Texture2D) {
									// Only a Texture2D main asset is taken; anything else leaves
									// the slot null.
									cocoAssetData.targetIcons[i] = ab.mainAsset as Texture2D;
								} 
							}
						}
						// Waits a frame before starting the unload, which is not awaited.
						yield return new WaitForEndOfFrame ();
						dressController.StartCoroutine (dressController.UnloadByCoro (bundleUrl, cocoAssetData.targetVersion, false));
						break;
					}
				}
			}
			// Dispatched even when some icon slots are null; empty paths leave null slots too.
			resultIconSignal.Dispatch (cocoAssetData);
			OnDownloadIconFinished ();
		}

		private void OnDownloadIconFinished () {
			Release ();
		}
	}
}
