/*
 * Opens the mini store prefab as a non-masked modal popup.
 */
using System;
using UnityEngine;
using strange.extensions.command.impl;

namespace TabTale.Zenmenia {
	public class GameShowMiniStoreCommand : Command {
        [Inject]
        public IModalityManager modalityManager { get; set; }
        [Inject]
		public GameMainController mainCtrl { get; set;}
		[Inject]
		public Boolean isScene { get; set;}

        private string mTargetPrefabName = "UIPrefabs/MiniStorePrefab";

        public override void Execute() {
            // With isScene true the popup opens only while the current scene is locked; with
            // isScene false it always opens.
            if (!mainCtrl.getCurSceneLock && isScene) { return; }
            modalityManager.Add(new AppModalHandle(mTargetPrefabName, IModalMaskType.NonMasked), true, false);
        }
    }
}
