/*
 * Lets the player drag a shampoo tool over the salon foam spots and grows a foam blob on each spot
 * it reaches. OnBeginDrag resyncs the list of existing foam, enlarges and tilts the tool and stops
 * the idle animation. OnDrag moves the tool to the pointer and runs CheckFoamOpen, and OnEndDrag
 * puts the tool back. CheckFoamOpen spawns foam, limits how often the sound plays and, once enough
 * foam exists, locks the sibling tools and dispatches the pay animation. After that, isCanDrag is
 * false and none of the three handlers act.
 */
using System;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class GameSalonShampooItemView:GameView,IBeginDragHandler, IDragHandler,IEndDragHandler
    {
        [Inject]
        public PayItemAnimationSignal mPayItemAnimationSignal { get; set; }

        [Inject]
        public  PlayIdleAniSignal mPlayIdleAniSignal { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }


        public float initScale = 1.0f;
        public float targetScale = 1.2f;
        public GameObject Trigger;
        public GameObject FoamParent;
        public Sprite [] sprites;
        private Vector3 initPosition;
        private Camera UICamera;
        /// <summary>
        /// Holds every Transform under FoamParent, including FoamParent itself because
        /// GetComponentsInChildren includes the root; these are the spots CheckFoamOpen tests.
        /// </summary>
        private Transform [] foamsTrans;
        private bool isCanDrag = true;
        private string foamPrefabName = "UIPrefabs/little_foam";
        /// <summary>
        /// Holds the foam objects under the scene object named Foam, both those gathered in
        /// OnBeginDrag and those spawned in CheckFoamOpen; its count decides completion.
        /// </summary>
        private System.Collections.ArrayList foamArr = new System.Collections.ArrayList();

        /// <summary>
        /// The earliest Time.time at which the shampoo sound may play again.
        /// </summary>
        private float timeLimit = 0;

        protected override void OnRegister()
        {
            base.OnRegister();

            initPosition = transform.localPosition;
            // Requires a scene object named Camera_UI that has a Camera; OnDrag converts pointer
            // positions through it.
            UICamera = GameObject.Find("Camera_UI").GetComponent<Camera>();
            foamsTrans = FoamParent.GetComponentsInChildren<Transform>();
        }

        protected override void OnUnRegister()
        {
            UICamera = null;

            base.OnUnRegister();
        }


        public void OnBeginDrag(PointerEventData eventData)
        {
            // Resetting this to zero lets the first foam created in a new drag play the sound at
            // once.
            timeLimit = 0;
            if (isCanDrag)
            {
                // The list is rebuilt only when its size differs from the number of transforms
                // under Foam (root included), so a mismatch is picked up at the start of each
                // drag.
                if (foamArr.Count != GameObject.Find("Foam").GetComponentsInChildren<Transform>().Length)
                {
                    foamArr.Clear();
                    foreach (Transform foam in GameObject.Find("Foam").GetComponentsInChildren<Transform>())
                    {
                        foamArr.Add(foam.gameObject);
                    }
                }
                mPlayIdleAniSignal.Dispatch(false);
                transform.localScale = new Vector3(targetScale, targetScale, transform.localScale.z);
                transform.localEulerAngles = new Vector3(0, 0, 30);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (isCanDrag)
            {
                transform.position = UICamera.ScreenToWorldPoint(eventData.position);
                CheckFoamOpen();
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (isCanDrag)
            {
                transform.localScale = new Vector3(initScale, initScale, transform.localScale.z);
                transform.localPosition = initPosition;
                transform.localEulerAngles = new Vector3(0, 0, 0);
            }
        }

        private void CheckFoamOpen()
        {
            foreach (var foam in foamsTrans)
            {
                // A spot counts as touched when it is within 0.25 world units of Trigger on both x
                // and y and its Image is still enabled, so each spot is handled at most once.
                if (Mathf.Abs(foam.position.x - Trigger.transform.position.x) < 0.25f && Mathf.Abs(foam.position.y - Trigger.transform.position.y) < 0.25f && foam.GetComponent<Image>().enabled)
                {
                    // Only spots whose Image is almost fully transparent (alpha below 0.01) get
                    // foam; visible spots are left alone.
                    if (foam.GetComponent<Image>().color.a < 0.01f)
                    {
                        foam.GetComponent<Image>().enabled = false;
                        // The placeholder is hidden and replaced by a little_foam instance under
                        // Foam at the same local position, with a random sprite from sprites and
                        // the spot's name, drawn last so it sits on top, then faded to opaque
                        // white over half a second.
                        var gm = Instantiate(Resources.Load(foamPrefabName, typeof(GameObject))) as GameObject;
                        gm.transform.SetParent(GameObject.Find("Foam").transform);
                        gm.transform.localPosition = foam.localPosition;
                        gm.GetComponent<Animation>().Play("Salon_Foam_Tobig");
                        int rd = UnityEngine.Random.Range(0, sprites.Length);
                        gm.GetComponent<Image>().sprite = sprites[rd];


                        gm.GetComponent<Image>().SetNativeSize();

                        gm.name = foam.name;
                        gm.transform.SetAsLastSibling();
                        foamArr.Add(gm);
                        LeanTween.color(gm.GetComponent<RectTransform>(), new Color(1, 1, 1, 1), 0.5f);
                        // If the sound plays at time t, no other foam can trigger it before t +
                        // 1.17 s.
                        if (timeLimit < Time.time)
                        {
                            soundManager.PlaySound(CustomSoundMapping.Map.SalonShampo, SoundLayer.Main);
                            timeLimit = Time.time + 1.17f;
                        }

                        // Sets the completion threshold: with 20 entries in foamsTrans (root
                        // included), the tool locks once foamArr holds 15 objects, counting those
                        // gathered in OnBeginDrag.
                        if (foamArr.Count >= foamsTrans.Length - 5)
                        {
                            isCanDrag = false;
                            transform.localScale = new Vector3(initScale, initScale, transform.localScale.z);
                            transform.localPosition = initPosition;
                            transform.localEulerAngles = new Vector3(0, 0, 0);
                            mPayItemAnimationSignal.Dispatch(true);

                            // Disables touch and this drag component on every child of this tool's
                            // parent; each child must carry both components.
                            foreach (Transform t in transform.parent)
                            {
                                t.GetComponent<GameButtonTouchDownUpView>().allowTouch = false;
                                t.GetComponent<GameSalonShampooItemView>().enabled = false;
                            }
                        }
                    }
                }
            }

            // In a second pass, any existing foam under the trigger that is not already animating
            // plays a scale-change animation, so foam reacts when the tool passes over it.
            if (foamArr.Count > 0)
            {
                foreach (GameObject foam in foamArr)
                {
                    if (Mathf.Abs(foam.transform.position.x - Trigger.transform.position.x) < 0.25f && Mathf.Abs(foam.transform.position.y - Trigger.transform.position.y) < 0.25f && !foam.GetComponent<Animation>().isPlaying)
                    {
                        foam.GetComponent<Animation>().Play("Salon_Foam_ScaleChange");
                    }
                }
            }
        }
    }
}
