namespace TabTale.Zenmenia
{
	/// <summary>
	/// Sits on the doll prefab beside its Animator; the role choice switches it off while its own
	/// animator plays.
	/// </summary>
	public class GameAnimtorController : GameView
	{
	}
}
