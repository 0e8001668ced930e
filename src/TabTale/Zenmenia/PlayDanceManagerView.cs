/*
 * Drives the play-dance panel: it slides the panel with the dance step, swaps in its particle item
 * panel, and runs a one-time teaching tip. A PlayDance step slides the panel in, unless
 * recordStateModel.showTimes is 1, and moves the pause button to x 60; other steps reverse both.
 * showEffectUISignal slides the panel in and, after 0.2 s, dispatches
 * curDanceCategorySelectSignal, which returns here to build the items panel. When ShowTeachStep is
 * 1, a hand and tip point at the first item until IsTeachStep is cleared or five seconds pass.
 * isProcessingFlurry keeps the Flurry duration start and end paired.
 */
using UnityEngine;
using System.Collections;
using strange.extensions.mediation.impl;

namespace TabTale.Zenmenia
{
    public class PlayDanceManagerView : GameView
    {
        public GameObject targetUIParent;

        private bool isSelfStep = false;
        private GameObject targetItemsParent;

        //Flurry处理
        private bool isProcessingFlurry;

        public GameObject pauseButtonObj;

        public GameObject secondTipObj;
        public GameObject handParent;

        public Vector3 showPos = Vector3.zero;
        public Vector3 hidePos = Vector3.right * 400;

        [Inject]
        //当前舞步Signal
        public ProcessDanceStepSignal danceStepSignal { get; set; }

        [Inject]
        public GameData gameData { get; set; }

        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }

        [Inject]
        public GamePluginManager pluginManager { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();

            if (targetUIParent == null)
            {
                targetUIParent = this.gameObject;
            }

            // The tip stays hidden until StartShowTipEffect shows it.
            secondTipObj.SetActive(false);

            danceStepSignal.AddListener(ProcessDanceStepEvent);
            gameData.curDanceCategorySelectSignal.AddListener(ProcessCategorySelectEvent);
            gameData.showEffectUISignal.AddListener(ProcessShowUIEvent);
            //场景默认位置设置为在屏幕外
            targetUIParent.transform.localPosition = hidePos;

            // Sets the state for no step: the panel tweens to hidePos unless showTimes is 1, and
            // the pause button tweens to -60.
            ProcessDanceStepEvent(DanceStep.None);
        }

        protected override void OnUnRegister()
        {
            danceStepSignal.RemoveListener(ProcessDanceStepEvent);
            gameData.curDanceCategorySelectSignal.RemoveListener(ProcessCategorySelectEvent);
            gameData.showEffectUISignal.RemoveListener(ProcessShowUIEvent);
            base.OnUnRegister();
        }

        private void ProcessDanceStepEvent(DanceStep pStep)
        {
            isSelfStep = (pStep == DanceStep.PlayDance);

            // When showTimes is 1, step changes leave the panel where it is; ProcessShowUIEvent
            // can still slide it in.
            if (recordStateModel.showTimes != 1)
            {
                Vector3 tTargetPos = !isSelfStep ? hidePos : showPos;
                LeanTween.moveLocal(targetUIParent, tTargetPos, 0.2f);
            }

            // Both moves are 0.2 s tweens rather than jumps.
            float posX = !isSelfStep ? -60 : 60;
            LeanTween.moveLocalX(pauseButtonObj, posX, 0.2f);
            if (isSelfStep)
            {
                if (!isProcessingFlurry)
                {
                    pluginManager.ShowSceneStartDurationFlurry("Show_Play", false);
                    isProcessingFlurry = true;
                }
            }
            else 
            {
                if (isProcessingFlurry)
                {
                    pluginManager.ShowSceneEndDurationFlurry("Show_Play", false);
                    isProcessingFlurry = false;
                }
            }
        }

        /// <summary>
        /// 缩回主菜单后的，刷新的UI界面
        /// </summary>
        private void ProcessShowUIEvent()
        {
            LeanTween.moveLocal(targetUIParent, showPos, 0.2f);
            StartCoroutine(StartProcessForFirstTime());
        }

        private IEnumerator StartProcessForFirstTime()
        {
            // Waits for the 0.2 s slide to finish before filling the panel.
            yield return new WaitForSeconds(0.2f);
            // This view's own ProcessCategorySelectEvent handles the dispatch, because the step is
            // PlayDance.
            gameData.curDanceCategorySelectSignal.Dispatch(DanceStep.PlayDance, "UIPrefabs/Show_Items_Particles");
        }

        private void ProcessCategorySelectEvent(DanceStep pStep, string pName)
        { 
            if (pStep != DanceStep.PlayDance || string.IsNullOrEmpty(pName))
            {
                return;
            }

            StartCoroutine(CreateItemsPrefab(pName));
        }

        private IEnumerator CreateItemsPrefab(string pName)
        {
            if (targetItemsParent != null)
            {
                // A panel resting at a negative x, shown at -185, slides out to 80 and is
                // destroyed after 0.2 s.
                if (targetItemsParent.transform.localPosition.x < 0)
                {
                    LeanTween.moveLocalX(targetItemsParent, 80, 0.2f);
                    yield return new WaitForSeconds(0.2f);
                }
                GameObject.Destroy(targetItemsParent);
            }

            GameObject tGameObject = Resources.Load(pName, typeof(GameObject)) as GameObject;
            if (tGameObject == null)
            {
                yield break;
            }
            
            targetItemsParent = GameObject.Instantiate(tGameObject);
            if (targetItemsParent == null)
            {
                Debug.LogError("Prefab is not exit ! path : " + pName)  ;
                yield break;
            }

            targetItemsParent.transform.SetParent(this.transform);
            // Moves the new panel three places earlier than last, keeping the last three siblings
            // after it.
            if (targetItemsParent.transform.GetSiblingIndex() >= 3)
            {
                targetItemsParent.transform.SetSiblingIndex(targetItemsParent.transform.GetSiblingIndex() - 3);
            }
            targetItemsParent.transform.localPosition = Vector3.right * 80;
            targetItemsParent.transform.localScale = Vector3.one;
            // The panel slides in to -185; that negative x marks it as shown for the next swap.
            LeanTween.moveLocalX(targetItemsParent, -185, 0.2f);
            
            // The tip runs only while ShowTeachStep is 1; the effect views raise that value on
            // their first scored use.
            if (recordStateModel.ShowTeachStep == 1)
            {
                StartCoroutine(StartShowTipEffect());
            }
        }

        private IEnumerator StartShowTipEffect()
        {
            // The 0.3 s wait outlasts the 0.2 s slide, so the hand is placed at the item's final
            // position.
            yield return new WaitForSeconds(0.3f);
            secondTipObj.SetActive(true);
            // The hand goes to the first child of the panel's first child, so the prefab needs at
            // least that depth.
            handParent.transform.position = targetItemsParent.transform.GetChild(0).GetChild(0).position;
            handParent.SetActive(true);
            gameData.IsTeachStep = true;
            // Five-second deadline checked once per frame: started at Time.time 10, the loop ends
            // by 15 unless IsTeachStep is cleared first.
            float tTime = Time.time + 5;
            while (gameData.IsTeachStep && tTime > Time.time)
            {
                yield return new WaitForEndOfFrame();
            }
            // Cleared here as well, so a timeout also leaves IsTeachStep false.
            gameData.IsTeachStep = false;
            secondTipObj.SetActive(false);
            handParent.SetActive(false);
        }
    }
}
