// The map scene and its popups: phone message, rank list, saved shows, rate-us and the name popup.
using System;
using System.Linq;
using System.Reflection;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class SceneTable
	{
		/// <summary>
		/// Eleven venues. Each one gets a map button in MapScene and a build sprite in the phone
		/// popup.
		/// </summary>
		static readonly GameSceneId[] mapVenues = { GameSceneId.Dress, GameSceneId.MakeUp, GameSceneId.Spa, GameSceneId.HairSalon, GameSceneId.Clinic, GameSceneId.Restaurant, GameSceneId.TrainingRoom, GameSceneId.PhotoStudio, GameSceneId.Show, GameSceneId.Home, GameSceneId.Store };

		/// <summary>A serialized field the code declares private, set as the scene would have it.</summary>
		public static Action<GameObject> Field<T>(string name, Func<GameObject, object> value) where T : Component
		{
			// The field is looked up on T, public or not, and the value is computed per object
			// when the action runs. A missing name, or a private field declared only on a base
			// class of T, gives null, and SetValue then throws.
			return g => typeof(T).GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(g.GetComponent<T>(), value(g));
		}

		/// <summary>
		/// One sender sprite per character name, such as "sender_Ada". Each call builds a fresh
		/// array, so the phone button and the popup each get their own.
		/// </summary>
		static PhoneSenderSpriteMap[] Senders()
		{
			return Enum.GetNames(typeof(GameCharacterTypes)).Select(n => new PhoneSenderSpriteMap { name = n, sprite = new Sprite { name = "sender_" + n } }).ToArray();
		}

		static Node[] MapScene()
		{
			// A button per venue, named by its id and loading that scene.
			var venues = mapVenues.Select(id => N(id.ToString(), typeof(Image), typeof(GameLoadLevelMapButtonView), Set<GameLoadLevelMapButtonView>(v => v.targetSceneId = id))).ToList<object>();
			return new[] {
				N("StarBar", typeof(GameMapStarView), Set<GameMapStarView>(v => v.mapStar = Resources.Load<GameObject>("MapStar")),
					N("createPos"), N("targetPos", Set<Transform>(t => t.localPosition = new Vector3(-400, 300, 0)))),
				N("MapScene", typeof(GameImageMapSceneManager), "mapStar=7",
					N("moveParent"), N("videoImage", typeof(RawImage), "inactive"), N("topLeft"), N("imageTopLeft", Set<Transform>(t => t.position = new Vector3(-4, 0, 0))),
					N("Map", N("buttonParent", venues.ToArray()), N("createPos", typeof(Image)),
						N("SpaOpen", typeof(MapSceneLockView), Set<MapSceneLockView>(v => { v.lockType = LockGameObjectType.UI; v.gameProductId = GameProductId.Spa; })),
						N("ClinicHouse", typeof(MapSceneLockView), Set<MapSceneLockView>(v => { v.lockType = LockGameObjectType.Three_DIm; v.gameProductId = GameProductId.Clinic; }),
							N("Roof", typeof(MeshRenderer))),
						N("Fountain", typeof(Image), typeof(GameMapSpriteChangeView), Set<GameMapSpriteChangeView>(v => { v.mPrefix = "Map/fountain_"; v.initIndex = 1; v.maxIndex = 4; v.framesPerSecond = 8; })),
						N("Haute", typeof(MapHauteUVAnimation), N("MeshFirst", typeof(MeshRenderer)), N("MeshSecond", typeof(MeshRenderer))),
						N("SpaWater", typeof(MapSpaUVAnimation), N("spaMeshRenderer", typeof(MeshRenderer))),
						N("DressCode", typeof(TextMesh), typeof(MapDressCodeView)),
						N("DailyTimer", typeof(MapDailyTimer), Set<MapDailyTimer>(v => v.trans = new[] { v.text.transform }), N("text", typeof(TextMesh)))),
					N("archor", typeof(Image), "tag:PhoneMessageParent"),
					N("uiCamera", typeof(Camera),
						N("Canvas - UI", typeof(Image),
							N("PhoneButton", typeof(Image), typeof(UIMessageButtonView), Field<UIMessageButtonView>("SenderSprite", g => Senders()),
								Set<UIMessageButtonView>(v => v.phoneTrans = v.transform),
								N("tipTrans", typeof(Image))),
							N("MessageTip", typeof(Image), typeof(UIMessageTipView), Set<UIMessageTipView>(v => v.tipImage = v.GetComponent<Image>())),
							N("MapBackButtonEvent", typeof(Image), typeof(GameCommonNameButtonView)),
							N("RoleHead", typeof(Image), typeof(GameMapCharacterChooseView),
								Set<GameMapCharacterChooseView>(v => v.roleDatas = Enum.GetValues(typeof(GameCharacterTypes)).Cast<GameCharacterTypes>().Select(r => new RoleHeadData { roleType = r, sprite = new Sprite { name = "head_" + r } }).ToArray())),
							N("RankBadge", typeof(MapNewButtonControl), Set<MapNewButtonControl>(v => v.TargetKey = "RankBar"),
								N("TargetObj", typeof(Image), typeof(MapNewButton))),
							N("playerIcon", typeof(Image)), N("fansText", typeof(Text)), N("rankText", typeof(Text)),
							N("starProcessImage", typeof(Image)), N("starText", typeof(Text)))),
					Set<GameImageMapSceneManager>(v =>
					{
						// The Map node serves as both the finger-gesture transform and the middle
						// transform.
						v.mFingerGestureTrans = v.UIMapMiddleTrans = v.transform.Find("Map");
						v.buttonParent = v.transform.Find("Map/buttonParent");
						v.createPos = v.transform.Find("Map/createPos");
						v.phone = v.transform.Find("uiCamera/Canvas - UI/PhoneButton").gameObject;
						// Each of the five names is both a public field of the manager and a child
						// of the UI canvas. The child's component is fetched by the field's type,
						// so "fansText" gets a Text and "playerIcon" an Image.
						foreach (var f in new[] { "playerIcon", "fansText", "rankText", "starProcessImage", "starText" })
							typeof(GameImageMapSceneManager).GetField(f).SetValue(v, v.transform.Find("uiCamera/Canvas - UI/" + f).GetComponent(typeof(GameImageMapSceneManager).GetField(f).FieldType));
					})),
			};
		}

		/// <summary>
		/// A message with one content item: the scene its button leads to, its text key and its
		/// button labels.
		/// </summary>
		static PhoneMsgContent Msg(PhoneMsgType type, Transform layout, GameSceneId target, string key, params string[] buttons)
		{
			return new PhoneMsgContent { type = type, trans = layout, content = new[] { new PhoneContentItem { btnSceneId = target, contentLocalization = key, btnLocalization = buttons } } };
		}

		/// <summary>
		/// The button named by its status, such as "Go", sits inside a wrapper named "GoSlot" and
		/// carries a text child.
		/// </summary>
		static Node PhoneButton(string name, PhoneMessageCloseStatus status)
		{
			return N(name + "Slot", N(name, typeof(Image), typeof(GamePhoneMessageButtonView), Set<GamePhoneMessageButtonView>(v => v.btnStatus = status), N("classbtntext", typeof(Text))));
		}

		/// <summary>A message layout: its text, then its buttons in the order of the labels a message gives.</summary>
		static Node PhoneLayout(string name, PhoneMessageCloseStatus[] buttons, params Node[] extra)
		{
			// Layouts start inactive. The status buttons follow in the order given, and any extra
			// nodes come last.
			var items = new object[] { "inactive", N("classcontenttext", typeof(Text)) }.Concat(buttons.Select(b => PhoneButton(b.ToString(), b)));
			return N(name, items.Concat(extra).ToArray());
		}

		static Node PhoneMessagePopup()
		{
			// The popup's grayBg image catches rays, which keeps the pointer off anything outside
			// the popup while it is open.
			return N("MobileMessagePopup", typeof(Image), typeof(GamePhoneMessageAutoCountoller), "m_head=1",
				N("grayBg", typeof(Image)), N("messageParent", N("designername", typeof(Text)),
					PhoneLayout("Note", new[] { PhoneMessageCloseStatus.Close }),
					PhoneLayout("Invite", new[] { PhoneMessageCloseStatus.Go, PhoneMessageCloseStatus.Close, PhoneMessageCloseStatus.Later }, N("Timer", typeof(Text), typeof(GamePhoneMessageTimerView), Set<GamePhoneMessageTimerView>(v => v.text = v.GetComponent<Text>())),
						N("Master", typeof(Text), typeof(GamePhonePropertyTextView)),
						N("Deputy", typeof(Text), typeof(GamePhonePropertyTextView), Set<GamePhonePropertyTextView>(v => v.isMaster = false))),
					PhoneLayout("RankFirst", new[] { PhoneMessageCloseStatus.Go, PhoneMessageCloseStatus.Close }, N("PhoneRankTextOne", typeof(Text))),
					PhoneLayout("Rank", new[] { PhoneMessageCloseStatus.Go, PhoneMessageCloseStatus.Close }, N("PhoneRankText", typeof(Text)))),
				Field<GamePhoneMessageAutoCountoller>("SenderSprite", g => Senders()),
				Field<GamePhoneMessageAutoCountoller>("BuildSprites", g => mapVenues.Select(id => new MapBulidSpriteMap { id = id, sprite = new Sprite { name = "build_" + id } }).ToArray()),
				Set<GamePhoneMessageAutoCountoller>(v =>
				{
					// All four layouts are found under messageParent by name, in the order Note,
					// Invite, RankFirst, Rank.
					Func<string, Transform> layout = n => v.transform.Find("messageParent/" + n);
					v.messageParent = v.transform.Find("messageParent").gameObject;
					v.contentTransform = new[] { layout("Note"), layout("Invite"), layout("RankFirst"), layout("Rank") };
					// Each message type picks a layout, a target scene, a text key and labels; for
					// example, EndDress labels go, close and later, matching Invite's Go, Close
					// and Later buttons. EndMakeUp holds two content items, one for Spa and one
					// for CoverShoot. It takes content[0] from each of two Msg calls, so their
					// null layouts are dropped, and only the outer Invite layout is used.
					v.content = new[] {
						Msg(PhoneMsgType.FirstPlay, layout("Note"), GameSceneId.Map, "0.1", "close"),
						Msg(PhoneMsgType.FirstPlayNext, layout("Invite"), GameSceneId.Dress, "0.2", "go", "close"),
						Msg(PhoneMsgType.FirstPlayNextTwo, layout("Invite"), GameSceneId.Show, "0.3", "go", "close"),
						Msg(PhoneMsgType.FirstHomeFinish, layout("Invite"), GameSceneId.Home, "0.4", "go", "close"),
						Msg(PhoneMsgType.FirstMainFinish, layout("Invite"), GameSceneId.Spa, "2.9", "go", "close"),
						Msg(PhoneMsgType.EndDress, layout("Invite"), GameSceneId.MakeUp, "3.2", "go", "close", "later"),
						new PhoneMsgContent { type = PhoneMsgType.EndMakeUp, trans = layout("Invite"), content = new[] {
							Msg(PhoneMsgType.EndMakeUp, null, GameSceneId.Spa, "4.7", "go", "close", "later").content[0],
							Msg(PhoneMsgType.EndMakeUp, null, GameSceneId.CoverShoot, "4.8", "go", "close", "later").content[0] } },
						Msg(PhoneMsgType.EndSpa, layout("Invite"), GameSceneId.Show, "7.4", "go", "close", "later"),
						Msg(PhoneMsgType.DailyInviation, layout("Invite"), GameSceneId.Video, "1.3", "go", "close", "later"),
						Msg(PhoneMsgType.StarEnough, layout("Invite"), GameSceneId.Show, "1.2", "go", "close", "later"),
						Msg(PhoneMsgType.ShowRankFirst, layout("RankFirst"), GameSceneId.Rank, "6.4", "go", "close"),
						Msg(PhoneMsgType.ShowRank, layout("Rank"), GameSceneId.Rank, "6.5", "go", "close"),
						Msg(PhoneMsgType.ShowRankDrop, layout("Rank"), GameSceneId.Rank, "5.5", "go", "close"),
						Msg(PhoneMsgType.LoseMain, layout("Invite"), GameSceneId.Dress, "3.1", "go", "close"),
						Msg(PhoneMsgType.VotingResultGood, layout("Note"), GameSceneId.Map, "2.1", "close"),
						Msg(PhoneMsgType.VotingResultNotPerfect, layout("Invite"), GameSceneId.MakeUp, "3.2", "go", "close"),
					};
				}));
		}

		static Node RankBackground()
		{
			// Twenty rows, each with an icon, a name background, a name and a fan count.
			var rows = Enumerable.Range(0, 20).Select(i => N("Row" + i, typeof(Image), typeof(RankItemView),
				N("mPlayerIcon", typeof(Image)), N("mPlayerNameBG", typeof(Image)), N("mPlayerName", typeof(Text)), N("mPlayerFans", typeof(Text)))).ToArray();
			// rankLines finds the same twenty rows by the path "rankGride/Row<i>". Both ranges
			// must stay equal, or a lookup returns null and throws.
			return N("RankBackground", typeof(Image), typeof(AppModalView), typeof(RankPrefabView), typeof(ScrollRect),
				N("rankGride", new object[] { typeof(Image) }.Concat(rows).ToArray()),
				ButtonTo<RankPrefabView>("Close", v => v.prefabViewDisAppear()),
				Set<RankPrefabView>(v => v.rankLines = Enumerable.Range(0, 20).Select(i => v.transform.Find("rankGride/Row" + i).gameObject).ToArray()));
		}

		static Node VideoBackground()
		{
			// Pause and back buttons sit under showTargetParent. hideTargetParent is the grid
			// found by name, and Close shuts the modal.
			return N("VideoBackground", typeof(Image), typeof(AppModalView), typeof(ShowRecordVideoUIPopupView), typeof(ShowRecordVideoManagerView),
				N("showTargetParent", NameButton("VideoPause"), NameButton("VideoBack")),
				Set<ShowRecordVideoManagerView>(v => v.hideTargetParent = v.transform.Find("targetGride").gameObject),
				typeof(ScrollRect), N("targetGride", typeof(Image), typeof(GridLayoutGroup)),
				ButtonTo<AppModalView>("Close", v => v.Close()));
		}

		static Node VideoItem()
		{
			// A saved show entry with a preview, a title, a fan count and a new tag. Play and
			// Delete call the item's own methods.
			return N("ShowRecordVideoItemPrefab", typeof(Image), typeof(ShowRecordVideoItemView),
				N("targetPreviwImage", typeof(RawImage)), N("titleContentText", typeof(Text)), N("fansNumText", typeof(Text)), N("newTagObj", typeof(Image)),
				ButtonTo<ShowRecordVideoItemView>("Play", v => v.PlayTargetVideo()),
				ButtonTo<ShowRecordVideoItemView>("Delete", v => v.DeleteTargetVideo()));
		}

		static Node RateUsPrefab()
		{
			// Each of the three buttons calls the listener method of the same name.
			return N("RateUsPrefab", typeof(Image), typeof(AppModalView), typeof(RateUsEventListener),
				ButtonTo<RateUsEventListener>("Close", v => v.RateUsClose()),
				ButtonTo<RateUsEventListener>("Later", v => v.RateUsLater()),
				ButtonTo<RateUsEventListener>("Now", v => v.RateUsNow()));
		}

		static Node HomeEditNamePrefab()
		{
			// The InputField's placeholder and text are its own child Text and Text. TextEditView
			// edits that same Text and calls ProcessTextChangeEvent on every change, ignoring the
			// new value. OK and Close both only close the modal.
			return N("HomeEditNameUIPrefab", typeof(Image), typeof(AppModalView), typeof(TextEditView),
				N("NameInput", typeof(Text), typeof(InputField), N("Placeholder", typeof(Text)),
					Set<InputField>(f => { f.placeholder = f.transform.Find("Placeholder").GetComponent<Text>(); f.textComponent = f.GetComponent<Text>(); })),
				Set<TextEditView>(v => { v.targetEditText = v.transform.Find("NameInput").GetComponent<Text>(); v.targetEditText.GetComponent<InputField>().onValueChanged.AddListener(s => v.ProcessTextChangeEvent()); }),
				ButtonTo<AppModalView>("HomeEditNameOk", v => v.Close(), typeof(GameCommonNameButtonView)),
				ButtonTo<AppModalView>("HomeEditNameClose", v => v.Close(), typeof(GameCommonNameButtonView)));
		}
	}
}
