using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// One doll: dresses it through the cloth request signals.
	/// </summary>
	public class GameCharacterController : GameView
	{
	}
}
