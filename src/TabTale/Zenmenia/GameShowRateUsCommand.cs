/*
 * Shows the masked rate-us popup. The button-state signal goes out with false first, then the
 * popup is added, then the close signal is dispatched, all within one call.
 */
using UnityEngine;
using strange.extensions.command.impl;
using hg.ApiWebKit.utils;
using hg.ApiWebKit.core;
using strange.extensions.signal.impl;

namespace TabTale.Zenmenia {
	public class GameShowRateUsCommand : Command {
		[Inject]
		public IModalityManager modalityManager { get; set; }
		[Inject]
		public IRateUsService rateUsService { get; set; }
		[Inject]
		public RateUsCloseSignal rateUsClosesignal { get; set;}
		[Inject]
		public GameRecordStateModel recordStateModel { get; set;}
		[Inject]
		public GameData gameData{ get;set;}
        [Inject]
        public SetButtonStateSignal SetButtonStateSignal { get; set; }

        private string mTargetPrefabName = "UIPrefabs/RateUsPrefab";
		public override void Execute() {
			SetButtonStateSignal.Dispatch(false);
			modalityManager.Add(new AppModalHandle(mTargetPrefabName), true, false);
			// Sent in the same call that adds the popup, so its listeners run before the user
			// responds.
			rateUsClosesignal.Dispatch();
		}
	}
}
