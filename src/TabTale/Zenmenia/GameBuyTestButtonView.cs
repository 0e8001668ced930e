/*
 * Each click sets the quantity of GoldRoger_02 to num, giving 2, then 4, 6 and so on.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace TabTale.Zenmenia
{
	public class GameBuyTestButtonView : GameView
	{
		int num = 2;
		[Inject]
		public InventoryStateModel inventoryModel { get; set; }

		public void OnClick()
		{
			inventoryModel.SetQuantity ("GoldRoger_02", num);
			num = num + 2;
		}
	}
}
