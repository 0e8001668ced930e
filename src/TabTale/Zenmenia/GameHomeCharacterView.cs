namespace TabTale.Zenmenia
{
	/// <summary>
	/// The button of one role in the role choice; the role scene finds it by its characterType.
	/// </summary>
	public class GameHomeCharacterView : GameView
	{
		public GameCharacterTypes characterType;
	}
}
