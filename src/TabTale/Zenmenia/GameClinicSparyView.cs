/*
 * Drag-to-treat tool for a clinic scene. Pressing shows this item's tips and starts the stand
 * loop. Dragging hides the tool icon and moves TargetGameObject under the pointer, while a line
 * cast along z through Trriger looks for a GameClinicSickItemView. For Spray and Corron, each drag
 * frame over a matching sick item lowers its SpineObj alpha. Once faded, the item is replaced by a
 * star effect and counted; at SickCount the item's state is stored in GameData and
 * ClinicPlayAniSignal is sent. Other item ids finish on their first matching hit.
 * IsClinicCanDragSignal turns dragging on or off and triggers the return of a tool left out.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class GameClinicSparyView : GameView, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public GameClinicItemId itemId;

        /// <summary>
        /// Its Image is hidden while the tool is dragged and shown again when the tool returns.
        /// MoveBack reads its enabled state to tell whether a return is pending.
        /// </summary>
        public GameObject selfObj;
        public GameObject mLockedObj;
        public GameObject mGetFreeObj;
        public GameObject mCompleteObj;

        public GameObject TargetGameObject;
        /// <summary>
        /// Its x and y set where the hit test line runs.
        /// </summary>
        public GameObject Trriger;

        /// <summary>
        /// Local rest position of TargetGameObject, captured at registration.
        /// </summary>
        private Vector3 initPosition;
        private bool mIsUnlocked;
        private Camera UICamera;
        /// <summary>
        /// Sick items removed so far; completion is reached when it equals SickCount. It is never
        /// reset in this class.
        /// </summary>
        private int cureSickCount;
        /// <summary>
        /// Subtracted in local space after the tool is placed at the pointer.
        /// </summary>
        public Vector3 offset;

        /// <summary>
        /// Its Image blocks raycasts from press until release, or until the item completes.
        /// </summary>
        public GameObject shiledObj;


        public GameObject starParPerfab;

        /// <summary>
        /// Gates every drag handler; it changes only through IsClinicCanDragSignal.
        /// </summary>
        private bool IsCanDrag = true;

        /// <summary>
        /// How many sick items must be removed before a Spray or Corron item completes.
        /// </summary>
        public int SickCount = 3;

        /// <summary>
        /// Alpha removed per second of hovering. Example: speed 3 at 60 fps takes about 0.05 per
        /// frame, so alpha goes from 1 to 0.1 in roughly 18 frames, about 0.3 s.
        /// </summary>
        public int speed = 3;

        [Inject]
        public GameData gameData { get; set; }
        [Inject]
        public ClinicPlayAniSignal mClinicPlayAniSignal { get; set; }
        [Inject]
        public IsClinicCanDragSignal mIsCanDragSignal { get; set; }
        [Inject]
        public PlayStandLoopSignal mPlayStandLoopSignal { get; set; }
        [Inject]
        public StopPlayStandLoopSignal mStopPlayStandLoopSignal { get; set; }

        [Inject]
        public PlaySparyAnimSingal mPlaySparyAnimSingal { get; set; }

        [Inject]
        public ClinicTipSignal mClinicTipSignal { get; set; }

        [Inject]
        public SprayHandTipSignal SprayHandTipSignal { get; set; }

        [Inject]
        public SoundManager soundManager { get; set; }

        public void OnPointerDown(PointerEventData eventData)
        {
            shiledObj.GetComponent<Image>().raycastTarget = true;
            mPlayStandLoopSignal.Dispatch();
            this.SprayHandTipSignal.Dispatch(true);


            // Shows this item's tip views while the finger is down; the release and any hit hide
            // them again.
            mClinicTipSignal.Dispatch(itemId, true);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            shiledObj.GetComponent<Image>().raycastTarget = false;
            mStopPlayStandLoopSignal.Dispatch();

            mClinicTipSignal.Dispatch(itemId, false);
            this.SprayHandTipSignal.Dispatch(false);
        }

        protected override void OnRegister()
        {
            base.OnRegister();
            mIsCanDragSignal.AddListener(SetIsCanDrag);
            // Read once at registration, so TargetGameObject must already be at rest in its slot
            // then.
            initPosition = TargetGameObject.transform.localPosition;
            mLockedObj.SetActive(false);
            mGetFreeObj.SetActive(false);
            // Looked up by object name; the drag conversion in OnDrag depends on it.
            UICamera = GameObject.Find("Camera_UI").GetComponent<Camera>();
        }

        protected override void OnUnRegister()
        {
            mIsCanDragSignal.RemoveListener(SetIsCanDrag);
            UICamera = null;
            base.OnUnRegister();
        }

        private void SetIsCanDrag(bool isCanDrag)
        {
            // Every dispatch stores the flag and runs MoveBack, which does nothing while dragging
            // is off.
            IsCanDrag = isCanDrag;
            StartCoroutine("MoveBack");
        }

        private IEnumerator MoveBack()
        {
            // Corron case: once dragging is re-enabled and the item is recorded as done but not
            // yet marked, the complete marker is shown and this whole tool object is destroyed.
            if (IsCanDrag && itemId == GameClinicItemId.Corron && gameData.GetClinicItemState(itemId) &&
                !mCompleteObj.activeSelf)
            {
                soundManager.PlaySound(CustomSoundMapping.Map.EffectComplete, SoundLayer.Main, false);
                mCompleteObj.SetActive(true);
                Destroy(this.gameObject);
            }
            // A hidden icon means the tool was left out. Example: dragging is disabled mid-drag,
            // so OnEndDrag skips its reset; a later true dispatch then tweens the tool home over
            // 0.5 s.
            if (IsCanDrag && !selfObj.GetComponent<Image>().enabled)
            {
                LeanTween.moveLocal(TargetGameObject, initPosition, 0.5f);
                yield return new WaitForSeconds(0.5f);
                // Snaps exactly to rest after the tween, then swaps the tool back to its icon.
                TargetGameObject.transform.localPosition = initPosition;
                TargetGameObject.SetActive(false);
                selfObj.GetComponent<Image>().enabled = true;
                // The activeSelf check keeps the completion sound and marker to a single showing.
                if (gameData.GetClinicItemState(itemId) && !mCompleteObj.activeSelf)
                {
                    soundManager.PlaySound(CustomSoundMapping.Map.EffectComplete, SoundLayer.Main, false);
                    mCompleteObj.SetActive(true);
                }
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (IsCanDrag)
            {
                selfObj.GetComponent<Image>().enabled = false;
                TargetGameObject.SetActive(true);
                // When the music layer is muted, the spray tool's own looping audio is muted too;
                // the search happens right after the tool is activated.
                if (soundManager.IsLayerMuted(SoundLayer.Music) && itemId == GameClinicItemId.Spray)
                {
                    if(TargetGameObject.GetComponentInChildren<AudioSource>() != null)
                    {
                        TargetGameObject.GetComponentInChildren<AudioSource>().mute = true;
                    }
                }
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (IsCanDrag)
            {
                // A normal drop returns the tool at once, without the tween used by MoveBack.
                TargetGameObject.transform.localPosition = initPosition;
                TargetGameObject.SetActive(false);
                selfObj.GetComponent<Image>().enabled = true;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (IsCanDrag)
            {
                //瓶子移动
                TargetGameObject.transform.position = UICamera.ScreenToWorldPoint(eventData.position);
                // The offset is applied in local space after the world placement.
                TargetGameObject.transform.localPosition -= offset;
                // Hit testing stops once the item is recorded as done.
                if (!gameData.GetClinicItemState(itemId))
                {
                    RaycastHit hit;
                    Debug.DrawLine(
                        new Vector3(Trriger.transform.position.x, Trriger.transform.position.y, -50),
                        new Vector3(Trriger.transform.position.x, Trriger.transform.position.y, 50), Color.red);
                    // Casts from z -50 to 50 at Trriger's x and y, so it finds 3D colliders under
                    // that point regardless of depth.
                    if (Physics.Linecast(
                        new Vector3(Trriger.transform.position.x, Trriger.transform.position.y, -50),
                        new Vector3(Trriger.transform.position.x, Trriger.transform.position.y, 50),
                        out hit))
                    {
                        // Any hit hides the tips, even when the hit object is not a sick item.
                        mClinicTipSignal.Dispatch(itemId, false);
                        this.SprayHandTipSignal.Dispatch(false);
                        if (hit.transform != null && hit.transform.gameObject.GetComponent<GameClinicSickItemView>() != null)
                        {
                            ClearScarAndHurtProgress(hit.transform.gameObject.GetComponent<GameClinicSickItemView>());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 清除伤疤和疼痛进度条
        /// </summary>
        /// <param name="SickItemData">Sick item data.</param>
        private void ClearScarAndHurtProgress(GameClinicSickItemView SickItemData)
        {
            // Fades only sick items with the same id as this tool.
            if (itemId == SickItemData.itemId && itemId == GameClinicItemId.Spray)
            {
                Color temColor = SickItemData.SpineObj.transform.GetComponent<Renderer>().material.color;
                temColor.a = temColor.a - (speed * Time.deltaTime);
                temColor.a = Mathf.Clamp(temColor.a, 0, 1);
                SickItemData.SpineObj.GetComponent<Renderer>().material.color = temColor;
                // Removal happens at 0.1 rather than 0, so an item is removed before it is fully
                // transparent.
                if (temColor.a <= 0.1f)
                {
                    soundManager.PlaySound(CustomSoundMapping.Map.SingleComplete, SoundLayer.Main, false);
                    // The star takes the sick item's parent and local position, with unit scale,
                    // then the sick item is destroyed.
                    GameObject temStarObj = GameObject.Instantiate(starParPerfab);
                    temStarObj.transform.SetParent(SickItemData.transform.parent);
                    temStarObj.transform.localPosition = SickItemData.transform.localPosition;
                    temStarObj.transform.localScale = Vector3.one;
                    GameObject.Destroy(SickItemData.gameObject);
                    cureSickCount++;
                    // Example with SickCount 3: the first two removals dispatch
                    // PlaySparyAnimSingal; the third stores the state, plays the item animation
                    // and stops blocking raycasts.
                    if (cureSickCount < SickCount)
                    {
                        mPlaySparyAnimSingal.Dispatch();
                    }
                    if (cureSickCount == SickCount)
                    {
                        gameData.SetClinicItemState(itemId, true);
                        mClinicPlayAniSignal.Dispatch(itemId);
                        shiledObj.GetComponent<Image>().raycastTarget = false;
                    }

                }
            }
            // Same fading and counting as Spray, except that on completion the dragged tool is
            // also hidden.
            if (itemId == SickItemData.itemId && itemId == GameClinicItemId.Corron)
            {
                Color temColor = SickItemData.SpineObj.GetComponent<Renderer>().material.color;
                temColor.a = temColor.a - (speed * Time.deltaTime);
                temColor.a = Mathf.Clamp(temColor.a, 0, 1);
                SickItemData.SpineObj.GetComponent<Renderer>().material.color = temColor;
                if (temColor.a <= 0.1f)
                {
                    soundManager.PlaySound(CustomSoundMapping.Map.SingleComplete, SoundLayer.Main, false);
                    GameObject temStarObj = GameObject.Instantiate(starParPerfab);
                    temStarObj.transform.SetParent(SickItemData.transform.parent);
                    temStarObj.transform.localPosition = SickItemData.transform.localPosition;
                    temStarObj.transform.localScale = Vector3.one;
                    GameObject.Destroy(SickItemData.gameObject);
                    cureSickCount++;
                    if (cureSickCount < SickCount)
                    {
                        mPlaySparyAnimSingal.Dispatch();
                    }
                    if (cureSickCount == SickCount)
                    {
                        gameData.SetClinicItemState(itemId, true);
                        mClinicPlayAniSignal.Dispatch(itemId);
                        TargetGameObject.SetActive(false);
                        shiledObj.GetComponent<Image>().raycastTarget = false;
                    }
                }
            }
            // Any other item id completes on its first matching hit, with no fading, star or
            // removal.
            if (itemId == SickItemData.itemId && itemId != GameClinicItemId.Spray && itemId != GameClinicItemId.Corron)
            {
                gameData.SetClinicItemState(itemId, true);
                mClinicPlayAniSignal.Dispatch(itemId);
                shiledObj.GetComponent<Image>().raycastTarget = false;
            }
        }
    }
}
