/*
 * Opens the normal store prefab as a non-masked modal popup each time it runs, with no checks.
 */
using UnityEngine;
using strange.extensions.command.impl;

namespace TabTale.Zenmenia {
	public class GameShowNormalStoreCommand : Command {
		[Inject]
		public IModalityManager modalityManager { get; set; }
		private string mTargetPrefabName = "UIPrefabs/NormalStorePrefab";
        public override void Execute() { modalityManager.Add(new AppModalHandle(mTargetPrefabName, IModalMaskType.NonMasked), true, false); }
	}
}
