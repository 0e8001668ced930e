/*
 * Runs a colour swatch button for dressup and declares the two signals the swatches use. Each
 * swatch's parent container starts at zero scale and tweens in or out on Appear and Disappear
 * statuses from the shared ChangeColorButtonSignal. A click first broadcasts UnSelect so the other
 * swatches clear their highlight, then marks this swatch as selected and dispatches its colour on
 * ChangeColorSignal. A BeDefault status highlights only the swatches whose targetColorType is
 * White.
 */
using UnityEngine;
using TabTale;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    public class GameDressupChangeColorView : GameView, IPointerClickHandler
    {
        [Inject]
        public ChangeColorSignal changeColorSignal { set; get; }

        [Inject]
        public ChangeColorButtonSignal changeColorButtonSignal { set; get; }

        /// <summary>
        /// Compared against incoming statuses: it decides which swatch keeps its highlight on
        /// UnSelect and which one lights up on BeDefault.
        /// </summary>
        public ChangeColorType targetColorType;

        /// <summary>
        /// Colour sent on ChangeColorSignal when this swatch is clicked.
        /// </summary>
        public Color targetChangeColor = Color.white;

        public bool isSelect = false;

        public GameObject selectEffectObj;

        public Transform parentTrans;

        #region SignalMethod

        protected override void OnRegister()
        {
            base.OnRegister();

            selectEffectObj.SetActive(isSelect);

            // Falls back to the direct parent when no container was assigned in the inspector.
            if (parentTrans == null)
                parentTrans = this.transform.parent;

            // The container stays hidden until an Appear status tweens it back to full size.
            parentTrans.localScale = Vector3.zero;
            changeColorButtonSignal.AddListener(OnChangeStatusEvent);
        }

        protected override void OnUnRegister()
        {
            changeColorButtonSignal.RemoveListener(OnChangeStatusEvent);
            base.OnUnRegister();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The clicking swatch also receives this UnSelect and clears itself, so isSelect must
            // be set after the dispatch for its own highlight to survive.
            changeColorButtonSignal.Dispatch(ChangeColorType.UnSelect);
            isSelect = true;
            selectEffectObj.SetActive(isSelect);
            // isSelect was just set to true, so the colour is dispatched on every click.
            if (isSelect)
                changeColorSignal.Dispatch(targetChangeColor);
        }

        private void OnChangeStatusEvent(ChangeColorType pStatus)
        {
            switch (pStatus)
            {
                case ChangeColorType.Appear:
                    // Both tweens take 0.2 s; the back eases overshoot slightly on the way in and
                    // pull back before shrinking on the way out.
                    LeanTween.scale(parentTrans.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutBack);
                    break;
                case ChangeColorType.Disappear:
                    LeanTween.scale(parentTrans.gameObject, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInBack);
                    break;
                case ChangeColorType.UnSelect:
                    // pStatus is UnSelect in this branch, so the check only spares a swatch whose
                    // own targetColorType is UnSelect.
                    if (pStatus != targetColorType)
                    {
                        isSelect = false;
                        selectEffectObj.SetActive(isSelect);
                    }
                    break;
                case ChangeColorType.BeDefault:
                    // Exactly the swatches typed White become selected; every other swatch is
                    // cleared.
                    isSelect = targetColorType == ChangeColorType.White;
                    selectEffectObj.SetActive(isSelect);
                    break;             
                default:
                    break;
            }
        }

        #endregion


    }
    public class ChangeColorSignal : strange.extensions.signal.impl.Signal<Color> { }
    public class ChangeColorButtonSignal : strange.extensions.signal.impl.Signal<ChangeColorType> { }
}
