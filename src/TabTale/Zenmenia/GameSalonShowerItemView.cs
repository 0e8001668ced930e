/*
 * Lets the player press and drag a shower head over foam spots to rinse them. Pressing hides this
 * button's image and shows TargetGameObject; dragging moves it to the pointer and fades out each
 * foam spot under Trigger; releasing hides it and restores the button. When count reaches the
 * number of Animation components found, isCanDrag turns off all three handlers.
 */
using System;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class GameSalonShowerItemView:GameView,  IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        [Inject]
        public PayItemAnimationSignal mPayItemAnimationSignal { get; set; }

        [Inject]
        public  SetWaterActiveSignal mSetWaterActiveSignal { get; set; }

        [Inject]
        public  PlayIdleAniSignal mPlayIdleAniSignal { get; set; }


        [Inject]
        public SoundManager soundManager { get; set; }


        public GameObject TargetGameObject;
        public GameObject Trigger;
        public GameObject FoamParent;
        private Vector3 initPosition;
        private Camera UICamera;
        /// <summary>
        /// Holds every Animation under FoamParent; its length is the number of rinses needed to
        /// finish.
        /// </summary>
        private Animation [] foamsAnim;
        private int count = 0;
        private bool isCanDrag = true;

        protected override void OnRegister()
        {
            base.OnRegister();

            initPosition = TargetGameObject.transform.localPosition;
            UICamera = GameObject.Find("Camera_UI").GetComponent<Camera>();
            foamsAnim = FoamParent.GetComponentsInChildren<Animation>();

        }

        protected override void OnUnRegister()
        {
            UICamera = null;

            base.OnUnRegister();
        }


        public void OnPointerDown(PointerEventData eventData)
        {
            if (isCanDrag)
            {
                mPlayIdleAniSignal.Dispatch(false);
                GetComponent<Image>().enabled = false;
                TargetGameObject.SetActive(true);

                // When the Music layer is muted, the shower's own AudioSource, if it has one, is
                // muted too.
                if (soundManager.IsLayerMuted(SoundLayer.Music))
                {
                    if (TargetGameObject.GetComponentInChildren<AudioSource>() != null)
                    {
                        TargetGameObject.GetComponentInChildren<AudioSource>().mute = true;
                    }
                }
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (isCanDrag)
            {
                TargetGameObject.transform.position = UICamera.ScreenToWorldPoint(eventData.position);
                CheckFoamOpen();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (isCanDrag)
            {
                TargetGameObject.transform.localPosition = initPosition;
                TargetGameObject.SetActive(false);

                GetComponent<Image>().enabled = true;
            }
        }

        private void CheckFoamOpen()
        {
            foreach (var foam in foamsAnim)
            {
                // The hit box is taller than it is wide: within 0.3 world units of Trigger on x
                // and 0.4 on y.
                if (Mathf.Abs(foam.transform.position.x - Trigger.transform.position.x) < 0.3f && Mathf.Abs(foam.transform.position.y - Trigger.transform.position.y) < 0.4f)
                {   
                    if (!foam.isPlaying)
                    {
                        
                        // Only fully opaque spots count. Dropping alpha to 0.98 at once marks the
                        // spot as rinsed, so later frames skip it while the 0.5 s fade to
                        // transparent runs.
                        if (foam.GetComponent<Image>().color.a == 1)
                        {
                            foam.GetComponent<Image>().color = new Color(1, 1, 1, 0.98f);
                            LeanTween.color(foam.gameObject.GetComponent<RectTransform>(), new Color(1, 1, 1, 0f), 0.5f);
                            count++;
                            // Sends the integer in the third underscore-separated part of the
                            // spot's name, so a name such as foam_a_3 sends 3; every spot name
                            // must have that part.
                            mSetWaterActiveSignal.Dispatch(int.Parse(foam.gameObject.name.Split('_')[2]));
                            // For example, with 12 spots the twelfth rinse locks the shower,
                            // returns it to its start position and dispatches the pay animation.
                            if (count == foamsAnim.Length)
                            {
                                isCanDrag = false;
                                TargetGameObject.transform.localPosition = initPosition;
                                TargetGameObject.SetActive(false);
                                GetComponent<Image>().enabled = true;
                                mPayItemAnimationSignal.Dispatch(true);
                            }
                        }
                    }

                }
            }
        }
    }
}
