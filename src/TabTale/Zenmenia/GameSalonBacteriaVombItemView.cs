/*
 * A draggable comb that fills progress while its Trigger point sits over mCollider, then opens
 * BacteriaPanel. A press tilts and enlarges it, and each drag moves it under the pointer. A
 * linecast through Trigger's x/y then decides whether frame time adds to the progress value. At
 * full progress the comb resets its pose, turns off dragging and the collider, dispatches the
 * material-color signal and pops the panel up. Bug views report taps through
 * BacteriaCountAddSignal, and the fourth tap shrinks the panel and fires the pay animation signal.
 * CloseBactrtiaPanleSignal re-enables dragging and the collider and shrinks the panel.
 */
using System.Collections;
using strange.extensions.context.api;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class GameSalonBacteriaVombItemView : GameView, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        [Inject]
        public PayItemAnimationSignal mPayItemAnimationSignal { get; set; }
        [Inject]
        public BacteriaCountAddSignal mBacteriaCountAddSignal { get; set; }
        [Inject]
        public CloseBactrtiaPanleSignal mCloseBactrtiaPanleSignal { get; set; }
        [Inject]
        public PlayIdleAniSignal mPlayIdleAniSignal { get; set; }
        [Inject]
        public ChangeMaterialColorSignal mChangeMaterialColorSignal { get; set; }
        [Inject]
        public SoundManager soundManager { get; set; }

        /// <summary>
        /// Only its world x/y matter: the probe segment is built at that point, so this marks the
        /// comb's working tip.
        /// </summary>
        public GameObject Trigger;
        public GameObject BacteriaPanel;
        public GameObject mCollider;

        /// <summary>
        /// Captured at registration; pointer up and completion snap the comb back here.
        /// </summary>
        private Vector3 initPosition;

        public float initScale = 1f;
        public float targetScale = 1.2f;

        /// <summary>
        /// Taps counted since the last completion must equal this exactly to trigger the auto-hide
        /// and pay animation.
        /// </summary>
        private int BacteriaCount = 4;

        /// <summary>
        /// Cleared at completion so presses and drags do nothing while the panel is open;
        /// CloseBacteriaPanel sets it again.
        /// </summary>
        private bool isCanDrag = true;

        private Camera UICamera;
        private int dieCount;
        /// <summary>
        /// Progress kept in the range 0 to fullValue by CombProgress.
        /// </summary>
        private float value;
        private int fullValue = 1;
        private float speed = 1f;

        /// <summary>
        /// Set while DelayHidden runs so a second call during the shrink exits at once.
        /// </summary>
        private bool isHide;

        protected override void OnRegister()
        {
            base.OnRegister();
            isHide = false;
            mBacteriaCountAddSignal.AddListener(AddBacteriaCount);
            mCloseBactrtiaPanleSignal.AddListener(CloseBacteriaPanel);
            initPosition = transform.localPosition;
            // Found by name on each registration; OnDrag needs it to map pointer positions into
            // world space.
            UICamera = GameObject.Find("Camera_UI").GetComponent<Camera>();
        }

        protected override void OnUnRegister()
        {
            UICamera = null;
            mBacteriaCountAddSignal.RemoveListener(AddBacteriaCount);
            mCloseBactrtiaPanleSignal.RemoveListener(CloseBacteriaPanel);
            base.OnUnRegister();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (isCanDrag)
            {
                mPlayIdleAniSignal.Dispatch(false);
                transform.localScale = new Vector3(targetScale, targetScale, transform.localScale.z);
                transform.localEulerAngles = new Vector3(0, 0, -30f);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (isCanDrag)
            {
                // The comb follows the pointer first, so the probe below uses Trigger's position
                // after this move.
                transform.position = UICamera.ScreenToWorldPoint(eventData.position);
                RaycastHit hit;
                // The segment runs from z -50 to 50, so it crosses a collider anywhere in that
                // depth span at Trigger's screen spot.
                var startPosition = new Vector3(Trigger.transform.position.x, Trigger.transform.position.y, -50f);
                var endPosition = new Vector3(Trigger.transform.position.x, Trigger.transform.position.y, 50f);
                Debug.DrawLine(startPosition, endPosition, Color.red);
                if (Physics.Linecast(startPosition, endPosition, out hit))
                {
                    // Linecast reports the first collider along the segment, so another collider
                    // in front of mCollider blocks progress.
                    if (hit.transform != null && hit.transform.gameObject == mCollider)
                    {
                        // Repeated drag events would restart the clip, so it is started only when
                        // not already playing.
                        if (GetComponent<AudioSource>() != null && !GetComponent<AudioSource>().isPlaying)
                        {
                            PlaySoundEffect(true);
                        }
                        // Progress grows only on drag events over the spot; holding the pointer
                        // still adds nothing.
                        CombProgress();
                    }
                }
            }
        }


        public void OnPointerUp(PointerEventData eventData)
        {
            if (isCanDrag)
            {
                // After completion isCanDrag is false, so a release at that point skips this,
                // since OnComplete already reset the pose.
                PlaySoundEffect(false);
                mPlayIdleAniSignal.Dispatch(true);
                transform.localScale = new Vector3(initScale, initScale, transform.localScale.z);
                transform.localPosition = initPosition;
	            transform.localEulerAngles = new Vector3(0,0,-45);
            }
        }

        /// <summary>
        /// With speed 1 and fullValue 1, about one second of summed drag-frame time over the spot
        /// completes it, e.g. 60 events at 1/60 s each.
        /// </summary>
        private void CombProgress()
        {
            value += speed * Time.deltaTime;
            // Clamping makes the equality test reachable: an overshoot such as 1.01 is pulled back
            // to exactly fullValue.
            value = Mathf.Clamp(value, 0, fullValue);
            if (value == fullValue)
            {
                OnComplete();
            }
        }

        private void OnComplete()
        {
            PlaySoundEffect(false);
            // Zeroing both here means the next round starts with empty progress and a fresh tap
            // tally.
            value = 0;
            dieCount = 0;
            isCanDrag = false;
            // With the collider off, the linecast cannot hit it, so no progress builds while the
            // panel is open.
            mCollider.SetActive(false);
            mChangeMaterialColorSignal.Dispatch();
            transform.localScale = new Vector3(initScale, initScale, transform.localScale.z);
            transform.localPosition = initPosition;
            transform.localEulerAngles = new Vector3(0,0,-45);
            StartCoroutine("OpenPanel");
        }

        IEnumerator OpenPanel()
        {
            soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);
            BacteriaPanel.SetActive(true);
            // Starts at 10% size so the half-second ease-out-back tween grows it to full size with
            // an overshoot.
            BacteriaPanel.transform.localScale = Vector3.one * 0.1f;
            LeanTween.scale(BacteriaPanel.GetComponent<RectTransform>(), Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(0.5f);
            // The gray overlay appears only after the grow tween's 0.5 s; DelayHidden turns it off
            // before shrinking.
            BacteriaPanel.transform.Find("gray").GetComponent<Image>().enabled = true;
        }

        private void AddBacteriaCount()
        {
            dieCount++;
            // With BacteriaCount 4, the fourth tap makes dieCount 4 and starts the hide; a fifth
            // tap makes it 5 and does nothing.
            if (dieCount == BacteriaCount)
            {
                StartCoroutine("DelayHidden");
                mPayItemAnimationSignal.Dispatch(true);
            }
        }

        private void CloseBacteriaPanel()
        {
            soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
            isCanDrag = true;
            mCollider.SetActive(true);
            mPlayIdleAniSignal.Dispatch(true);
            // If the auto-hide from AddBacteriaCount is already running, the isHide guard makes
            // this call end at once.
            StartCoroutine("DelayHidden");
        }

        IEnumerator DelayHidden()
        {
            if (isHide)
                yield break;
            isHide = true;
            BacteriaPanel.transform.Find("gray").GetComponent<Image>().enabled = false;
            LeanTween.scale(BacteriaPanel.GetComponent<RectTransform>(), Vector3.one * 0.1f, 0.5f).setEase(LeanTweenType.easeInBack);
            yield return new WaitForSeconds(0.5f);
            BacteriaPanel.SetActive(false);
            isHide = false;
        }

        /// <summary>
        /// Enabling the comb always reactivates the spot, even after a completion had disabled it.
        /// </summary>
        private void OnEnable()
        {
            mCollider.SetActive(true);
        }

        private void OnDisable()
        {
            mCollider.SetActive(false);
        }

        private void PlaySoundEffect(bool pStart)
        {
            // The looping drag clip is gated on the music layer, unlike the one-shot sounds, which
            // play on the main layer.
            if (soundManager.IsLayerMuted(SoundLayer.Music))
                return;

            if (GetComponent<AudioSource>() == null)
                return;
            if (pStart)
            {
                GetComponent<AudioSource>().Play();
            }
            else
            {
                GetComponent<AudioSource>().Stop();
            }
        }
    }
}
