// The clinic scene: the patient's controller and props, eight tools with their dragged objects,
// the sick spots their drags cross, the thermometer and injector gauges, the scene bar, coins,
// gift, bubble and map button.
using System.Linq;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class SceneTable
	{
		/// <summary>Each treatment's bool and state, with the clip where the scene names one.</summary>
		static readonly string[][] clinicStates =
		{
			new[] { "IsSpray", "Spray" },
			new[] { "IsIceBag", "IceBag", "Clinic_fubingdai" },
			new[] { "IsInjection", "Injection", "Clinic_dazhen" },
			new[] { "IsEatPill", "Pill" },
			new[] { "IsStethoscope", "Stethoscope" },
			new[] { "IsThermometer", "Thermometer" },
			new[] { "IsSmile", "Smile" },
			new[] { "IsLook", "Stand_Look", "Clinic_daiji02" },
			new[] { "IsWin", "Win", "Clinic_shengli" },
		};

		/// <summary>
		/// Builds the clinic's animator controller from clinicStates: each row adds a transition
		/// from "Any" keyed by its bool, then a clip and a length of 2 seconds for its state. A row
		/// without a third entry reuses the state's name as the clip, so {"IsSpray","Spray"} plays
		/// clip "Spray", while {"IsIceBag","IceBag","Clinic_fubingdai"} plays "Clinic_fubingdai".
		/// </summary>
		static RuntimeAnimatorController ClinicController()
		{
			var c = new RuntimeAnimatorController { name = "ClinicController" };
			foreach (var s in clinicStates)
				c.Transition("Any", s[0], s[1]).Clip(s[1], s.Length > 2 ? s[2] : s[1]).Length(s[1], 2f);
			// Win is set to 4 seconds only after the loop has given it 2, so this call has to stay
			// after the loop or its value would be overwritten.
			return c.Length("Win", 4f);
		}

		/// <summary>Places on the canvas, in pixels from the screen's centre: the tools' tray and each tool's spots, clear of the patient's collider around the centre.</summary>
		public static Vector3 ClinicToolPlace(GameClinicItemId pId) { return new Vector3(-350 + (int)pId * 100, -330, 0); }

		/// <summary>
		/// Spray and Corron get three spots side by side. Range(-1, 3) yields -1, 0 and 1, which
		/// puts the spots at x = -240, 0 and 240, at y 220 for Spray and 110 for Corron.
		/// </summary>
		public static Vector3[] ClinicSpotPlaces(GameClinicItemId pId)
		{
			if (pId == GameClinicItemId.Spray || pId == GameClinicItemId.Corron)
				return Enumerable.Range(-1, 3).Select(i => new Vector3(i * 240, pId == GameClinicItemId.Spray ? 220 : 110, 0)).ToArray();
			// Every other tool gets one spot 50 px to the right of its tray place and 130 px above
			// it. For an id of value 3, the tool sits at (-50, -330) and its spot at (0, -200).
			return new[] { new Vector3(-300 + (int)pId * 100, -200, 0) };
		}

		/// <summary>
		/// A fill gauge whose image starts at the fill `from`, while its GameScaleView is given
		/// `from`, `to` and a speed of 0.5. The sprite is named after the gauge.
		/// </summary>
		static Node ClinicGauge(string name, float from, float to)
		{
			return N(name, typeof(Image), typeof(GameScaleView), Set<Image>(i => { i.sprite = new Sprite { name = name }; i.fillAmount = from; }),
				Set<GameScaleView>(v => { v.ValueFrom = from; v.ValueTo = to; v.speed = 0.5f; }));
		}

		/// <summary>
		/// One tool in the tray. Its root is named by the id, and its dragged image starts
		/// inactive. The thermometer gets three gauges, the injector a single gauge that drains
		/// from 1 to 0, and the spray an AudioSource on its dragged object.
		/// </summary>
		static Node ClinicTool(GameClinicItemId id)
		{
			// The view looks up the child "Trriger" by the path "TargetGameObject/Trriger", so
			// renaming either node makes Transform.Find return null, and reading .gameObject on
			// that null then throws.
			var dragged = N("TargetGameObject", typeof(Image), "inactive", Set<Image>(i => i.sprite = new Sprite { name = "tool_" + id.ToString().ToLower() }), N("Trriger"));
			// The three thermometer gauges move from 0.2 to 0.8, from 0 to 1, and from 1 to 0.
			if (id == GameClinicItemId.Termomete)
				dragged.children.AddRange(new[] { ClinicGauge("termomete_01", 0.2f, 0.8f), ClinicGauge("termomete_02", 0f, 1f), ClinicGauge("termomete_03", 1f, 0f) });
			if (id == GameClinicItemId.Injector)
				dragged.children.Add(ClinicGauge("injector_01", 1f, 0f));
			if (id == GameClinicItemId.Spray)
				dragged.components.Add(typeof(AudioSource));
			return N(id.ToString(), typeof(GameClinicSparyView),
				N("selfObj", typeof(Image), Set<Image>(i => i.sprite = new Sprite { name = "tool_" + id.ToString().ToLower() })),
				N("shiledObj", typeof(Image), Set<Image>(i => i.raycastTarget = false)),
				N("mCompleteObj", typeof(Image), "inactive", Set<Image>(i => i.sprite = new Sprite { name = "complete" })),
				dragged,
				Set<Transform>(t => t.localPosition = ClinicToolPlace(id)),
				Set<GameClinicSparyView>(v => { v.itemId = id; v.Trriger = v.transform.Find("TargetGameObject/Trriger").gameObject; v.starParPerfab = Resources.Load<GameObject>("ClinicStarPar"); }));
		}

		/// <summary>
		/// One sick spot per place from ClinicSpotPlaces, named by the id, "Spot" and a count from
		/// 1, as in SpraySpot1 to SpraySpot3. Every spot's timer is set to 0.3.
		/// </summary>
		static Node[] ClinicSpots(GameClinicItemId id)
		{
			// Scar spots get a 240 by 100 collider. At 240 px spacing these boxes meet edge to
			// edge: the middle one spans x from -120 to 120. Other spots get an 80 by 80 box and a
			// SpineObj child with no renderer.
			bool scars = id == GameClinicItemId.Spray || id == GameClinicItemId.Corron;
			// Each spot's mUICamera is the Camera on its transform root. Here that root is
			// Camera_UI, from the bottom of ClinicScene, through Canvas and Spots.
			return ClinicSpotPlaces(id).Select((p, i) => N(id + "Spot" + (i + 1), typeof(GameClinicSickItemView), typeof(BoxCollider),
				N("circleTrans", typeof(Image), "inactive"),
				scars ? N("SpineObj", typeof(MeshRenderer)) : N("SpineObj"),
				Set<Transform>(t => t.localPosition = p),
				Set<BoxCollider>(b => b.size = scars ? new Vector3(240, 100, 1) : new Vector3(80, 80, 1)),
				Set<GameClinicSickItemView>(v => { v.itemId = id; v.time = 0.3f; v.mUICamera = v.transform.root.GetComponent<Camera>(); }))).ToArray();
		}

		static Node[] ClinicScene()
		{
			// Every value of GameClinicItemId gets both its spots and its tool, so a new enum
			// value adds one of each without any other change.
			var ids = System.Enum.GetValues(typeof(GameClinicItemId)).Cast<GameClinicItemId>().ToList();
			// The list mixes the canvas components, nodes and setters. The canvas is scaled to
			// 0.01, and the manager gets the controller built by ClinicController.
			var items = new object[] {
				typeof(Canvas), typeof(GameClinicSceneManager),
				N("CupAnim", typeof(Animation)), N("IceBagAnim", typeof(Animation)), N("TowelAnim", typeof(Animation)), N("PillAnim", typeof(Animation)),
				N("IceBagPar", typeof(ParticleSystem), "inactive"),
				N("Spots", ids.SelectMany(ClinicSpots).ToArray()),
				N("Tools", ids.Select(ClinicTool).ToArray()),
				N("AnchorBottom"),
				StatesBar(GameSceneId.Clinic),
				LoadButton("MapButton", GameSceneId.Map),
				Bubble(GameSceneId.Clinic, GameSceneId.Map, GameSceneId.Restaurant, N("BubbleImage", typeof(Image))),
				Stars(5, 330),
				Set<Transform>(t => t.localScale = Vector3.one * 0.01f),
				Set<GameClinicSceneManager>(v => v.targetAnimatorController = ClinicController()),
			};
			// Camera_UI must stay the root, because each spot reads its camera from the root of
			// its transform.
			return new[] { N("Camera_UI", typeof(Camera), N("Canvas", items)) };
		}
	}
}
