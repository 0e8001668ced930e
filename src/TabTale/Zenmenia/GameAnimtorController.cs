using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// On a doll: while enabled, plays the animation state a request names when the request names
	/// this doll.
	/// </summary>
	public class GameAnimtorController : GameView
	{
		[Inject]
		public RequestPlayAnimSignal requestPlayAnimSignal { get; set; }

		protected override void OnRegister()
		{
			base.OnRegister();
			requestPlayAnimSignal.AddListener(PlayAnimEvent);
		}

		protected override void OnUnRegister()
		{
			requestPlayAnimSignal.RemoveListener(PlayAnimEvent);
			base.OnUnRegister();
		}

		private void PlayAnimEvent(string pCharacterName, int pAnimId)
		{
			if (!enabled)
				return;
			GameCharacterController tCharacter = GetComponent<GameCharacterController>();
			if (tCharacter == null || tCharacter.selfCharacterName != pCharacterName)
				return;
			GetComponent<Animator>().Play(((CharacterLogicAnimaitonId)pAnimId).ToString());
		}
	}
}
