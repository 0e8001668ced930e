using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	/// <summary>
	/// A salon button: Next or Previous (step 1 or -1), else a hair colour of the dye step or a
	/// style of the comb step, which also finishes that step.
	/// </summary>
	public class GameSalonButtonView : GameUIButtonView, IPointerClickHandler
	{
		[Inject]
		public ChangeHairColorSignal changeHairColorSignal { get; set; }
		[Inject]
		public ChangeColorToNextSignal changeColorToNextSignal { get; set; }
		[Inject]
		public ChangeHairTypeSignal changeHairTypeSignal { get; set; }
		[Inject]
		public ChangeNextItemSignal changeNextItemSignal { get; set; }
		[Inject]
		public ChangePreviousItemSignal changePreviousItemSignal { get; set; }
		[Inject]
		public PayItemAnimationSignal payItemAnimationSignal { get; set; }

		public int step;
		public AssetColorType targetHairColor;
		public HairType targetHairType;

		public void OnPointerClick(PointerEventData eventData)
		{
			if (step > 0)
			{
				changeNextItemSignal.Dispatch();
				return;
			}
			if (step < 0)
			{
				changePreviousItemSignal.Dispatch();
				return;
			}
			if (targetHairColor != AssetColorType.Default)
			{
				changeHairColorSignal.Dispatch(targetHairColor);
				changeColorToNextSignal.Dispatch();
			}
			else
			{
				changeHairTypeSignal.Dispatch(targetHairType);
			}
			payItemAnimationSignal.Dispatch(false);
		}
	}
}
