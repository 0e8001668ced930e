/*
 * Re-randomizes GameData's properties, then dispatches DressCodesChangeSignal so listeners read
 * the new values. All of it runs between Retain and Release.
 */
using UnityEngine;

namespace TabTale.Zenmenia {
	public class RequestDressCodesCommand : strange.extensions.command.impl.Command {

		[Inject] public GameData gameData{ get; set; }
		[Inject] public DressCodesChangeSignal dressCodesChangeSignal{ get; set; }

		public override void Execute() {
			Retain ();

			gameData.RandomProperties ();
			dressCodesChangeSignal.Dispatch ();
			Release ();
		}
	}
}
