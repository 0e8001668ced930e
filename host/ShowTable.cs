// The theatre: the Show scene (stage, design panels, effects, voting player, test stage), its
// popups and menus, and the props and assets the show and its saved-show player load.
using System;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
	public static partial class SceneTable
	{
		/// <summary>
		/// Builds the theatre: the Show scene, its three result popups, menus of design items, and
		/// the props and assets registered by path. Stage slots, effect groups, dance slots and
		/// moves are generated from the name arrays here and from index ranges. Links between
		/// objects are resolved in setup steps by path from a view's own transform, which works
		/// because setup runs only after the whole tree and its placeholders exist. InstallShow
		/// registers props named as a stage category with 1 to 5 appended, the same names StageSlot
		/// places as each slot's first prop.
		/// </summary>
		static readonly string[] stageCategories = { "opera_stage_floor_0", "opera_stage_background_0", "opera_stage_curtain_0", "Light_scene_0", "opera_stage_music_0" };
		static readonly string[] particleEffects = { "Particle_bubble_01", "Particle_butterfly_01", "Particle_flower_01", "Particle_hart_base_01" };
		static readonly string[] characterEffects = { "Character_Effect_1", "Character_Effect_2", "Character_Effect_3" };
		static readonly string[] lightEffects = { "Light_Effect_1", "Light_Effect_2", "Light_Effect_3" };
		static readonly string[] viewerEffects = { "Viewer_Effect_1", "Viewer_Effect_2" };

		/// <summary>A button that sends its name.</summary>
		static Node NameButton(string name, params object[] items)
		{
			return N(name, new object[] { typeof(Image), typeof(Button), typeof(GameCommonNameButtonView) }.Concat(items).ToArray());
		}

		static Node Prop(string name)
		{
			// Curtain props carry an Animator on a child named curtain, and music props a
			// 60-second clip named after the prop; every other prop is an empty object.
			if (name.Contains("curtain")) return N(name, N("curtain", typeof(Animator)));
			if (name.Contains("music")) return N(name, typeof(AudioSource), Set<AudioSource>(a => a.clip = new AudioClip { name = name, length = 60 }));
			return N(name);
		}

		static Node StageSlot(string name, string category, string prop)
		{
			// If targetModelObj was empty, FillFields has already given it a placeholder child.
			// That child is destroyed and the field pointed at child 0, the prop, which Create
			// added before any placeholder.
			return N(name, typeof(DesignStageModelView), Prop(prop),
				Field<DesignStageModelView>("targetDanceStep", g => DanceStep.DesignStage), Field<DesignStageModelView>("selfCategoryName", g => category),
				Set<DesignStageModelView>(v => { UnityEngine.Object.DestroyImmediate(v.targetModelObj); v.targetModelObj = v.transform.GetChild(0).gameObject; }));
		}

		/// <summary>The effects the play panel (or a saved show) fires by name; the audio ones sit three levels under the stage.</summary>
		static Node[] Effects()
		{
			var particles = particleEffects.Select(n => (object)N(n, typeof(PlayDanceParticleEffectView), N("particles", typeof(ParticleSystem)), Field<PlayDanceParticleEffectView>("targetDanceStep", g => DanceStep.PlayDance)));
			// Character effects are particle effects that also follow the object named Bip001.
			var characters = characterEffects.Select(n => (object)N(n, typeof(PlayDanceParticleEffectView), N("particles", typeof(ParticleSystem)), Field<PlayDanceParticleEffectView>("targetDanceStep", g => DanceStep.PlayDance),
				Field<PlayDanceParticleEffectView>("targetFollowName", g => "Bip001"), Set<PlayDanceParticleEffectView>(v => v.isFollowPlayer = true)));
			var lights = lightEffects.Select(n => (object)N(n, typeof(PlayDanceShadowEffectView), Field<PlayDanceShadowEffectView>("targetDanceStep", g => DanceStep.PlayDance),
				Field<PlayDanceShadowEffectView>("targetFollowName", g => "Bip001"), Set<PlayDanceShadowEffectView>(v => v.isFollowPlayer = true)));
			var viewers = viewerEffects.Select(n => (object)N(n, typeof(PlayDanceAudioEffectView), Field<PlayDanceAudioEffectView>("targetDanceStep", g => DanceStep.PlayDance),
				N("audio", typeof(AudioSource), Set<AudioSource>(a => a.clip = new AudioClip { name = n, length = 3 }))));
			return new[] {
				N("Particles", particles.ToArray()), N("Characters", characters.ToArray()), N("Lights", lights.ToArray()), N("Viewers", viewers.ToArray()),
				N("Roses", typeof(ShowDropRoseView), Set<ShowDropRoseView>(v => v.rosePrefab = Resources.Load<GameObject>("Show/Rose"))),
			};
		}

		static Node Menu(string name, DanceStep step, IEnumerable<string> items, bool autoClose)
		{
			// Each name becomes an item view bound to the menu's step, all under one Grid child.
			var root = new List<object> { typeof(Image), N("Grid", items.Select(n => (object)N(n, typeof(Image), typeof(DesignDanceItemView), Set<DesignDanceItemView>(v => v.targetDanceStep = step))).ToArray()) };
			// Auto-closing menus also get a view that destroys the menu itself, with a 5-second
			// delay and a target 80 units to the right.
			if (autoClose) root.AddRange(new object[] { typeof(AutoDestoryUIView), Set<AutoDestoryUIView>(v => { v.targetDanceStep = step; v.delayTime = 5; v.toPos = Vector3.right * 80; v.targetDestoryObj = v.gameObject; }) });
			return N(name, root.ToArray());
		}

		/// <summary>
		/// A 2 by 2 texture named as given, wrapped whole in a sprite pivoted at its centre.
		/// </summary>
		static Sprite Icon(string name) { return Sprite.Create(new Texture2D(2, 2) { name = name }, new Rect(0, 0, 2, 2), Vector2.one * 0.5f); }

		/// <summary>Move n: 0 is the tutorial's first, 0-5 are free, the rest need a dance product; 3, 7 and 9 are advanced.</summary>
		static Node Move(int n)
		{
			// Names are padded to two digits; Move(7), for example, is Move_07 with icon move_07
			// and animation index 7, advanced and not never-locked.
			return N("Move_" + n.ToString("00"), typeof(Image), typeof(DesignDanceSkillItemView),
				N("targetMoveObj", typeof(Image)), N("selectEffectObj", typeof(Image)),
				Set<Image>(i => i.sprite = Icon("move_" + n.ToString("00"))),
				Field<DesignDanceSkillItemView>("isAdvanced", g => n == 3 || n == 7 || n == 9),
				Set<DesignDanceSkillItemView>(v => { v.targetAnimIndex = n; v.isFirstSkill = n == 0; v.neverLocked = n < 6; }));
		}

		static Node Tab(string name, string menu)
		{
			// The tab carries its menu's prefab path as selfName, and its selected look is a
			// sprite named after the tab with _selected added.
			return N(name, typeof(Image), typeof(DanceUICategoryView), Set<Image>(i => i.sprite = Icon(name)),
				Field<DanceUICategoryView>("selfName", g => menu), Field<DanceUICategoryView>("targetDanceStep", g => DanceStep.PlayDance),
				Set<DanceUICategoryView>(v => v.selectSprite = Icon(name + "_selected")));
		}

		static Node[] ShowScene()
		{
			// Slot i lies at x = 120i - 420, spacing the eight slots evenly from -420 to 420.
			var slots = Enumerable.Range(0, 8).Select(i => (object)N("DanceSlot" + i, typeof(Image), typeof(DesignDanceListItemView), Set<DesignDanceListItemView>(v => v.targetIndex = i),
				Set<Transform>(t => t.localPosition = Vector3.right * (i * 120 - 420))));
			// The manager reads votingStarsParent through its field of that name, which FillFields
			// fills with the child of the same name when it is empty. No root is tagged
			// MainCamera, so BuildScene adds one.
			return new[] {
				N("ShowScene", typeof(GameShowSceneManager),
					N("environmentParent",
						StageSlot("Base", "theater_base", "theater_base"),
						StageSlot("Floor", "floor", "opera_stage_floor_01"),
						StageSlot("Background", "background", "opera_stage_background_01"),
						StageSlot("Curtain", "curtain", "opera_stage_curtain_01"),
						StageSlot("Light", "Light_scene", "Light_scene_01"),
						StageSlot("Music", "music", "opera_stage_music_01"),
						N("Effects", Effects())),
					N("cameraAnimParent", N("CameraAnim", typeof(Animator), N("camera"), N("cameratarget"))),
					N("animPlayProcessUI", Enumerable.Range(0, 8).Select(i => (object)N("Progress" + i, typeof(Image))).ToArray()),
					N("designDacneAudio", typeof(AudioSource)),
					N("votingJudgeUIParent", N("TimerTitle", N("Title", typeof(Text))), N("Timer", N("TimerBg"), N("TimerText", typeof(Text)))),
					N("votingStarsParent", Enumerable.Range(0, 5).Select(i => (object)NameButton("VotingStar" + i, N("Fill"))).Concat(new object[] { NameButton("VotingStarFinished") }).ToArray()),
					Set<GameShowSceneManager>(v =>
					{
						v.initDanceStep = DanceStep.Start;
						v.targetAnimController = Resources.Load<RuntimeAnimatorController>("Show/ShowAnimController");
						v.curCurtainParent = v.transform.Find("environmentParent/Curtain").gameObject;
						v.curMusicParent = v.transform.Find("environmentParent/Music").gameObject;
						// The first five children are the stars; VotingStarFinished, added sixth,
						// is left out here and taken by name below.
						v.votingStars = Enumerable.Range(0, 5).Select(i => v.votingStarsParent.transform.GetChild(i).gameObject).ToArray();
						v.votingFinishedButton = v.votingStarsParent.transform.Find("VotingStarFinished").gameObject;
					})),
				N("Camera_UI", typeof(Camera), N("Canvas", typeof(Canvas), typeof(CanvasScaler), typeof(Image), Set<RectTransform>(r => { r.sizeDelta = new Vector2(1366, 768); r.localScale = Vector3.one * 0.01f; }),
					N("DesignStagePanel", typeof(DesignStageManagerView),
						NameButton("ShowBackToMap"), NameButton("SwitchToDesignDance"),
						Set<DesignStageManagerView>(v => { v.targetHomeButton = v.transform.Find("ShowBackToMap").gameObject; v.targetNextButton = v.transform.Find("SwitchToDesignDance").gameObject; })),
					N("DesignDancePanel", typeof(DesignDanceManagerView),
						N("danceListParent", slots.ToArray()),
						N("skillListParent", N("SkillScroll", typeof(Image), typeof(ScrollRect),
							N("SkillGrid", new object[] { typeof(Image), typeof(GridLayoutGroup) }.Concat(Enumerable.Range(0, 12).Select(i => (object)Move(i))).ToArray()))),
						N("buttonsParent", NameButton("SwitchToDesignStage"), NameButton("SwitchToPlayDance", N("OkLabel", typeof(Image)))),
						Set<DesignDanceManagerView>(v => v.designDanceOkButton = v.transform.Find("buttonsParent/SwitchToPlayDance").gameObject)),
					N("PlayDancePanel", typeof(PlayDanceManagerView),
						Tab("ParticlesTab", "UIPrefabs/Show_Items_Particles"), Tab("CharactersTab", "UIPrefabs/Show_Items_Characters"),
						Tab("LightsTab", "UIPrefabs/Show_Items_Lights"), Tab("ViewersTab", "UIPrefabs/Show_Items_Viewers"),
						NameButton("DancePause"),
						Set<PlayDanceManagerView>(v => v.pauseButtonObj = v.transform.Find("DancePause").gameObject)))),
				N("VotingPlayer", typeof(ShowRecordVideoManagerView), Set<ShowRecordVideoManagerView>(v => v.isTheraterVideo = false)),
				N("TheatreStage", typeof(GameTheatreSceneManager),
					N("charaterAnimation", typeof(Animation), Set<Animation>(a =>
					{
						// Adds the clips dance_002, dance_007, dance_010, dance_011 and dance_012,
						// each 2 seconds long, under their own names.
						foreach (var s in new[] { "02", "07", "10", "11", "12" }) a.AddClip(new AnimationClip { name = "dance_0" + s, length = 2 }, "dance_0" + s);
					}))),
			};
		}

		static Node ShowLimitPopup()
		{
			// The three popups share one view type and differ by the step each sets: Start here,
			// then ViewVideo and ShowFinalScore below.
			return N("ShowEnterLimitUIPrefab", typeof(Image), typeof(ShowFinalUIPopupViw), Set<ShowFinalUIPopupViw>(v => v.targetDanceStep = DanceStep.Start),
				N("grayBg", typeof(Image)), N("needStarText", typeof(Text)), N("percentFillImage", typeof(Image)),
				NameButton("LimitGoScene"), NameButton("LimitGoStore"), NameButton("ShowLimitClose"));
		}

		static Node ShowViewVideoPopup()
		{
			// previewVideoImage is set by path because it sits under Preview, and FillFields looks
			// up children by field name only directly under the root.
			return N("ShowViewVideoUIPrefab", typeof(Image), typeof(ShowFinalUIPopupViw),
				Set<ShowFinalUIPopupViw>(v => { v.targetDanceStep = DanceStep.ViewVideo; v.previewVideoImage = v.transform.Find("Preview/previewVideoImage").GetComponent<RawImage>(); }),
				N("votingFansText", typeof(Text)), N("Preview", N("previewVideoImage", typeof(RawImage), Set<RectTransform>(r => r.sizeDelta = new Vector2(400, 300)))),
				N("tipShieldParent"), NameButton("ViewVideoClose"), NameButton("VotingPlayButton"));
		}

		static Node ShowFinalScorePopup()
		{
			var bars = new[] { "Stage_Score", "Dance_Score", "Effects_Score", "Dressup_Score", "MakeupSalon_Score", "HairSalon_Score" }.Select(n => (object)N(n, typeof(Image), N("Value", typeof(Text))));
			// yellowStars=5 gives five placeholder stars, yellowStars0 to yellowStars4, which the
			// setup then shrinks to zero scale.
			return N("ShowFinalScoreUIPrefab", typeof(Image), typeof(ShowFinalUIPopupViw), "yellowStars=5", Set<ShowFinalUIPopupViw>(v => { v.targetDanceStep = DanceStep.ShowFinalScore; foreach (var star in v.yellowStars) star.transform.localScale = Vector3.zero; }),
				N("scoreTextParent", new object[] { N("Total_Score", typeof(Text)), N("Fans_Score", typeof(Text)) }.Concat(bars).ToArray()),
				N("titleText", typeof(Text)),
				NameButton("ShowFinalScoreClose"), NameButton("ShowFinalScoreNext"),
				N("ShowFinalScoreReplay", typeof(Image), typeof(ShowReplayButtonView), Set<ShowReplayButtonView>(v =>
				{
					v.unityEvents = new UnityEvent();
					// The listener looks for the enclosing modal only when the event fires, so it
					// finds whichever AppModalView holds the popup at that time.
					v.unityEvents.AddListener(() => v.GetComponentInParent<AppModalView>().Close());
				})));
		}

		/// <summary>The props, assets and popups of the theatre, by the path the code loads.</summary>
		static void InstallShow()
		{
			var props = new List<string> { "theater_base" };
			// Five categories with five variants each, plus theater_base, give 26 prefabs, from
			// opera_stage_floor_01 to opera_stage_music_05.
			foreach (var c in stageCategories) for (int i = 1; i <= 5; i++) props.Add(c + i);
			foreach (var p in props) { var name = p; Resources.RegisterPrefab("Show/" + name, () => Build(Prop(name))); }
			// Curtain textures are registered under bare names without the Show/ prefix. The name
			// declared inside the loop keeps each lambda from seeing i after the loop ends, when
			// it is 6.
			for (int i = 1; i <= 5; i++) { var name = "curtain_0" + i; Resources.Register(name, () => new Texture2D(1280, 720) { name = name }); }
			// Entry, Blend Tree and End are each reached from Any on their own Start trigger; only
			// Blend Tree gets a length, 8.
			Resources.Register("Show/ShowAnimController", () => new RuntimeAnimatorController { name = "ShowAnimController" }
				.Transition("Any", "StartEntry", "Entry").Transition("Any", "StartPos", "Blend Tree").Transition("Any", "StartEnd", "End").Length("Blend Tree", 8));
			Resources.Register("Show/MakeupMat", () => new Material { name = "MakeupMat" });
		}
	}
}
