/*
 * Fills its Text with a localized end-of-show remark chosen at random, from a different set
 * depending on the total score.
 */
using System;
using tabtale;
using strange.extensions.mediation.impl;
using UnityEngine.UI;
using UnityEngine;


namespace TabTale.Zenmenia
{
	public class TShowDesignerEvaluateView : GameView
	{
		public TShowDesignerEvaluateView ()
		{
		}

		[Inject]
		public GameData gameData{ get; set; }

		protected override void Start ()
		{
			base.Start ();

			string evaluationKey = "txt_showend_Congratulations";
			// Integer Random.Range excludes its upper bound, so Range(0, 2) gives 0 or 1, an even
			// split between nicework and Congratulations for totals of 7000 or more.
			if (gameData.TotalScore >= 7000)
			{
				if (UnityEngine.Random.Range(0, 2) == 1)
				{ evaluationKey = "txt_showend_nicework"; }
				else
				{ evaluationKey = "txt_showend_Congratulations"; }
			}
			else
			{
				evaluationKey = "txt_showend_nicetry";
				// Below 7000, a roll of 0 keeps nicetry, 1 gives notbad and 2 gives do_better,
				// each with a one-in-three chance.
				int roll = UnityEngine.Random.Range(0, 3);
				if (roll == 1)
				{
					evaluationKey = "txt_showend_notbad";
				}
				else if (roll == 2)
				{
					evaluationKey = "txt_show_do_better";
				}
			}

			transform.GetComponent<Text>().text = GameLocalization.Get(evaluationKey);
		}
	}
}
