/*
 * Keeps a UI marker over a world object and plays hint animations for one clinic item. Each frame
 * it projects SpineObj through the main camera to the screen, then back through mUICamera, and
 * adds Offset. It listens on ClinicTipSignal and reacts only to its own itemId. True starts a
 * blinking circle and an arrow swing with an optional hand. False stops them and resets their
 * positions. GameClinicSparyView finds this component by line cast and reads itemId and SpineObj
 * to fade and remove it.
 */
using UnityEngine;
using System.Collections;

namespace TabTale.Zenmenia
{
    public class GameClinicSickItemView : GameView
    {
        public GameClinicItemId itemId;

        /// <summary>
        /// Converts screen points back into the UI space this marker lives in.
        /// </summary>
        public Camera mUICamera;

        public GameObject SpineObj;

        public Vector3 Offset;

        public Transform circleTrans;
        public Transform ArrowTrans;
        public Transform handTrans;
        /// <summary>
        /// Local x that the arrow slides out to on each pass of StartArrow.
        /// </summary>
        public float targetPos;
        /// <summary>
        /// Local position the hand slides to on each arrow pass.
        /// </summary>
        public Vector3 targetHandPos;
        private Vector3 arrowInitPos;
        private Vector3 handInitPos;

        /// <summary>
        /// Seconds per blink step and per arrow leg.
        /// </summary>
        public float time;
        public Transform itemTrans;

        [Inject]
        public ClinicTipSignal mClinicTipSignal { get; set; }

        void Update()
        {
            // Until both are assigned, the marker is left where it is.
            if (SpineObj != null && mUICamera != null)
            {
                ResetSelfPosition();
            }
        }

        private void ResetSelfPosition()
        {
            Vector3 temPos = Camera.main.WorldToScreenPoint(SpineObj.transform.position);
            // Depth is zeroed so only the screen x and y carry into the UI camera's conversion.
            temPos.z = 0;
            transform.position = mUICamera.ScreenToWorldPoint(temPos) + Offset;
        }

        protected override void OnRegister()
        {
            base.OnRegister();
            // Paired with the removal in OnUnRegister so an unregistered view no longer reacts to
            // tips.
            mClinicTipSignal.AddListener(SetTipState);

        }

        protected override void OnUnRegister()
        {
            mClinicTipSignal.RemoveListener(SetTipState);
            base.OnUnRegister();
        }

        private void SetTipState(GameClinicItemId id,bool state)
        {
            // Every view receives every tip, so each one filters on its own itemId.
            if(id != itemId)
            {
                return;
            }
            if (state)
            {
                if (circleTrans != null)
                {
                    // Started by name so the matching StopCoroutine by name in the off branch can
                    // end it.
                    StartCoroutine("StartTip");
                }
                if (ArrowTrans != null)
                {
                    // The arrow's rest position is captured here so each pass and the reset return
                    // to it.
                    arrowInitPos = ArrowTrans.localPosition;
                    StartCoroutine("StartArrow");
                }
                if (handTrans != null)
                {
                    // The hand is moved onto the item, then 90 local units below it, and that spot
                    // is saved in handInitPos.
                    handTrans.position = itemTrans.position;
                    handTrans.localPosition -= new Vector3(0, 90, 0);
                    handInitPos = handTrans.localPosition;
                }
            }
            else
            {      
                if (circleTrans != null)
                {
                    StopCoroutine("StartTip");
                    circleTrans.gameObject.SetActive(false);
                }
                if (ArrowTrans != null)
                {
                    StopCoroutine("StartArrow");
                    // Tweens are cancelled before the reset so a running tween does not move the
                    // arrow again afterwards.
                    LeanTween.cancel(ArrowTrans.gameObject);
                    ArrowTrans.gameObject.SetActive(false);
                    ArrowTrans.localPosition = arrowInitPos;
                }
                if (handTrans!= null)
                {
                    LeanTween.cancel(handTrans.gameObject);
                    handTrans.gameObject.SetActive(false);
                    // The hand is parked on the item, and handInitPos takes that spot.
                    handTrans.position = itemTrans.position;
                    handInitPos = handTrans.localPosition;
                }

            }

        }
        /// <summary>
        /// 闪烁提示圆圈
        /// </summary>
        private IEnumerator StartTip()
        {
            if (circleTrans != null)
            {
                yield return new WaitForSeconds(time/2);
            }
            else
            {
                yield break;
            }
            circleTrans.gameObject.SetActive(true);
            yield return new WaitForSeconds(time);
            circleTrans.gameObject.SetActive(false);
            yield return new WaitForSeconds(time);
            circleTrans.gameObject.SetActive(true);
            yield return new WaitForSeconds(time);
            circleTrans.gameObject.SetActive(false);
            yield return new WaitForSeconds(time);
            circleTrans.gameObject.SetActive(true);
            yield return new WaitForSeconds(time);
            circleTrans.gameObject.SetActive(false);
        }

        /// <summary>
        /// Three passes of 2 x time each. The arrow slides out to targetPos and back. The hand
        /// appears at its start, slides toward targetHandPos, and hides halfway through the return
        /// leg. With time = 0.5 the whole hint lasts 3 s. The hand moves only here, so it needs an
        /// arrow to animate.
        /// </summary>
        private IEnumerator StartArrow()
        {
            for(int i = 0; i < 3; i++)
            {
                ArrowTrans.localPosition = arrowInitPos;
                ArrowTrans.gameObject.SetActive(true);
                if (handTrans != null)
                {
                    handTrans.localPosition = handInitPos;
                    handTrans.gameObject.SetActive(true);
                    LeanTween.moveLocal(handTrans.gameObject, targetHandPos, time).setEase(LeanTweenType.linear);

                }
                LeanTween.moveLocalX(ArrowTrans.gameObject, targetPos, time).setEase(LeanTweenType.linear);
                yield return new WaitForSeconds(time);

                // The return leg starts as soon as the outward leg's time has passed.
                LeanTween.moveLocalX(ArrowTrans.gameObject, arrowInitPos.x, time).setEase(LeanTweenType.linear);
                yield return new WaitForSeconds(time / 2);
                if (handTrans != null)
                {
                    handTrans.gameObject.SetActive(false);
                }
                yield return new WaitForSeconds(time / 2);
            }
            ArrowTrans.gameObject.SetActive(false);
        }

    }

}
