// The store's part of the table: buy buttons per product, the debug buttons, the cover page's
// age gate and privacy button, and the cross-promo button.
using System;
using System.Linq;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class SceneTable
	{
		/// <summary>A buy button for each product, then the store's other buttons.</summary>
		static Node[] StoreButtons(StoreType pType, params Node[] pOthers)
		{
			// Emits one button per GameProductId value, named Buy plus the value's name. Each
			// lambda sets its own product and the given store type. GoStore follows, then pOthers,
			// so close and debug buttons always come after every buy button.
			return Enum.GetValues(typeof(GameProductId)).Cast<GameProductId>()
				.Select(p => ButtonTo<GameBuyButtonView>("Buy" + p, v => v.OnClick(), typeof(GameBuyButtonView),
					Set<GameBuyButtonView>(v => { v.targetProductId = p; v.storeType = pType; }), N("price", typeof(Text))))
				.Concat(new[] { N("GoStore", typeof(Image), typeof(GameCommonNameButtonView)) })
				.Concat(pOthers).ToArray();
		}

		static Node DebugButtons()
		{
			// Four debug controls: two plain buttons with a Text child, and two wired through
			// ButtonTo to their view's OnClick.
			return N("DebugButtons",
				N("GodIAPButton", typeof(Image), typeof(GameBuyGodIAPButtonView), N("Text", typeof(Text))),
				N("GodResetButton", typeof(Image), typeof(GameBuyGodResetButtonView), N("Text", typeof(Text))),
				ButtonTo<GameBuyTestButtonView>("TestButton", v => v.OnClick(), typeof(GameBuyTestButtonView)),
				ButtonTo<GameConfigButtonView>("ConfigButton", v => v.OnClick(), typeof(GameConfigButtonView)));
		}

		/// <summary>The age wheel: an item per age from 1, "--" centred first.</summary>
		static Node AgeGate()
		{
			// minAge 1 starts the wheel at age one. itemPrefab loads the AgeGateItem entry of the
			// prefabs table.
			return N("AgeGate", typeof(TabTale.AppModalView), typeof(GameAgeGateManagerView),
				Set<GameAgeGateManagerView>(v => { v.minAge = 1; v.itemPrefab = Resources.Load<GameObject>("AgeGateItem"); }),
				N("grayBg", typeof(Image)),
				N("scaleParent",
					N("imageBgUI", typeof(Image), typeof(GameAgeGateDragView)),
					N("scrollRect"),
					N("dragRolerTrans"),
					N("AgeGateUp", typeof(Image), typeof(ButtonClick)),
					N("AgeGateDown", typeof(Image), typeof(ButtonClick)),
					N("AgeGateOK", typeof(Image), typeof(ButtonClick)),
					N("AgeGateOK", typeof(Image)),
					N("age_skip", typeof(Image), typeof(ButtonClick))),
				(Action<GameObject>)(g =>
				{
					// The callback is written for the AgeGate object itself: it reads the manager
					// from it and resolves every reference under scaleParent.
					var v = g.GetComponent<GameAgeGateManagerView>();
					var content = g.transform.Find("scaleParent");
					v.scaleParent = content.gameObject;
					v.imageBgUI = content.Find("imageBgUI").gameObject;
					v.scrollRect = content.Find("scrollRect").gameObject;
					v.dragRolerTrans = content.Find("dragRolerTrans");
					// Two children are named AgeGateOK, and Find would return the first. In the
					// listed order, the second-to-last of the eight children is the second
					// AgeGateOK, the one without ButtonClick. Adding or moving a child after it
					// changes which object this picks.
					v.disableOkButton = content.GetChild(content.childCount - 2).gameObject;
				}));
		}

		static Node PrivacyButton()
		{
			// The privacy button's click goes to PrivacySettingsButton.OnClick.
			return ButtonTo<PrivacySettingsButton>("PrivacyButton", v => v.OnClick(), typeof(PrivacySettingsButton));
		}

		static Node CrossPromoButton()
		{
			// The cross-promo button calls ShowCrossPromo rather than an OnClick.
			return ButtonTo<GameCrossPromotionalView>("CrossPromoButton", v => v.ShowCrossPromo(), typeof(GameCrossPromotionalView));
		}
	}
}
