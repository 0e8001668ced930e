/*
 * Shows a countdown as HH:MM:SS, refreshed every second from mainCtrl.dailyRemaining, while time
 * remains and the Show scene is locked. After that it hides every object in trans.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TabTale.Zenmenia;

namespace TabTale.Zenmenia
{
	public class MapDailyTimer : GameView
	{
		public TextMesh text;
		public Transform[] trans;

		[Inject]
		public GameMainController mainCtrl { get; set; }
		
		protected override void Start ()
		{
			
			base.Start ();
			// Started on the main controller, so disabling this view does not stop the loop.
			mainCtrl.StartCoroutine (UpdateRemainingTimeLabel ());
		}
		private IEnumerator UpdateRemainingTimeLabel ()
		{
			TimeSpan remainingTime = mainCtrl.dailyRemaining;
			Debug.LogWarning("remainingTime : "+remainingTime.TotalSeconds);
			while (remainingTime.TotalSeconds > 0 && mainCtrl.GetSceneIsLocked( GameSceneId.Show)) {
				if (text == null) 
				{
					yield break;
				}
				// TimeSpan.Hours excludes whole days, so 26 remaining hours display as 02:00:00.
				text.text = string.Format ("{0:D2}:{1:D2}:{2:D2}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
				yield return new WaitForSeconds (1.0f);
				remainingTime = mainCtrl.dailyRemaining;
			}
			for (int i = 0; i < trans.Length; i++) {
				trans [i].gameObject.SetActive (false);
			}
		}
	}
}
