/*
 * Runs three local-notification steps in a fixed order between Retain and Release. It cleans old
 * notifications, registers, and then initializes with pCancelAllOldOnes set to true.
 */
using UnityEngine;
using TabTaleUtil;

namespace TabTale.Zenmenia {
	public class RequestGeneralLocalNotificationCommand : strange.extensions.command.impl.Command {

		public override void Execute() {
			Retain ();

			CleanLocalNotifications();

			RegisterNotification ();

			InitLocalNotifications (true);
			Release ();
		}

		public void RegisterNotification(){
		}

		public void InitLocalNotifications (bool pCancelAllOldOnes) {

		}

		public void CleanLocalNotifications()
		{
		}

	}
}
