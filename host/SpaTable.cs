// The spa scene: the manager with the nozzle and the two tool particles, the tabs, the plate that
// holds the open category's tools, the drag parent, the tool tip, coins; and the plates themselves.
using System.Linq;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class SceneTable
	{
		/// <summary>
		/// Nine spa texture names, kept in a fixed order.
		/// </summary>
		static readonly string[] spaTextures = { "pimple_001", "pimple_002", "pimple_003", "cleanser_002", "mask_004", "noseStrip_001", "steam_001", "pouch_001", "concealer" };

		/// <summary>
		/// Builds the spa's root nodes: two cameras, then the Spa object with the nozzle, two
		/// particle objects and the Canvas. The manager's setter at the end looks up nozzle and
		/// Canvas/Grid_Categories by these names, so renaming either child means changing that
		/// setter too.
		/// </summary>
		static Node[] SpaScene()
		{
			// Each nozzle mask is a 64 by 64 white texture from White. The Canvas gets a local
			// scale of 0.01 from the Transform setter listed among its items, and the drag
			// parent's Image starts disabled.
			return new[] {
				N("Camera_UI", typeof(Camera), "tag:UICamera"),
				N("Camera_Particle", typeof(Camera), "tag:Camera_Particel"),
				N("Spa", typeof(GameSpaSceneManager),
					N("nozzle", typeof(BoxCollider), typeof(GameSpaNozzleItemView), N("waterParticle", typeof(ParticleSystem), typeof(AudioSource)),
						Set<GameSpaNozzleItemView>(v => { v.brushMask = White("brushMask"); v.eraseMask = White("eraseMask"); v.cleanserEraseCanvasMask = White("cleanserEraseCanvasMask"); v.maskEraseCanvasMask = White("maskEraseCanvasMask"); })),
					N("particle_spa_perfume", typeof(ParticleSystem), typeof(AudioSource)),
					N("particle_spa_steam", typeof(ParticleSystem), typeof(AudioSource)),
					N("Canvas", typeof(Canvas),
						N("Grid_Categories"),
						N("Plate", typeof(GameSpaPlateView)),
						N("Spa_ToolsDragParent", typeof(Image), Set<Image>(i => i.enabled = false)),
						N("ToolTips", typeof(GameToolTipView), N("Spa_Nosestrip", typeof(Image))),
						N("AnchorBottom"),
						Stars(5, 200),
						Set<Transform>(t => t.localScale = Vector3.one * 0.01f)),
					Set<GameSpaSceneManager>(v => { v.nozzle = v.transform.Find("nozzle").gameObject; v.targetCategoryGridObj = v.transform.Find("Canvas/Grid_Categories").gameObject; })),
			};
		}

		/// <summary>
		/// Wraps a spa tool: every tool gets an Image, a CanvasGroup, its view type and a local
		/// position, followed by the caller's items.
		/// </summary>
		static Node SpaTool(string name, System.Type view, Vector3 pos, params object[] items)
		{
			// Concat keeps the fixed items first and appends the caller's setters and children
			// after them.
			return N(name, new object[] { typeof(Image), typeof(CanvasGroup), view, Set<Transform>(t => t.localPosition = pos) }.Concat(items).ToArray());
		}

		static Node SpaDropPlate()
		{
			// Two cucumber tools sit 150 units apart on one row (x -300 and -150, y -250), and
			// both target the Spa_Mask category.
			return N("Plate_Mask",
				SpaTool("Cucumber1", typeof(GameSpaDropItemView), new Vector3(-300, -250, 0), Set<GameSpaDropItemView>(v => v.targetCategoryType = AssetCategoryType.Spa_Mask)),
				SpaTool("Cucumber2", typeof(GameSpaDropItemView), new Vector3(-150, -250, 0), Set<GameSpaDropItemView>(v => v.targetCategoryType = AssetCategoryType.Spa_Mask)));
		}

		static Node SpaNoseStripPlate()
		{
			// The nose strip sits one level down, inside Slot, with its own NoseStripImage child.
			// Its put position is 100 units above the origin.
			return N("Plate_Nosestrip", N("Slot",
				SpaTool("NoseStrip", typeof(GameSpaDropPaintItemView), new Vector3(-200, -250, 0), N("NoseStripImage", typeof(Image)),
					Set<GameSpaDropPaintItemView>(v => { v.targetCategoryType = AssetCategoryType.Spa_Nosestrip; v.targetPutPos = new Vector3(0, 100, 0); }))));
		}

		static Node SpaDragPlate(string plate, string name, AssetCategoryType type)
		{
			// Steam and perfume share this shape. The setter finds Bar by name among the tool's
			// direct children, so Bar must stay directly under the tool. The particle effect is
			// left null.
			return N(plate,
				SpaTool(name, typeof(GameSpaDragItemView), new Vector3(-200, -250, 0), N("Bar", typeof(Image), Set<Image>(i => i.sprite = new Sprite { name = "bar" })),
					Set<GameSpaDragItemView>(v => { v.targetCategoryType = type; v.processBarImage = v.transform.Find("Bar").GetComponent<Image>(); v.targetParticleEffect = null; })));
		}
	}
}
