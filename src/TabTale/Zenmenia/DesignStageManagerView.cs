/*
 * Slides the design-stage panel on or off screen as the dance step changes, swaps in an item panel
 * loaded from Resources, and animates the next button when the stage is finished. A DesignStage
 * step shows the panel and dispatches curDanceCategorySelectSignal. This same view hears that
 * signal in ProcessCategorySelectEvent and turns it into the CreateItemsPrefab coroutine. Any
 * other step hides the panel. isProcessingFlurry pairs the Flurry duration start sent on entering
 * with the end sent on leaving, and checkDesignStageOverSignal triggers a particle burst and a
 * looping scale pulse on the next button.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using System.Collections;

namespace TabTale.Zenmenia
{
    public class DesignStageManagerView : GameView
    {
        public GameObject targetUIParent;

        private bool isSelfStep = false;
        /// <summary>
        /// The live item panel; CreateItemsPrefab slides out and destroys the previous one before
        /// it assigns a replacement.
        /// </summary>
        private GameObject targetItemsParent;

        public GameObject targetHomeButton;
        public GameObject targetNextButton;
        public GameObject particleEffect;

        public Vector3 showPos = Vector3.zero;
        /// <summary>
        /// hidePos sits 400 units to the right, the off-screen rest position named in the comment
        /// in OnRegister.
        /// </summary>
        public Vector3 hidePos = Vector3.right * 400;

        /// <summary>
        /// Keeps the Flurry calls paired: a start is sent once on entering the step and an end once
        /// on leaving, even if the same step is signalled twice in a row.
        /// </summary>
        private bool isProcessingFlurry;

        [Inject]
        public ProcessDanceStepSignal danceStepSignal { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();

            if (targetUIParent == null)
            {
                targetUIParent = this.gameObject;
            }

            // These listeners are added before the ProcessDanceStepEvent call below, because a
            // DesignStage step dispatches curDanceCategorySelectSignal back to this view.
            danceStepSignal.AddListener(ProcessDanceStepEvent);
            gameData.curDanceCategorySelectSignal.AddListener(ProcessCategorySelectEvent);
            gameData.checkDesignStageOverSignal.AddListener(ProcessDesignStageOverEvent);

            //场景默认位置设置为在屏幕外
            targetUIParent.transform.localPosition = hidePos;

            // Applies the state for no step: the panel goes to hidePos and the home button to x
            // 60, because None is not one of the -60 steps. No Flurry end is sent, since
            // isProcessingFlurry starts false.
            ProcessDanceStepEvent(DanceStep.None);
        }

        protected override void OnUnRegister()
        {
            danceStepSignal.RemoveListener(ProcessDanceStepEvent);
            gameData.curDanceCategorySelectSignal.RemoveListener(ProcessCategorySelectEvent);
            gameData.checkDesignStageOverSignal.RemoveListener(ProcessDesignStageOverEvent);
            base.OnUnRegister();
        }

        private void ProcessDanceStepEvent(DanceStep pStep)
        {
            isSelfStep = (pStep == DanceStep.DesignStage);

            targetUIParent.transform.localPosition = !isSelfStep ? hidePos : showPos;
   
            if (isSelfStep)
            {
                // Only x changes; y and z are copied from the current position.
                targetHomeButton.transform.localPosition = new Vector3(60, targetHomeButton.transform.localPosition.y, targetHomeButton.transform.localPosition.z);

                //加载items prefab和背景
                gameData.curDanceCategorySelectSignal.Dispatch(DanceStep.DesignStage, "UIPrefabs/Show_Items_Bgs");

                //Flurry
                if (!isProcessingFlurry)
                {
                    pluginManager.ShowSceneStartDurationFlurry("Stage_Design", false);
                    isProcessingFlurry = true;
                }
            }
            else
            {
                // PlayDance, DesignDance and Start put the home button at x -60; every other step,
                // None included, puts it at 60.
                float posX = (pStep == DanceStep.PlayDance || pStep == DanceStep.DesignDance || pStep == DanceStep.Start) ? -60 : 60;
                targetHomeButton.transform.localPosition = new Vector3(posX, targetHomeButton.transform.localPosition.y, targetHomeButton.transform.localPosition.z);

                //Flurry
                if (isProcessingFlurry)
                {
                    pluginManager.ShowSceneEndDurationFlurry("Stage_Design", false);
                    isProcessingFlurry = false;
                }
            }
        }

        private void ProcessDesignStageOverEvent()
        {
            //播效果
            targetNextButton.transform.localScale = Vector3.zero;
            // The burst is a new copy of particleEffect, placed at the button's world position and
            // on the button's layer; this method does not destroy it.
            GameObject tGo = GameObject.Instantiate(particleEffect);
            tGo.layer = targetNextButton.layer;
            tGo.transform.localScale = Vector3.one;
            tGo.transform.position = targetNextButton.transform.position;

            // Cancelling first makes a repeated signal restart from scale zero instead of stacking
            // tweens. The button then grows to 0.9 with an elastic ease over one second, and
            // PingpongAnim takes over.
            LeanTween.cancel(targetNextButton);
            LeanTween.scale(targetNextButton, Vector3.one * 0.9f, 1).setEase(LeanTweenType.easeOutElastic).setOnComplete(PingpongAnim);
        }

        private void PingpongAnim()
        {
            // Loops between the 0.9 left by the first tween and 1.0, one second each way, until
            // the tween is cancelled.
            LeanTween.scale(targetNextButton, Vector3.one * 1, 1.0f).setLoopPingPong();
        }

        private void ProcessCategorySelectEvent(DanceStep pStep, string pName)
        {
            // Only DesignStage requests with a path are handled here; PlayDance requests arrive on
            // the same signal.
            if (pStep != DanceStep.DesignStage ||string.IsNullOrEmpty(pName))
            {
                return;
            }

            StartCoroutine(CreateItemsPrefab(pName));
        }

        private IEnumerator CreateItemsPrefab(string pName)
        {
            if (targetItemsParent != null)
            {
                // A negative x means the old panel is slid in, since it rests at -200. It slides
                // back out to 80, and the coroutine waits the same 0.2 s before destroying it.
                if (targetItemsParent.transform.localPosition.x < 0)
                {
                    LeanTween.moveLocalX(targetItemsParent, 80, 0.2f);
                    yield return new WaitForSeconds(0.2f);
                }
                GameObject.Destroy(targetItemsParent);
            }

            GameObject tPrefab = Resources.Load(pName, typeof(GameObject)) as GameObject;
            // A missing resource ends the coroutine quietly with no panel shown, because the old
            // one has already been destroyed.
            if (tPrefab == null)
            {
                yield break;
            }
            
            targetItemsParent = GameObject.Instantiate(tPrefab);
            if (targetItemsParent == null)
            {
                Debug.LogError("Prefab is not exit ! path : " + pName)  ;
                yield break;
            }

            targetItemsParent.transform.SetParent(this.transform);
            // SetParent leaves the panel as the last child. Moving it three places earlier keeps
            // the last three existing children after it, so index 5 becomes 2; with fewer than
            // three earlier siblings it stays last.
            if (targetItemsParent.transform.GetSiblingIndex() >= 3)
            {
                targetItemsParent.transform.SetSiblingIndex(targetItemsParent.transform.GetSiblingIndex() - 3);
            }
            // The panel starts at x 80 and slides to -200 in 0.2 s; that negative rest position is
            // what the x < 0 test relies on.
            targetItemsParent.transform.localPosition = Vector3.right * 80;
            targetItemsParent.transform.localScale = Vector3.one;
            LeanTween.moveLocalX(targetItemsParent, -200, 0.2f);
        }
    }
}
