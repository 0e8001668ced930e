namespace TabTale.Zenmenia
{
	/// <summary>
	/// Where a T-Show rhythm button appears: a local position under the scene's DanceButtonPos.
	/// </summary>
	public class CocoDanceOneButtonClickData
	{
		public float ButtonPosX;
		public float ButtonPosY;
	}

	public class CocoDanceTwoButtonClickData
	{
		public float Button1PosX;
		public float Button1PosY;
		public float Button2PosX;
		public float Button2PosY;
	}
}
