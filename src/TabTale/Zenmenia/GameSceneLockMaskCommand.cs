/*
 * At the end of the frame, shows the scene-lock popup prefab as a non-masked modal when the
 * current scene is locked and is not the Show scene. When the injected autoToStore flag is set, it
 * then dispatches GameSceneLockAutoToMiniStore with 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;

namespace TabTale.Zenmenia
{
	public class GameSceneLockMaskCommand : strange.extensions.command.impl.Command
	{
		private static string prefabPath = "UIPrefabs/SceneLockMaskPerfab";

		
		[Inject]
		public TabTale.Zenmenia.GameMainController mainCtrl { set; get; }
		[Inject]
		public IModalityManager modalityManager { set; get; }
		[Inject]
		public bool autoToStore { set; get; }
		[Inject]
		public GameSceneLockAutoToMiniStore  toMiniStore { set; get; }
		
		public override void Execute()
		{
			// Started on the main controller because a Command is not a MonoBehaviour and cannot
			// run coroutines itself.
			mainCtrl.StartCoroutine(ShowMiniStore());
		}

		private IEnumerator ShowMiniStore()
		{
			yield return new WaitForEndOfFrame();
			// The theatre shows its own limit popup while it is locked.
			if(mainCtrl.getCurSceneLock && mainCtrl.gameData.currentSceneId != GameSceneId.Show)
			{
				modalityManager.Add(new AppModalHandle(prefabPath,IModalMaskType.NonMasked),true,false);
				if(autoToStore)
				{
					toMiniStore.Dispatch(1);
				}
			}
		}
	}
}
