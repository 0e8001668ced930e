/*
 * Shows a store popup that grows in on registration and shrinks away when StorePopupCloseSignal is
 * dispatched. When the shrink tween completes, popupDisappear detaches the listener, dispatches
 * false on GameSceneLockMaskSignal and closes the AppModalView. OnUnRegister removes the listener
 * again and unloads unused assets.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

using TabTale.Zenmenia;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TabTale.Events;
using LitJson;
using TabTaleUtil;


public class GameStorePopupView : GameView {

    public GameObject scaleParent;
    public GameObject grayBg;

    [Inject]
    public StorePopupCloseSignal storePopupCloseSignal{ get; set; }

    [Inject]
    public GameSceneLockMaskSignal lockMaskSignal { get; set; }

    protected override void OnRegister(){
        base.OnRegister();
        // The listener is attached before the intro starts, so a close signal sent during the grow
        // animation still triggers the shrink.
        storePopupCloseSignal.AddListener(popupViewDisAppear);
        popupViewAppear();
    }

    protected override void OnUnRegister()
    {
        storePopupCloseSignal.RemoveListener(popupViewDisAppear);
        Resources.UnloadUnusedAssets();
        base.OnUnRegister();
    }

    private void popupViewAppear()
    {
        // Starting from zero makes the tween grow from nothing. easeOutBack overshoots past full
        // size and then settles at Vector3.one.
        scaleParent.transform.localScale = Vector3.zero;
        LeanTween.scale(scaleParent, Vector3.one, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
    }

    public void popupViewDisAppear()
    {
        grayBg.GetComponent<Image>().color = Color.clear;
        LeanTween.scale(scaleParent, Vector3.zero, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack).setOnComplete(popupDisappear);
    }

    void popupDisappear()
    {
        // Once the close finishes, later dispatches of the signal no longer reach this view.
        storePopupCloseSignal.RemoveListener(popupViewDisAppear);
        // Passing false releases the scene lock mask.
        lockMaskSignal.Dispatch(false);
        this.GetComponent<AppModalView>().Close();
    }

}


public class StorePopupCloseSignal : strange.extensions.signal.impl.Signal
{
}
