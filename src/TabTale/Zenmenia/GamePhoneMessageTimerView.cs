using System.Collections;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	public class GamePhoneMessageTimerView : GameView
	{
		public Text text;
		private Coroutine mTimerRoutine;

		[Inject]
		public GameMainController mainController { get; set; }

		protected override void Start()
		{
			base.Start();
			// Runs on the main controller, so the countdown is not tied to this view's active
			// state; it is stopped when the view unregisters.
			mTimerRoutine = mainController.StartCoroutine(UpdateRemainingTimeLabel());
		}

		protected override void OnUnRegister()
		{
			if (mTimerRoutine != null) mainController.StopCoroutine(mTimerRoutine);
			base.OnUnRegister();
		}

		private IEnumerator UpdateRemainingTimeLabel()
		{
			var timeSpan = mainController.dailyRemaining;
			// The loop stops once the remaining time reaches zero. Hours ignores whole days, so 1
			// day and 2 hours shows as 02:00:00.
			while (timeSpan.TotalSeconds > 0)
			{
				timeSpan = mainController.dailyRemaining;

				string cur = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);

				if (text != null)
				{
					text.text = cur;
				}
				yield return new WaitForSeconds(1);
			}
		}
	}
}
