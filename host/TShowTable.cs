// The T-Show catwalk: the manager with its paths, cameras and finish panel, the score canvas, the
// three rhythm button prefabs (with their ring clip) and the tutorial and pause popups.
using System.Linq;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// The ring clip of a rhythm button prefab: its curve shrinks the rings from 1.2 to 0 over two
	/// seconds of scaled time, and its closing event calls onButtonShowEnd.
	/// </summary>
	public class TShowRingClip : MonoBehaviour
	{
		/// <summary>
		/// Duration in seconds of scaled time. Update divides by it, so it must be above zero.
		/// </summary>
		public float length = 2f;
		/// <summary>
		/// Seconds accumulated across updates; it only grows.
		/// </summary>
		float mTime;

		void Update()
		{
			// Once the clip has run its full length nothing more happens, which is why
			// onButtonShowEnd is sent only once.
			if (mTime >= length) return;
			// Time.deltaTime follows Time.timeScale, so at a time scale of 0 the rings stop
			// shrinking.
			mTime += Time.deltaTime;
			// Every descendant named Image - Button - BG, the object itself included, is scaled.
			// The double button has one such ring under each half, and both shrink together.
			foreach (var t in GetComponentsInChildren<Transform>().Where(t => t.name == "Image - Button - BG"))
				t.localScale = Vector3.one * 1.2f * Mathf.Max(0, 1 - mTime / length);
			// SendMessage uses the default options, which log an error if no component on this
			// object has onButtonShowEnd.
			if (mTime >= length) SendMessage("onButtonShowEnd");
		}
	}

	public static partial class SceneTable
	{
		/// <summary>
		/// Builds the catwalk character's controller by chaining Transition and Length calls:
		/// error, win and two falls from Any, four T-poses, and walk from Idle.
		/// </summary>
		static RuntimeAnimatorController TShowController()
		{
			var c = new RuntimeAnimatorController { name = "TShowController" }
				.Transition("Any", "error", "Error").Transition("Any", "win", "Win").Length("Win", 2f)
				.Transition("Any", "Fall=1", "Fall1").Transition("Any", "Fall=2", "Fall2");
			// Adds TPose1 to TPose4, each entered from Any on TPose=i and given length 4.
			for (int i = 1; i <= 4; i++) c.Transition("Any", "TPose=" + i, "TPose" + i).Length("TPose" + i, 4f);
			return c.Transition("Idle", "walk", "Walk");
		}

		static Node TShowPath(string name, params float[] xz)
		{
			// Reads xz as x,z pairs and makes one child per pair at y 0, named name plus its
			// index. An odd trailing value is dropped by the integer division; six values give
			// children name0 to name2. Each setter captures its own i from Select.
			return N(name, Enumerable.Range(0, xz.Length / 2).Select(i => (object)N(name + i, Set<Transform>(t => t.localPosition = new Vector3(xz[2 * i], 0, xz[2 * i + 1])))).ToArray());
		}

		static Node[] TShowScene()
		{
			// Each path starts where the one before ends: enter ends at (0, 0), paragraph 1 at (0,
			// 0.36), paragraph 2 at (0.18, 0.18) and paragraph 3 at (0.18, 0.54).
			var pathNames = new[] { "mCharacterEnterPaths", "mCharacterParagraph1Paths", "mCharacterParagraph2Paths", "mCharacterParagraph3Paths", "mCharacterParagraph4Paths" };
			// Eight camera anchors, each tagged with its own name and all placed at the same local
			// position (0, 0.1, -0.3).
			var anchors = new[] { "TShowCameraPos", "TShowCameraFous", "TShowCameraWalkPos", "TShowCameraWalkFous", "TShowCameraErrorPos", "TShowCameraErrorFous", "TShowCameraWinPos", "TShowCameraWinFous" };
			// The score canvas. The manager's setter below finds TShow_Pause, Button_Home,
			// FinishPanel and Score in it by these names. Pause and the finish OK button report or
			// load through their views, and OK returns to the map.
			var canvas = N("Canvas_TShow", typeof(Canvas),
				N("ScoreBar", typeof(Image), typeof(TShowScoreBarView), Set<Image>(i => i.sprite = new Sprite { name = "score_bar" })),
				N("Score", typeof(Text), typeof(Animation), typeof(TShowScoreView)),
				N("DanceButtonPos", "tag:DanceButtonPos"),
				IdButton("TShow_Pause", GameButtonID.TShow_Pause, typeof(GameButtonFlurryView),
					Set<GameButtonFlurryView>(v => { v.sceneId = GameSceneId.Show; v.eventName = "TShow_Pause"; v.parameterNams = new string[0]; v.parameterValues = new string[0]; })),
				LoadButton("Button_Home", GameSceneId.Map),
				N("FinishPanel", "inactive",
					N("Verdict", typeof(Text), typeof(TShowDesignerEvaluateView)),
					IdButton("TShow_Finish_OK", GameButtonID.TShow_Finish_OK, typeof(GameLoadLevelButtonView), Set<GameLoadLevelButtonView>(v => v.targetSceneId = GameSceneId.Map))));
			// mCameraWalkAni receives four six-second clips, walk001 to walk004.
			var items = new object[] {
				typeof(GameTShowSceneManager), "mCameraPosAni=4", canvas,
				N("CameraAnchors", anchors.Select(a => (object)N(a, "tag:" + a, Set<Transform>(t => t.localPosition = new Vector3(0, 0.1f, -0.3f)))).ToArray()),
				N("mCameraEffect", typeof(ParticleSystem)),
				N("mCameraWalkAni", typeof(Animation), Set<Animation>(a => { for (int i = 1; i <= 4; i++) a.AddClip(new AnimationClip { name = "walk00" + i, length = 6f }, "walk00" + i); })),
				TShowPath(pathNames[0], 0, -0.3f, 0, 0),
				TShowPath(pathNames[1], 0, 0, 0, 0.36f),
				TShowPath(pathNames[2], 0, 0.36f, 0.18f, 0.36f, 0.18f, 0.18f),
				TShowPath(pathNames[3], 0.18f, 0.18f, 0.18f, 0.54f),
				TShowPath(pathNames[4], 0.18f, 0.54f, 0, 0.54f, 0, 0.36f),
				Set<GameTShowSceneManager>(v =>
				{
					var ui = v.transform.Find("Canvas_TShow");
					v.mCharacterAnimatorController = TShowController();
					// Enumerating a Transform yields its direct children in sibling order, so each
					// array lists the path's points as TShowPath made them.
					v.mCharacterEnterPaths = v.transform.Find(pathNames[0]).Cast<Transform>().ToArray();
					v.mCharacterParagraph1Paths = v.transform.Find(pathNames[1]).Cast<Transform>().ToArray();
					v.mCharacterParagraph2Paths = v.transform.Find(pathNames[2]).Cast<Transform>().ToArray();
					v.mCharacterParagraph3Paths = v.transform.Find(pathNames[3]).Cast<Transform>().ToArray();
					v.mCharacterParagraph4Paths = v.transform.Find(pathNames[4]).Cast<Transform>().ToArray();
					v.mPauseBtn = ui.Find("TShow_Pause").gameObject;
					v.mHomeBtn = ui.Find("Button_Home").gameObject;
					v.mFinishObj = ui.Find("FinishPanel").gameObject;
					v.ScoreObj = ui.Find("Score").gameObject;
					// These three Resources paths are the TShow dance-button entries of the
					// prefabs table.
					v.mDanceButtonPrefab = Resources.Load<GameObject>("TShow/DanceButton");
					v.mDanceDobbleButtonPrefab = Resources.Load<GameObject>("TShow/DanceDoubleButton");
					v.mDanceCameraButtonPrefab = Resources.Load<GameObject>("TShow/DanceCameraButton");
				}),
			};
			// Appends four camera animation children, mCameraPosAni0 to mCameraPosAni3, each
			// holding a Camera001 and a Camera001.Target.
			return new[] { N("TShow", items.Concat(Enumerable.Range(0, 4).Select(i => (object)N("mCameraPosAni" + i, typeof(Animation), N("Camera001"), N("Camera001.Target")))).ToArray()) };
		}

		static object[] DanceEffects(string suffix)
		{
			// Each call yields six effect nodes: four score images, mTralling and mBoom, each name
			// followed by suffix. The double button calls it with 0 and 1, giving one set per
			// half.
			return new[] { "mScorePerfect", "mScoreGood", "mScoreCool", "mScoreMiss" }.Select(e => (object)N(e + suffix, typeof(Image), typeof(Animation), "inactive"))
				.Concat(new object[] { N("mTralling" + suffix, typeof(ParticleSystem)), N("mBoom" + suffix, typeof(ParticleSystem)) }).ToArray();
		}

		static Node DanceButtonPrefab<T>(string name, string button, System.Action<T, GameObject> setButton) where T : Component
		{
			// setButton receives the component of type T and the button child's GameObject. Find
			// with a plain name searches only direct children, which is where the button node
			// sits.
			return N(name, new object[] { typeof(T), typeof(TShowRingClip), N("Image - Button - BG", typeof(Image)), N(button, typeof(Image), typeof(CanvasGroup)),
				Set<T>(v => setButton(v, v.transform.Find(button).gameObject)) }.Concat(DanceEffects("")).ToArray());
		}

		static Node DanceDoubleButtonPrefab()
		{
			return N("DanceDoubleButton", new object[] { typeof(DanceSceneDoubleButton), typeof(TShowRingClip), "mScorePerfect=2", "mScoreGood=2", "mScoreCool=2", "mScoreMiss=2", "mTralling=2", "mBoom=2",
				N("Obj - Button - Dance - DoubleClick1", N("Image - Button - BG", typeof(Image)), N("Button_Dance1", typeof(Image), typeof(CanvasGroup))),
				N("Obj - Button - Dance - DoubleClick2", N("Image - Button - BG", typeof(Image)), N("Button_Dance2", typeof(Image), typeof(CanvasGroup))),
				N("Obj - Flash", typeof(Image)),
				Set<DanceSceneDoubleButton>(v =>
				{
					// Both halves are reached by path through their holder objects, because each
					// Button_Dance sits one level down.
					v.mButton1Obj = v.transform.Find("Obj - Button - Dance - DoubleClick1/Button_Dance1").gameObject;
					v.mButton2Obj = v.transform.Find("Obj - Button - Dance - DoubleClick2/Button_Dance2").gameObject;
				}) }.Concat(DanceEffects("0")).Concat(DanceEffects("1")).ToArray());
		}

		static Node TShowTuritalPrefab()
		{
			// The tutorial's OK button closes its popup through ClosesPopup.
			return N("TShow_Turital_Prefab", N("grayBg", typeof(Image)), N("Tip", typeof(Image)), IdButton("TShow_Turital_OK", GameButtonID.TShow_Turital_OK, ClosesPopup));
		}

		static Node TShowPausePrefab()
		{
			// Continue only closes the popup, while Map loads the map scene.
			return N("TShow_Pause_Prefab", N("grayBg", typeof(Image)), IdButton("TShow_Pause_Continue", GameButtonID.TShow_Pause_Continue, ClosesPopup),
				IdButton("TShow_Pause_Map", GameButtonID.TShow_Pause_Map, typeof(GameLoadLevelButtonView), Set<GameLoadLevelButtonView>(v => v.targetSceneId = GameSceneId.Map)));
		}
	}
}
