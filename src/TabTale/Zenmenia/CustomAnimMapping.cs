namespace TabTale.Zenmenia
{
	/// <summary>
	/// Animation ids a view asks the doll to play through RequestPlayAnimSignal.
	/// </summary>
	public static class CustomAnimMapping
	{
		public static class SpaAnimMapping
		{
			public const int WashingAgv = 10;
			public const int WashFace = 11;
			public const int PaintbrushUp = 12;
			public const int PaintbrushDown = 13;
			public const int NoseStripUp = 14;
		}

		public static class FaceExpressionAnimMapping
		{
			public const int Tip = 20;
		}
	}
}
