/*
 * Opens a modal popup chosen by the injected status type. Rank opens the masked rank prefab and
 * Video opens the non-masked video prefab.
 */
using UnityEngine;
using strange.extensions.command.impl;

namespace TabTale.Zenmenia {
	public class GameLoadMyStatusCommand : Command {
		[Inject]
		public MyStatusType myStatusType { get; set; }
		[Inject]
		public IModalityManager modalityManager { get; set; }

		private string rankPrefabName = "UIPrefabs/RankBackground";
		private string videoPrefabName = "UIPrefabs/VideoBackground";

		public override void Execute()
		{
			// Any other status type matches no case, so nothing opens.
			switch (myStatusType) {
			case MyStatusType.Rank:
                modalityManager.Add(new AppModalHandle(rankPrefabName), true, false);
				break;
			case MyStatusType.Video:
                modalityManager.Add(new AppModalHandle(videoPrefabName, IModalMaskType.NonMasked), true, false);
				break;
			}
		}
	}
}
