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

			// With 7000 or more the text is "nice work" or "congratulations" with equal chance.
			// Below that, each of the three lower ratings has a one in three chance.
			int mScore = gameData.TotalScore;
			string mEva = "txt_showend_Congratulations";
			if (mScore >= 7000)
			{
				if (UnityEngine.Random.Range(0, 2) == 1)
				{ mEva = "txt_showend_nicework"; }
				else
				{ mEva = "txt_showend_Congratulations"; }
			}
			else
			{
				mEva = "txt_showend_nicetry";
				int roll = UnityEngine.Random.Range(0, 3);
				if (roll == 1)
				{
					mEva = "txt_showend_notbad";
				}
				else if (roll == 2)
				{
					mEva = "txt_show_do_better";
				}
			}

			transform.GetComponent<Text>().text = GameLocalization.Get(mEva);
		}
	}
}
