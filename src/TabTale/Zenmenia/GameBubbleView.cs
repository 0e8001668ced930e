/*
 * Runs the end-of-scene tip. When gift gold finishes moving, the "next" object scales in with an
 * elastic tween and then pulses, and PrepareToClose shows the tip. A tip object named "BubbleBg"
 * cycles as a thought bubble: it shows for about 10.5 s and hides. CloseBubble then waits 20 s and
 * starts PrepareToClose again. Any other tip object opens once as a popup and stays open.
 * CloseBubbleTipSignal enters the same 20 s wait. The two coroutines are started and stopped by
 * name, so each cancels the other's pending run.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using strange.extensions.signal.impl;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    using TabTale.Zenmenia;
    using TabTale.Zenmenia.Background;

    public class GameBubbleView : GameView
    {
        public GameObject next;
        [Inject]
        public GamePluginManager pluginManager { get; set; }

        [Inject]
        public GiftGoldMoveFinishSignal giftGoldMoveFinishSignal { get; set; }

        [Inject]
        public CloseBubbleTipSignal closeBubbleTipSignal { get; set; }
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }
        [Inject]
        public SoundManager soundManager { get; set; }
        [Inject]
        public GameData gameData{ get; set;}
        [Inject]
		public GameMainController mainController{ get; set;}

        /// <summary>
        /// Tip shown by PrepareToClose; Start may replace it with bubbleShowTip.
        /// </summary>
        public GameObject bubbleTip;
        public GameObject bubbleShowTip;

        protected override void OnRegister()
        {
            giftGoldMoveFinishSignal.AddListener(FirstAppearTips);
            closeBubbleTipSignal.AddListener(CloseBubbleTip);
        }

        protected override void OnUnRegister()
        {
            giftGoldMoveFinishSignal.RemoveListener(FirstAppearTips);
            closeBubbleTipSignal.RemoveListener(CloseBubbleTip);
            next = null;
            bubbleTip = null;
            bubbleShowTip = null;
            base.OnUnRegister();
        }

        /// <summary>
        /// The tip hidden here is the one assigned in the scene. The swap below happens after the
        /// hide, only on a first visit to the Show scene.
        /// </summary>
        void Start()
        {
            next.SetActive(false);
            if (bubbleTip != null)
            {
                bubbleTip.SetActive(false);
            }
            if (recordStateModel.firstEnterScene(GameSceneId.Show) && bubbleShowTip != null)
            {
                bubbleTip = bubbleShowTip;
            }
        }

        void FirstAppearTips()
        {
            // With no tip assigned, neither the next button nor a bubble appears.
            if (bubbleTip == null)
            {
                return;
            }
            soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);
            next.SetActive(true);
            next.transform.localScale = Vector3.zero;
            // Scales from zero to full size over one second; PingpongAnim then pulses it between
            // 1.0 and 1.1 with no end.
            LeanTween.scale(next, Vector3.one * 1.0f, 1.0f).setEase(LeanTweenType.easeOutElastic).setOnComplete(PingpongAnim);
            StartCoroutine("PrepareToClose");
        }

        private void PingpongAnim()
        {
            LeanTween.scale(next, Vector3.one * 1.1f, 1.0f).setLoopPingPong();
        }

        /// <summary>
        /// Restarts the 20 s wait in CloseBubble, which also stops a running PrepareToClose.
        /// </summary>
        private void CloseBubbleTip()
        {
            StartCoroutine("CloseBubble");
        }

        IEnumerator PrepareToClose()
        {
            soundManager.PlaySound(CustomSoundMapping.Map.OpenBubble, SoundLayer.Main);
            // The object name picks the branch: only "BubbleBg" gets the timed repeating cycle.
            if (bubbleTip.name != "BubbleBg")
            {
                pluginManager.CommonButtonClickRecord("End_Scene_PopUp", new string[]{gameData.currentSceneId.ToString()}, new string[]{"Open"}, false);
                bubbleTip.SetActive(true);
                bubbleTip.transform.localScale = Vector3.one * 0.1f;
                LeanTween.scale(bubbleTip.GetComponent<RectTransform>(), Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
                yield return new WaitForSeconds(0.5f);
                // The child "gray" Image is turned on only after the 0.5 s scale-in.
                bubbleTip.transform.Find("gray").GetComponent<Image>().enabled = true;
                yield break;
            }
            else
            {
                string strStatus = string.Empty;
                if (mainController.GetSceneIsLocked(bubbleTip.GetComponent<GameLoadLevelButtonView>().targetSceneId))
                {
                     strStatus = "locked";
                }
                else
                {
                    strStatus = "unlocked";
                }

                pluginManager.CommonButtonClickRecord("Scene_Thougth_Bubble_Impression", new string[]{"From_" + gameData.currentSceneId}, new string[]{"For_" + bubbleTip.GetComponent<GameLoadLevelButtonView>().targetSceneId + "_"+strStatus}, false);
                bubbleTip.SetActive(true);
                // Cancels a pending CloseBubble restart, so a new showing does not overlap one
                // that is already waiting.
                StopCoroutine("CloseBubble");
                bubbleTip.transform.localScale = Vector3.zero;
                LeanTween.scale(bubbleTip, Vector3.one, 0.5f); 
                yield return new WaitForSeconds(0.5f);
                // Pulses while the 10 s wait below runs.
                LeanTween.scale(bubbleTip, Vector3.one * 1.1f, 0.6f).setRepeat(17).setLoopPingPong();
                yield return new WaitForSeconds(10);
            }

            // The object is deactivated in the same frame this shrink tween starts.
            LeanTween.scale(bubbleTip, Vector3.zero, 0.5f);
            bubbleTip.SetActive(false);
            CloseBubbleTip();
        }

        IEnumerator CloseBubble()
        {
            // Stops any showing in progress. The wait below then restarts the cycle.
            StopCoroutine("PrepareToClose");
            yield return new WaitForSeconds(20);
            StartCoroutine("PrepareToClose");
        }
    }
}
