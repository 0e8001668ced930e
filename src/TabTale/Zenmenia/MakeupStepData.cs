using UnityEngine;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// One makeup step: which canvas layer it paints, with which brush, masks and pattern.
	/// </summary>
	public class MakeupStepData
	{
		public MakeupStepType stepType;
		public int layerId;
		public Texture2D brushMask;
		public Texture2D eraseMask;
		public Texture2D canvasMask;
		public Texture2D patternMask;
		public CocoMakeupPattern.FillMode patternFillMode;
	}
}
