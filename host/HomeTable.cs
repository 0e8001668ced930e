// The Home scene: face design, the name popup's owner and the role choice; the face item lists.
using System;
using System.Linq;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class SceneTable
	{
		/// <summary>
		/// Each of the four roles gets a Role_ node on the Home canvas.
		/// </summary>
		static readonly GameCharacterTypes[] roles = { GameCharacterTypes.Ada, GameCharacterTypes.Bella, GameCharacterTypes.Kelly, GameCharacterTypes.Regina };

		/// <summary>Head and eye models come with their morph.</summary>
		static Type[] ModelComponents(string name)
		{
			// Any model name containing one of the four markers gets a MegaMorph. For example,
			// "x_head_01" gets one and "x_hair_01" gets an empty array.
			return new[] { "_head_", "_eyecolor_", "_eyelash_", "_eyeshadow_" }.Any(name.Contains) ? new[] { typeof(MegaMorph) } : new Type[0];
		}

		static Node[] HomeScene()
		{
			// One tab per DesignFaceStep. Each tab's private selfName is "UIPrefabs/Home_Items_"
			// plus the step, which matches the name HomeItems gives that step's grid, and all tabs
			// share DanceStep.Start. ToList<object> lets mixed items be added later.
			var items = Enum.GetValues(typeof(DesignFaceStep)).Cast<DesignFaceStep>().Select(step =>
				N("Tab_" + step, typeof(Image), typeof(DanceUICategoryView), Set<Image>(i => i.sprite = new Sprite { name = "tab" }),
					Field<DanceUICategoryView>("selfName", g => "UIPrefabs/Home_Items_" + step), Field<DanceUICategoryView>("targetDanceStep", g => DanceStep.Start),
					Set<DanceUICategoryView>(v => v.selectSprite = new Sprite { name = "tab_selected" }))).ToList<object>();
			// The role nodes go after the tabs, each one's view set to its role.
			items.AddRange(roles.Select(r => N("Role_" + r, typeof(Image), typeof(GameHomeCharacterView), Set<GameHomeCharacterView>(v => v.characterType = r))));
			items.AddRange(new object[] {
				typeof(Canvas), "tag:sceneuiroot",
				N("ItemParent"),
				N("NextButton", typeof(Image), typeof(GameCommonNameButtonView)),
				N("characterNameText", typeof(Text)),
				N("designFaceTip", typeof(Image)),
				N("editNameTip", typeof(Image), "inactive"),
				N("RoleNextButton", typeof(Image), typeof(GameRoleDressAndLoadLevelButtonView), Set<GameRoleDressAndLoadLevelButtonView>(v => v.targetSceneId = GameSceneId.Map)),
				N("RoleCamera", typeof(Camera), Set<Transform>(t => t.localPosition = new Vector3(1000, 0, 0))),
				N("HomeScene", typeof(GameHomeSceneManager), typeof(GameRoleSceneManager),
					Set<GameHomeSceneManager>(v =>
					{
						// HomeScene's parent is the Canvas, so each field is found among
						// HomeScene's siblings by name. A renamed sibling makes Find return null,
						// and the lookup then throws.
						Transform tCanvas = v.transform.parent;
						v.nextButton = tCanvas.Find("NextButton").gameObject;
						v.targetUICreateParentTrans = tCanvas.Find("ItemParent");
						v.characterNameText = tCanvas.Find("characterNameText").GetComponent<Text>();
						v.designFaceTip = tCanvas.Find("designFaceTip").gameObject;
						v.editNameTip = tCanvas.Find("editNameTip").gameObject;
					}),
					Set<GameRoleSceneManager>(v => v.mainCamera = v.transform.parent.Find("RoleCamera").GetComponent<Camera>())),
			});
			// Everything sits under a single root Canvas.
			return new[] { N("Canvas", items.ToArray()) };
		}

		/// <summary>A grid of six items of the step, the last one locked.</summary>
		static Node HomeItems(DesignFaceStep step)
		{
			// Six items, numbered 0 to 5, each named "<step>_<index>" and bound to the morph index
			// of the same number. neverLocked is true for i < 5, so only index 5 can be locked.
			var items = Enumerable.Range(0, 6).Select(i => N(step + "_" + i, typeof(Image), typeof(HomeUIItemView),
				Field<HomeUIItemView>("selfName", g => step + "_" + i), Field<HomeUIItemView>("targetStep", g => step), Field<HomeUIItemView>("targetMorphIndex", g => i),
				Set<HomeUIItemView>(v => v.neverLocked = i < 5))).ToArray<object>();
			// The grid is named to match the tabs' selfName, and the GridLayoutGroup comes before
			// the items.
			return N("Home_Items_" + step, N("Grid", new object[] { typeof(GridLayoutGroup) }.Concat(items).ToArray()));
		}
	}
}
