using UnityEngine;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// The training clock: starts from its full time, holds while paused, shows the seconds left
	/// on its Text and sends the time-out once at zero.
	/// </summary>
	public class GameTrainingTimerView : GameView
	{
		[Inject]
		public StartTimingSignal mStartTimingSignal { get; set; }
		[Inject]
		public PauseTimeSignal mPauseTimeSignal { get; set; }
		[Inject]
		public TimeOutSignal mTimeOutSignal { get; set; }

		public float fullTime = 30f;
		private float mTimeLeft;
		private bool mIsTiming;
		private bool mIsPaused;

		protected override void OnRegister()
		{
			base.OnRegister();
			mStartTimingSignal.AddListener(StartTiming);
			mPauseTimeSignal.AddListener(PauseTime);
		}

		protected override void OnUnRegister()
		{
			mStartTimingSignal.RemoveListener(StartTiming);
			mPauseTimeSignal.RemoveListener(PauseTime);
			base.OnUnRegister();
		}

		private void StartTiming()
		{
			mTimeLeft = fullTime;
			mIsPaused = false;
			mIsTiming = true;
			ShowTime();
		}

		private void PauseTime(bool pPause)
		{
			mIsPaused = pPause;
		}

		void Update()
		{
			if (!mIsTiming || mIsPaused)
				return;
			mTimeLeft = Mathf.Max(0, mTimeLeft - Time.deltaTime);
			ShowTime();
			if (mTimeLeft <= 0)
			{
				mIsTiming = false;
				mTimeOutSignal.Dispatch();
			}
		}

		private void ShowTime()
		{
			GetComponent<Text>().text = Mathf.CeilToInt(mTimeLeft).ToString();
		}
	}
}
