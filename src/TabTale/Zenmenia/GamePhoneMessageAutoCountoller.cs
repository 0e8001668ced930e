/*
 * Runs the automatic phone message popup. On Start it reads the message type from
 * gameData.useCurMsg, styles the texts by object name and sets the sender head. It then picks a
 * random content item for that type, keeps only that item's layout, sets the building sprites and
 * texts, logs which message was shown and pops the panel in. A button's close signal reaches
 * OnCloseBtnClicked, which plays a sound, logs the choice and runs EndMessageEvent; that
 * dispatches the destroy signal with the target scene or None, shrinks the panel and destroys this
 * object. OnRegister and OnUnRegister set and undo the popup status, the close listener, the
 * duration event and the have-message flag.
 */
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class GamePhoneMessageAutoCountoller : GameView
    {
        public GameObject messageParent;

        /// <summary>
        /// Every layout root that may show content; Start destroys all of them except the chosen
        /// item's layout.
        /// </summary>
        public Transform[] contentTransform;
        /// <summary>
        /// Content groups keyed by message type; Start uses the first group whose type equals the
        /// current one.
        /// </summary>
        public PhoneMsgContent[] content;

        [SerializeField]
        private Image[] m_head;
        [SerializeField]
        private PhoneSenderSpriteMap[] SenderSprite;

        /// <summary>
        /// Message type read from gameData in Start; it drives the content choice, the rank text,
        /// drag re-enabling and the destroy signal.
        /// </summary>
        private PhoneMsgType _CurPopupMsgType;

        /// <summary>
        /// Target scene of the chosen item; it keeps its default if no item was chosen and is sent
        /// with the destroy signal when the player goes.
        /// </summary>
        private GameSceneId _GameSceneId;

        [SerializeField]
        private MapBulidSpriteMap[] BuildSprites;


        [Inject]
        public GamePhoneMessageCloseSignal closeSignal { get; set; }

        [Inject]
        public GamePhoneMessageDestorySignal destroySignal { get; set; }

        [Inject]
        public GameMainController mainCtrl { get; set; }

        [Inject]
        public GameData gameData { get; set; }
        [Inject]
        public SoundManager soundManager { get; set; }
        [Inject]
        public GamePluginManager pluginMgr { get; set; }
        [Inject]
        public HaveMessageNowSignal haveMessageNowSignal { get; set; }
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [SerializeField]
        private Image m_BuildSprite;
        [SerializeField]
        private Image m_BuildSprite1;


        /// <summary>
        /// Sets up the state that OnUnRegister undoes: drag off, close listener, popup status, the
        /// start of the duration event and the have-message flag set to true.
        /// </summary>
        protected override void OnRegister()
        {
            base.OnRegister();

            mainCtrl.isCanDrag = false;

            closeSignal.AddListener(OnCloseBtnClicked);

            gameData.curMapPopupStatus = GameData.MapPopupStatus.PhoneMessageAuto;


            pluginMgr.LogStartEvent("PhoneMessagePopUp_duration_unlocked");
            haveMessageNowSignal.Dispatch(true);
        }

        protected override void OnUnRegister()
        {
            gameData.curMapPopupStatus = GameData.MapPopupStatus.None;

            closeSignal.RemoveListener(OnCloseBtnClicked);

            haveMessageNowSignal.Dispatch(false);

            pluginMgr.LogEndEvent("PhoneMessagePopUp_duration_unlocked");
            // Unloads assets no longer referenced, once this popup is leaving.
            Resources.UnloadUnusedAssets();

            base.OnUnRegister();
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();

            mainCtrl.isCanDrag = false;

            // The type must be read before SetHead and the content loop, which both depend on it.
            _CurPopupMsgType = gameData.useCurMsg;

            SetStyle();
            SetHead();

            for (int i = 0; i < content.Length; i++)
            {
                if (content[i].type == _CurPopupMsgType)
                {
                    // An empty group leaves the layouts, scene id and flurry key untouched, and
                    // the break below still ends the search.
                    if (content[i].content.Length > 0)
                    {
                        // Integer Random.Range excludes the upper bound, so with 3 items the index
                        // is 0, 1 or 2.
                        int index = Random.Range(0, content[i].content.Length);

                        PhoneContentItem item = content[i].content[index];

                        // An item's own layout overrides its group's layout.
                        Transform layoutTrans = content[i].trans;
                        if (item.trans != null)
                        {
                            layoutTrans = item.trans;
                        }

                        // Layouts are destroyed rather than hidden, so only the chosen one
                        // survives; if layoutTrans is not in contentTransform, every listed layout
                        // is destroyed.
                        foreach (Transform trans in contentTransform)
                        {
                            if (trans != layoutTrans)
                            {
                                GameObject.Destroy(trans.gameObject);
                            }
                            else
                            {
                                trans.gameObject.SetActive(true);
                            }
                        }
                        _GameSceneId = item.btnSceneId;

                        foreach (var buildSprite in BuildSprites)
                        {
                            if (buildSprite.id == _GameSceneId)
                            {
                                if (m_BuildSprite1 != null)
                                {
                                    m_BuildSprite1.sprite = buildSprite.sprite;
                                }

                                if (m_BuildSprite != null)
                                {
                                    m_BuildSprite.sprite = buildSprite.sprite;
                                }

                            }
                        }

                        SetContent(layoutTrans, item);
                        // The raw item key, without the txt_message_ prefix, becomes the flurry
                        // key for every event this popup logs.
                        mFlurryKey = item.contentLocalization;
                    }
                    break;
                }
            }

            // If no item was chosen, the key stays "empty", which matches no case in
            // PhoneFlurryWhichMessage, so nothing is logged.
            Debug.Log(mFlurryKey);
            PhoneFlurryWhichMessage("Phone_Invitation_Message", mFlurryKey);

            // Rank message types write the record model's rank into a text found by object name;
            // ShowRankFirst uses a different object name than ShowRank and ShowRankDrop.
            if (_CurPopupMsgType == PhoneMsgType.ShowRankFirst)
            {
                var showRankFirstObject = GameObject.Find("PhoneRankTextOne");
                showRankFirstObject.GetComponent<Text>().text = recordStateModel.rankValue.ToString();
            }
            if (_CurPopupMsgType == PhoneMsgType.ShowRank)
            {
                var showRankFirstObject = GameObject.Find("PhoneRankText");
                showRankFirstObject.GetComponent<Text>().text = recordStateModel.rankValue.ToString();
            }
            if (_CurPopupMsgType == PhoneMsgType.ShowRankDrop)
            {
                var showRankFirstObject = GameObject.Find("PhoneRankText");
                showRankFirstObject.GetComponent<Text>().text = recordStateModel.rankValue.ToString();
            }

            // Starts at zero scale and grows to full size over half a second; easeOutBack
            // overshoots slightly before settling.
            messageParent.transform.localScale = Vector3.zero;
            LeanTween.scale(messageParent, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
        }

        /// <summary>
        /// Removing the listener first makes the popup react to only one close; a second dispatch
        /// no longer reaches it.
        /// </summary>
        public void OnCloseBtnClicked(PhoneMessageCloseStatus pStatus)
        {
            closeSignal.RemoveListener(OnCloseBtnClicked);

            // Close, Later and any other status close without a scene switch and give drag back
            // unless the message is FirstPlay; Go switches scene and leaves drag to
            // EndMessageEvent.
            switch (pStatus)
            {
                case PhoneMessageCloseStatus.Close:

                    PopupClose(pSwitchScene: false);
                    if (_CurPopupMsgType != PhoneMsgType.FirstPlay)
                    {
                        mainCtrl.isCanDrag = true;
                    }
                    break;
                case PhoneMessageCloseStatus.Go:

                    PopupClose(pSwitchScene: true);
                    break;
                case PhoneMessageCloseStatus.Later:
                    PopupClose(pSwitchScene: false);
                    if (_CurPopupMsgType != PhoneMsgType.FirstPlay)
                    {
                        mainCtrl.isCanDrag = true;
                    }
                    break;
                default:
                    PopupClose(false);
                    if (_CurPopupMsgType != PhoneMsgType.FirstPlay)
                    {
                        mainCtrl.isCanDrag = true;
                    }
                    break;
            }
        }



        /// <summary>
        /// Plays the close sound, starts the closing coroutine and logs either the accepted event
        /// or the closed event under the current flurry key.
        /// </summary>
        private void PopupClose(bool pSwitchScene = false)
        {
            List<string> soundList = new List<string>();
            soundList.Add("1.01");
            soundManager.PlaySound(soundList, SoundLayer.Main, false);

            // A coroutine runs to its first yield at once, so the destroy signal is dispatched
            // before either event is logged below.
            StartCoroutine(EndMessageEvent(pSwitchScene));

            if (pSwitchScene)
            {
                PhoneFlurryWhichMessage("Phone_Invitation_Accepted", mFlurryKey);
            }
            else
            {
                PhoneFlurryWhichMessage("Phone_Clicked_Close", mFlurryKey);
            }

        }

        private IEnumerator EndMessageEvent(bool pSwitchScene)
        {
            // For messages other than the first-play types, drag comes back when the target scene
            // is Home, Video or Rank; going to any other scene leaves it off.
            if (_CurPopupMsgType != PhoneMsgType.FirstPlayNext && _CurPopupMsgType != PhoneMsgType.FirstPlay && _CurPopupMsgType != PhoneMsgType.FirstPlayNextTwo)
            {
                if ((_GameSceneId == GameSceneId.Home) || _GameSceneId == GameSceneId.Video || _GameSceneId == GameSceneId.Rank)
                {
                    mainCtrl.isCanDrag = true;
                }
            }

            // Listeners get the message type either way; the scene id is None when the player
            // didn't choose to go.
            if (pSwitchScene)
            {
                destroySignal.Dispatch(_GameSceneId, _CurPopupMsgType);
                PhoneFlurryEnterWhichScene(_GameSceneId);
            }
            else
            {
                destroySignal.Dispatch(GameSceneId.None, _CurPopupMsgType);
            }

            // Shrinks over 0.2 s and waits just as long before destroying the object, so the tween
            // finishes first.
            LeanTween.scale(messageParent, Vector3.zero, 0.2f);
            yield return new WaitForSeconds(0.2f);
            GameObject.Destroy(gameObject);
        }

        /// <summary>
        /// Fills the chosen layout's active texts: each one named classcontenttext gets the
        /// localized message, and each classbtntext, in hierarchy order, takes the next button key.
        /// Extra buttons are hidden by deactivating the text's grandparent; with one key and two
        /// button texts, the first gets invitation_txt_ plus that key and the second is hidden.
        /// Names compare exactly here, unlike in SetStyle.
        /// </summary>
        private void SetContent(Transform pTrans, PhoneContentItem pItem)
        {
            var contentLocalization = "txt_message_" + pItem.contentLocalization;
            Text[] txts = pTrans.GetComponentsInChildren<Text>();
            int count = 0;
            for (int i = 0; i < txts.Length; i++)
            {
                if (txts[i].name == "classcontenttext")
                {
                    txts[i].text = GameLocalization.Get(contentLocalization);
                }
                if (txts[i].name == "classbtntext")
                {
                    if (pItem.btnLocalization.Length > count)
                    {
                        txts[i].text = GameLocalization.Get("invitation_txt_" + pItem.btnLocalization[count]);
                        count++;
                    }
                    else
                    {
                        txts[i].transform.parent.parent.gameObject.SetActive(false);
                    }
                }
            }
        }

        private void SetStyle()
        {
            // Includes inactive texts, so layouts not yet shown are styled too; names are
            // lowercased before matching.
            Text[] txts = transform.GetComponentsInChildren<Text>(true);
            for (int i = 0; i < txts.Length; i++)
            {
                SetTransStyle(txts[i].transform.name.ToLower(), txts[i]);
            }
        }

        /// <summary>
        /// Names matching no case keep their prefab style. Colours are written as 0–255 channel
        /// values divided by 255 to fit Unity's 0–1 range.
        /// </summary>
        private void SetTransStyle(string pStyleName, Text ptext)
        {
            switch (pStyleName)
            {
                case "classemptytitle":
                    ptext.fontStyle = FontStyle.Bold;
                    ptext.color = new Color(163.0f / 255, 130.0f / 255, 152.0f / 255);
                    ptext.fontSize = 60;

                    break;
                case "classemptycontent":
                    ptext.fontStyle = FontStyle.Bold;
                    ptext.color = new Color(163.0f / 255, 130.0f / 255, 152.0f / 255);
                    ptext.fontSize = 40;
                    break;
                case "classcontenttext":
                    ptext.color = new Color(52.0f / 255, 47.0f / 255, 51.0f / 255);
                    ptext.fontSize = 20;
                    break;
                case "classbtntext":
                    ptext.color = Color.white;
                    ptext.fontSize = 22;
                    break;
                case "designername":
                    ptext.color = new Color(52.0f / 255, 47.0f / 255, 51.0f / 255);
                    ptext.fontSize = 35;
                    break;
            }
        }

        private string mFlurryKey = "empty";

        /// <summary>
        /// Maps the listed scene ids to a label string; unlisted ids, including None, leave value
        /// empty.
        /// </summary>
        private void PhoneFlurryEnterWhichScene(GameSceneId pSceneId)
        {
            string value = string.Empty;

            switch (pSceneId)
            {
                case GameSceneId.HairSalon:
                    value = "HairSalon";
                    break;
                case GameSceneId.Dress:
                    value = "Boutique";
                    break;
                case GameSceneId.Clinic:
                    value = "Clinic";
                    break;
                case GameSceneId.Home:
                    value = "Character_Selection";
                    break;
                case GameSceneId.MakeUp:
                    value = "Makeup";
                    break;
                case GameSceneId.Restaurant:
                    value = "Restaurant";
                    break;
                case GameSceneId.PhotoStudio:
                    value = "Photo_Booth";
                    break;
                case GameSceneId.Spa:
                    value = "SPA";
                    break;
                case GameSceneId.Store:
                    value = "Store";
                    break;
                case GameSceneId.Show:
                    value = "Fashion_Show";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Turns a content key into a message label and logs pEvent with the Message parameter set
        /// to it; for example, key "1.2" logs Invitation_Go_To_show. Keys whose case leaves the
        /// label empty, and unlisted keys, log nothing.
        /// </summary>
        private void PhoneFlurryWhichMessage(string pEvent, string pValKey)
        {
            string eventValue = string.Empty;

            switch (pValKey)
            {
                case "0.1": eventValue = "First_Time_Flow"; break;
                case "0.2": eventValue = "First_Time_Flow_Go_To_Boutique"; break;
                case "0.3": eventValue = "First_Time_Flow_Go_To_Show"; break;
                case "0.4": break;

                case "1.1": eventValue = "Invitation_Go_To_show"; break;
                case "1.2": eventValue = "Invitation_Go_To_show"; break;
                case "1.3": break;
                case "1.4": break;

                case "2.1": eventValue = "Show_Win_Thank_You_for_Attending"; break;
                case "2.2": eventValue = "Show_Win_Thank_You_for_Attending"; break;
                case "2.3": eventValue = "Show_Win_Thank_You_for_Attending"; break;
                case "2.6": break;
                case "2.7": break;
                case "2.8": break;

                case "2.9": eventValue = "Show_Win_Go_To_Spa"; break;
                case "3.1": eventValue = "You_Can_Do_Better_Go_To_Boutique"; break;
                case "3.2": eventValue = "You_Can_Do_Better_Go_To_Make_up"; break;
                case "3.3": break;
                case "3.4": break;
                case "3.5": break;
                case "3.6": break;
                case "3.7": break;

                case "4.1": eventValue = "Thank_You_for_Attending"; break;
                case "4.2": eventValue = "Thank_You_for_Attending"; break;
                case "4.3": eventValue = "Thank_You_for_Attending"; break;
                case "4.5": eventValue = "Thank_You_for_Attending"; break;

                case "4.4": eventValue = "Invitation_Go_To_Make_up"; break;
                case "4.6": break;
                case "4.9": break;

                case "4.7": eventValue = "Invitation_Go_To_Spa"; break;
                case "4.8": eventValue = "Invitation_Go_To_Cover_Shoot"; break;


                case "5.1": eventValue = "Thank_You_for_Attending"; break;
                case "5.2": eventValue = "Thank_You_for_Attending"; break;
                case "5.3": eventValue = "Thank_You_for_Attending"; break;

                case "5.4": eventValue = "Invitation_Go_To_Photo_Booth"; break;
                case "5.5": break;

                case "6.1": eventValue = "Thank_You_for_Attending"; break;
                case "6.2": eventValue = "Thank_You_for_Attending"; break;
                case "6.3": eventValue = "Thank_You_for_Attending"; break;

                case "6.4": break;
                case "6.5": break;

                case "7.1": eventValue = "Invitation_Go_To_Boutique"; break;
                case "7.2": eventValue = "Invitation_Go_To_Boutique"; break;
                case "7.3": eventValue = "Invitation_Go_To_Make_up"; break;
                case "7.5": eventValue = "Invitation_Go_To_Spa"; break;
                case "7.4": eventValue = "Invitation_Go_To_show"; break;
                case "7.6": break;

                case "8.1": eventValue = "Empty"; break;

                default:
                    break;
            }

            if (!string.IsNullOrEmpty(eventValue))
            {
                pluginMgr.LogEvent(pEvent, "Message", eventValue);
            }

        }


        /// <summary>
        /// Looks up the current sender's name for the message type and sets every head image to the
        /// first sprite with that name; with no match the heads are left as they are.
        /// </summary>
        private void SetHead()
        {
            var senderName = gameData.GetCurSender(_CurPopupMsgType);
            Sprite sp = null;
            foreach (var senderSprite in SenderSprite)
            {
                if (senderSprite.name == senderName)
                {
                    sp = senderSprite.sprite;
                    break;
                }
            }

            if (sp == null)
            {
                return;
            }

            foreach (var m in m_head)
            {
                m.sprite = sp;
                m.SetNativeSize();
            }
        }
    }

}
