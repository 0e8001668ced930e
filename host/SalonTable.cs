// The hair salon: the six tool steps with their plates, the foam slots, the bug panel and the salon buttons.
// The tools sit beside the manager, not under it, so each registers when its step first shows.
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
		/// Builds the hair salon scene: a manager, the foam slots, and a Tools group with one child
		/// per step, named as in salonTools, of which only the shampoo step starts active. The
		/// manager's setup collects those tool groups in salonTools order and switches on its first
		/// plate. The tools, the buttons and the bug panel reach one another by name from the
		/// Canvas root, so the names here and in the lookups must agree.
		/// </summary>
		static readonly string[] salonTools = { "ShampooTool", "ShowerTool", "DrierTool", "CombTool", "DyeTool", "StyleTool" };

		/// <summary>Foam slots lie where a drag from the screen's corner by 400 pixels to the right passes; the shower's nozzle
		/// reaches them from the next 400 pixels, and the comb's spot lies up and down from the second drag's end.</summary>
		static Node[] FoamSlots()
		{
			// Slot i, for i from 1 to 10, sits at x = -5 + 0.4i, from -4.6 to -1.0 on the line y =
			// -3.84, and starts fully transparent.
			return Enumerable.Range(1, 10).Select(i => N("Foam_Slot_" + i, typeof(Image),
				Set<Image>(im => { im.color = new Color(1, 1, 1, 0); im.transform.localPosition = new Vector3(-5f + 0.4f * i, -3.84f, 0); }))).ToArray();
		}

		static Node Shampoo(string name)
		{
			// FoamParent points at FoamSlots, while the shower's points at the separate Foam
			// object.
			return N(name, typeof(Image), typeof(GameButtonTouchDownUpView), typeof(GameSalonShampooItemView), "sprites=2", AtRest(),
				Set<GameSalonShampooItemView>(v => v.FoamParent = v.transform.root.Find("FoamSlots").gameObject));
		}

		/// <summary>A tool rests at the screen's right, away from the foam.</summary>
		static Action<GameObject> AtRest()
		{
			return g => g.transform.localPosition = new Vector3(4, 2, 0);
		}

		static Node Bug(int index)
		{
			return N("Bug" + index, typeof(Image), typeof(Animation), typeof(GameSalonBugAniView), Set<GameSalonBugAniView>(v =>
			{
				// Bug n shows sprite bug_n, keeps bug_dead_n in targetSpr and plays clip
				// Salon_Bug_0n; for Bug(2) these are bug_2, bug_dead_2 and Salon_Bug_02.
				v.target = v.gameObject;
				v.GetComponent<Image>().sprite = new Sprite { name = "bug_" + index };
				v.targetSpr = new Sprite { name = "bug_dead_" + index };
				v.anim = v.GetComponent<Animation>();
				v.anim.clip = new AnimationClip { name = "Salon_Bug_0" + index };
			}));
		}

		static Node SalonButton(string name, Action<GameSalonButtonView> set)
		{
			return N(name, typeof(Image), typeof(GameSalonButtonView), Set(set));
		}

		static Node[] SalonScene()
		{
			var controller = new RuntimeAnimatorController { name = "SalonController" }.Transition("Any", "IsSmile", "Smile").Transition("Any", "IsMirror01", "Mirror_01")
				.Transition("Any", "IsMirror02", "Mirror_02").Transition("Any", "IsWin", "Win").Transition("Any", "IsStandLook", "Stand_look");
			return new[] {
				N("Camera_UI", typeof(Camera)),
				N("Canvas", typeof(Canvas),
					N("SalonManager", typeof(GameHairSalonSceneManager), "plates=6", Set<GameHairSalonSceneManager>(v =>
					{
						// Each tool is a sibling of the manager, so it is found through the parent
						// Canvas under Tools.
						v.SalonGameObjects = salonTools.Select(n => v.transform.parent.Find("Tools/" + n).gameObject).ToArray();
						// plates=6 makes six plate placeholders; no child carries their names, so
						// each is created inactive, and the first is switched on here.
						v.plates[0].SetActive(true);
						v.targetAnimatorController = controller;
					})),
					N("FoamSlots", FoamSlots()),
					N("Foam"),
					N("Tools",
						N("ShampooTool", Shampoo("Shampoo"), Shampoo("Shampoo2")),
						N("ShowerTool", "inactive",
							N("Shower", typeof(Image), typeof(GameSalonShowerItemView), AtRest(), N("Spray", "inactive", N("Trigger", Set<Transform>(t => t.localPosition = new Vector3(-4, 0, 0)))),
								Set<GameSalonShowerItemView>(v =>
								{
									v.TargetGameObject = v.transform.Find("Spray").gameObject;
									// The trigger sits 4 units left of the spray, which the shower
									// carries at its rest point (4, 2).
									v.Trigger = v.transform.Find("Spray/Trigger").gameObject;
									v.FoamParent = v.transform.root.Find("Foam").gameObject;
								}))),
						N("DrierTool", "inactive"),
						N("CombTool", "inactive",
							N("Spot", typeof(BoxCollider), Set<BoxCollider>(b => { b.size = new Vector3(1, 8, 1); b.transform.localPosition = new Vector3(2.88f, 0, 0); })),
							N("BacteriaComb", typeof(Image), typeof(GameSalonBacteriaVombItemView),
								Set<GameSalonBacteriaVombItemView>(v =>
								{
									// The spot is a 1 by 8 collider placed 2.88 units to the right
									// of the comb tool's origin.
									v.mCollider = v.transform.parent.Find("Spot").gameObject;
									v.BacteriaPanel = v.transform.root.Find("BacteriaPanel").gameObject;
								}))),
						N("DyeTool", "inactive",
							SalonButton("Pink", v => v.targetHairColor = AssetColorType.Color_Pink),
							SalonButton("Purple", v => v.targetHairColor = AssetColorType.Color_Purple)),
						N("StyleTool", "inactive",
							SalonButton("Hair_03", v => v.targetHairType = HairType.Hair_03),
							SalonButton("Hair_04", v => v.targetHairType = HairType.Hair_04))),
					N("BacteriaPanel", typeof(Image), "inactive",
						N("gray", typeof(Image), Set<Image>(i => i.enabled = false)),
						Bug(1), Bug(2), Bug(3), Bug(4),
						N("CloseBugPanel", typeof(Image), typeof(GameSalonCloseBugPanelView))),
					SalonButton("Next", v => v.step = 1),
					SalonButton("Previous", v => v.step = -1),
					N("AnchorBottom"),
					StatesBar(GameSceneId.HairSalon),
					Stars(7, 200),
					LoadButton("MapButton", GameSceneId.Map),
					CrossPromoButton()),
			};
		}
	}
}
