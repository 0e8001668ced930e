/*
 * Loads a cloth asset's mesh and material asset bundles through GamePlayerDressController and
 * reports the filled CocoAssetData. Execute retains the command and starts two coroutines on the
 * controller that run in parallel. Each coroutine ends by calling OnDownloadFinished. The second
 * call dispatches ResultClothAssetBundleSignal and releases the command. Mesh results are
 * index-aligned with targetSMRPaths. Materials come from one bundle.
 */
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
	public class RequestAssetBundleCommand : Command
	{
		/// <summary>
		/// Counts finished coroutines; the value 2 triggers the result.
		/// </summary>
		private int downloadMissionFinishNum = 0;

		[Inject]
		public CocoAssetData clothAssetData {get;set;}

		[Inject]
		public ResultClothAssetBundleSignal resultBundleSignal {get; set;}

		[Inject]
		public GamePlayerDressController dressController {get;set;}

		public override void Execute ()
		{
			Retain ();
			dressController.StartCoroutine (DownloadModelAssetsBundleProcess ());
			dressController.StartCoroutine (DownloadMaterialAssetsBundleProcess ());
		}

		private IEnumerator DownloadModelAssetsBundleProcess () {
			// Arrays match the path count. Empty paths, missing bundles or non-mesh main assets
			// leave null slots.
			clothAssetData.targetSMRs = new SkinnedMeshRenderer[clothAssetData.targetSMRPaths.Length]; 
			clothAssetData.targetGameObjs = new GameObject[clothAssetData.targetSMRPaths.Length]; 

			for (int i = 0; i < clothAssetData.targetSMRPaths.Length; i++) {
				if (!String.IsNullOrEmpty (clothAssetData.targetSMRPaths [i])) {
					var dressUrl = dressController.assetBundlePath + clothAssetData.targetSMRPaths [i];
					// The download completes before the bundle is read.
					yield return dressController.StartCoroutine (dressController.DownloadAssetBundle (clothAssetData.targetAssetId, dressUrl, clothAssetData.targetVersion));
					var ab = dressController.GetAssetBundle (dressUrl, clothAssetData.targetVersion);

					if (ab != null) {
						if (ab.mainAsset != null) {
							if (ab.mainAsset is SkinnedMeshRenderer) {
								// The mesh is copied, parented to the controller, deactivated and
								// named after the asset id.
								clothAssetData.targetGameObjs [i] = GameObject.Instantiate ((ab.mainAsset as SkinnedMeshRenderer).gameObject);
								clothAssetData.targetGameObjs[i].transform.SetParent (dressController.transform);
								clothAssetData.targetGameObjs[i].SetActive(false);
								clothAssetData.targetGameObjs[i].name = clothAssetData.targetAssetId;
								clothAssetData.targetSMRs [i] = clothAssetData.targetGameObjs[i].GetComponent<SkinnedMeshRenderer> ();
							}
						}
					}

					// The unload is started but not awaited.
					dressController.StartCoroutine (dressController.UnloadByCoro (dressUrl, clothAssetData.targetVersion, false));
				}
			}
			OnDownloadFinished ();
		}

		private IEnumerator DownloadMaterialAssetsBundleProcess () {
			clothAssetData.targetMats = new Material[clothAssetData.targetMatPaths.Length]; 

			//目前先限制 assetstudio 只能將資源存在同一個路徑
			//所有路徑指向最後一個物件即可,代表裡面所有的文件
			var dressUrl = dressController.assetBundlePath + clothAssetData.targetMatPaths [clothAssetData.targetMatPaths.Length - 1];
			yield return dressController.StartCoroutine (dressController.DownloadAssetBundle (clothAssetData.targetAssetId, dressUrl, clothAssetData.targetVersion));
			var ab = dressController.GetAssetBundle (dressUrl, clothAssetData.targetVersion);

			// A missing bundle yields no materials, leaving targetMats all null.
			var tMats = ab != null ? ab.LoadAllAssets<Material> () : new Material[0];
			for (int i = 0; i < tMats.Length; i++) {
				// Each material is copied. Its shader is looked up again by name and replaced only
				// when Shader.Find returns one.
				var tShaderMat = GameObject.Instantiate (tMats [i]);
				var tShader = Shader.Find (tShaderMat.shader.name);
				if (tShader != null) {
					tShaderMat.shader = tShader;
				}

				// Materials are stored in load order. The bundle must not hold more materials than
				// targetMatPaths has entries.
				clothAssetData.targetMats[i] = tShaderMat;
			}

			dressController.StartCoroutine (dressController.UnloadByCoro (dressUrl, clothAssetData.targetVersion, false));

			OnDownloadFinished ();
		}

		private void OnDownloadFinished () {
			downloadMissionFinishNum++;
			// The first coroutine to finish just returns.
			if (downloadMissionFinishNum < 2) {
				return;
			}

			resultBundleSignal.Dispatch(clothAssetData);

			Release ();
		}
	}
}
