/*
 * Loads the materials for a dress asset from an asset bundle and publishes them. Execute retains
 * the command and runs a coroutine on the dress controller, which downloads one bundle, copies its
 * materials into the shared CocoAssetData, starts the bundle unload, then dispatches the result
 * signal and releases the command.
 */
using strange.extensions.command.impl;
using UnityEngine;
using System.Collections;

namespace TabTale.Zenmenia
{
    public class RequestAssetMaterialCommand : Command
    {
        public RequestAssetMaterialCommand() 
        {}

        [Inject]
        public CocoAssetData    cocoAssetData                   { get; set; }

        [Inject]
        public ResultAssetMaterialSignal    resultMaterialSignal        { get; set; }

        [Inject]
        public GamePlayerDressController    dressController             { get; set; }

        public override void Execute()
        {
            // Keeps the command alive across frames until Release runs after the coroutine ends.
            Retain();
            dressController.StartCoroutine(DownloadMaterialProcess());
        }

        private IEnumerator DownloadMaterialProcess()
        {
            //GET MATERIAL DATA (SUPPORT MULTIPLE MATERIAL)
            cocoAssetData.targetMats = new Material[cocoAssetData.targetMatPaths.Length];

            // Only the last path is fetched; with paths {a, b}, b is loaded.
            string clothMatPath = dressController.assetBundlePath + cocoAssetData.targetMatPaths[cocoAssetData.targetMatPaths.Length - 1];
            yield return dressController.StartCoroutine(dressController.DownloadAssetBundle(cocoAssetData.targetAssetId, clothMatPath, cocoAssetData.targetVersion));

            AssetBundle assetBundle = dressController.GetAssetBundle(clothMatPath, cocoAssetData.targetVersion);
            // A missing bundle still dispatches, leaving every targetMats slot null.
            if (assetBundle != null)
            {
                Material[] extractedMat = assetBundle.LoadAllAssets<Material>();
                // Slots past the number of extracted materials stay null.
                for (int i = 0; i < extractedMat.Length; i++)
                    cocoAssetData.targetMats[i] = extractedMat[i];
                // The unload is started without waiting for it.
                dressController.StartCoroutine(dressController.UnloadByCoro(clothMatPath, cocoAssetData.targetVersion, false));
            }

            resultMaterialSignal.Dispatch(cocoAssetData);
            OnDownloadFinished();
        }

        void OnDownloadFinished()
        {
            Release();
        }
    }

    public class RequestAssetMaterialSignal : strange.extensions.signal.impl.Signal<CocoAssetData>
    {
        public RequestAssetMaterialSignal() 
        {}
    }

    public class ResultAssetMaterialSignal : strange.extensions.signal.impl.Signal<CocoAssetData>
    {
        public ResultAssetMaterialSignal() 
        {}
    }
}
