/*
 * A bacterium that walks back and forth along its local x between range.x and range.y while
 * cycling through a sprite sequence, until it is tapped. Both loops are coroutines that restart
 * themselves by name each pass, so OnDisable and the tap stop them by those same names. A tap
 * plays a sound if targetSpr's name contains "3", then freezes the movement and frames and shows
 * targetSpr. It then fades the image out after half a second and dispatches
 * BacteriaCountAddSignal, at most once per enable.
 */
using System.Collections;
using strange.extensions.context.api;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class GameSalonBugMoveView : GameView, IPointerClickHandler
    {
		[Inject]
		public BacteriaCountAddSignal mBacteriaCountAddSignal { get; set; }
		[Inject]
		public SoundManager soundManager { get; set; }

        /// <summary>
        /// x is the left bound and y the right bound for the target's local x position.
        /// </summary>
        public Vector2 range;
        public Sprite targetSpr;
        public Sprite[] sptires;
        /// <summary>
        /// Local units per second; for example, 120 at 1/60 s per frame moves 2 units each frame.
        /// </summary>
        public int Speed;

        /// <summary>
        /// Not reset on enable, so the walk resumes in the direction it last had.
        /// </summary>
        private bool moveRight;

        public GameObject target;
        private Sprite initSpr;

        private bool IsCanClick;

        protected override void OnRegister()
        {
            initSpr = target.GetComponent<Image>().sprite;
            base.OnRegister();
        }

        protected override void OnUnRegister()
        {
            base.OnUnRegister();
        }

        private void OnEnable()
        {
            IsCanClick = true;
			target.GetComponent<Image>().color = Color.white;
            target.GetComponent<Image>().sprite = initSpr;
            StartCoroutine("BugMove");
            StartCoroutine("BugChangeSprite");
        }

        private void OnDisable()
        {
            StopCoroutine("BugMove");
            StopCoroutine("BugChangeSprite");
            StopCoroutine("FadeOut");
        }

        IEnumerator BugMove()
        {
            // Steps right while below range.y, and reaching or passing range.y flips the
            // direction.
            if (moveRight)
            {
                
                if (target.transform.localPosition.x < range.y)
                {
                    target.transform.localPosition = new Vector3(target.transform.localPosition.x + Time.deltaTime * Speed,
                        target.transform.localPosition.y,
                        target.transform.localPosition.z);
                    if (target.transform.localPosition.x >= range.y)
                    {
                        moveRight = false;
                        
                    }
                }

            }
            // Checked after the right branch, so on the frame the direction flips it also steps
            // back left in that same frame.
            if (!moveRight)
            {
                if (target.transform.localPosition.x > range.x)
                {
                    target.transform.localPosition = new Vector3(target.transform.localPosition.x - Time.deltaTime * Speed,
                        target.transform.localPosition.y,
                        target.transform.localPosition.z);
                    if (target.transform.localPosition.x <= range.x)
                    {
                        moveRight = true;
                        
                    }
                }
            }
            yield return new WaitForEndOfFrame();
            // Starts a fresh copy of itself instead of looping, and StopCoroutine("BugMove") stops
            // whichever copy is current.
            StartCoroutine("BugMove");
        }

        IEnumerator BugChangeSprite()
        {
            // With no frames it ends without restarting and leaves the current sprite in place.
            if (sptires != null && sptires.Length > 0)
            {
                for (int i = 0; i < sptires.Length; i++)
                {
                    target.GetComponent<Image>().sprite = sptires[i];
                    // Each frame shows for 0.05 s, so four sprites make a 0.2 s cycle.
                    yield return new WaitForSeconds(0.05f);
                }
                StartCoroutine("BugChangeSprite");
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!IsCanClick)
                return;
			if (targetSpr.name.Contains("3"))
			{
				soundManager.PlaySound(CustomSoundMapping.Map.Bacteria03, SoundLayer.Main);
			}
            IsCanClick = false;
            // Both loops stop before the swap so neither the walk nor the frame cycle overwrites
            // targetSpr.
            StopCoroutine("BugMove");
            StopCoroutine("BugChangeSprite");
            target.GetComponent<Image>().sprite = targetSpr;
            StartCoroutine("FadeOut");
			mBacteriaCountAddSignal.Dispatch();
        }

        IEnumerator FadeOut()
        {
            yield return new WaitForSeconds(0.5f);
            LeanTween.color(target.GetComponent<RectTransform>(), new Color(1, 1, 1, 0), 0.5f);
        }
    }
}
