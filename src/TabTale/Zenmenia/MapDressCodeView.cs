/*
 * Shows the current dress code as "master & deputy" on this object's TextMesh, set in Start and
 * again each time DressCodesChangeSignal fires.
 */
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class MapDressCodeView : GameView
	{
		
		[Inject]
		public GameData gameData{ get; set; }

		[Inject]
		public DressCodesChangeSignal dressCodesChangeSignal{get;set;}

		protected override void Awake ()
		{
			base.Awake ();
		}

		protected override void Start ()
		{
			base.Start ();
			changeDressCode ();
		}

		protected override void OnRegister ()
		{
			base.OnRegister ();
			dressCodesChangeSignal.AddListener (changeDressCode);
		}

		protected override void OnUnRegister ()
		{
			dressCodesChangeSignal.RemoveListener (changeDressCode);
			base.OnUnRegister ();
		}

		private void changeDressCode()
		{
			// Needs a TextMesh on the same object; for example, "A" and "B" become "A & B".
			GetComponent<TextMesh>().text = gameData.CurMasterProperty+" & "+gameData.CurDeputyProperty;
		}
	}
}
