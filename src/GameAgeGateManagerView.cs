/*
 * Runs a looping age-picker wheel: one row per age, rows wrapped so the list loops, and the row
 * nearest local y 0 taken as the chosen age. Clicks, arrow buttons and drag flings each move
 * dragRolerTrans off its local zero; Update eases it back and shifts every row by the same world
 * distance, so the targeted row ends centred. Start hides the view, hooks input and calls
 * OnRegister to build rows and pop the view in. Confirming, skipping or a back press with an age
 * over 12 sets a birth year and closes the view.
 */
using UnityEngine;
using TabTale;
using TabTale.Plugins.PSDK;
using UnityEngine.EventSystems; // 必需
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class GameAgeGateManagerView : MonoBehaviour
{
    /// <summary>
    /// Rows are made from minAge upward and stop at maxAge or after the row for 81, whichever comes
    /// first.
    /// </summary>
    public int maxAge = 99;
    public int minAge;
    /// <summary>
    /// On entry this is the default age to centre; InitAgeItems resets it to -1, and from then on
    /// SetCurAge keeps it equal to the centred row's targetAge, which is -1 for the placeholder
    /// row.
    /// </summary>
    public int curAge = 1; //当前的年龄
    public float itemSizeY = 60f;
    public UnityEngine.Color fromColor = UnityEngine.Color.white;
    public UnityEngine.Color toColor = new UnityEngine.Color(1, 1, 1, 0.5f);
    private List<GameObject> ageGateItemList = new List<GameObject>();


    public float clickScrollSpeed = 15f;
    public float dragScrollSpeed = 15f;

    private Vector3 recordPos = Vector2.zero;
    private Vector2 startDragPos = Vector3.zero;
    public float dragFactor = 10f;


    //scroll
    public GameObject scaleParent;

    public GameObject scrollRect;
    public GameObject itemPrefab;
    private Transform itemUIParent;

    private Camera uiCamera;

    /// <summary>
    /// Wrap bounds set once in InitAgeItems: a row whose local y passes plus or minus limitPosY is
    /// moved by totalLengthY to the other end.
    /// </summary>
    private float limitPosY;
    private float totalLengthY;

    /// <summary>
    /// Scroll marker: its local offset from zero is the distance the wheel still has to travel, and
    /// Update moves the rows by the same amount as it eases back.
    /// </summary>
    public Transform dragRolerTrans;

    public GameObject disableOkButton;
    public GameObject imageBgUI;

    /// <summary>
    /// Makes sure the placeholder row is inserted only once, since inserting it repeats the loop
    /// for the default age.
    /// </summary>
    private bool setDefaultAge = false;

    private bool isDragItems = false;
    /// <summary>
    /// Glide modes: both run the same easing in Update, at clickScrollSpeed or dragScrollSpeed;
    /// starting one clears the other.
    /// </summary>
    private bool clickToScrollItems = false;
    private bool dragToScrollitems = false;
    private float dragEndSpeed = 0;

    float startTime;
    float distance;
    /// <summary>
    /// Called at the end of Start; itemUIParent must be set before InitAgeItems parents the rows to
    /// it.
    /// </summary>
    protected void OnRegister()
    {
        ButtonClick.OnButtonClicked += OnButtonClickWithButtonName;

        itemUIParent = scrollRect.transform;

        InitAgeItems();
        AppearView();
    }

    /// <summary>
    /// Runs from OnDestroy and removes the listeners added in Start and InitAgeItems.
    /// </summary>
    protected void OnUnRegister()
    {
        ButtonClick.OnButtonClicked -= OnButtonClickWithButtonName;
        itemPrefab = null;
        scrollRect = null;
        scaleParent = null;

        for (int i = 0; i < ageGateItemList.Count; i++)
        {
            ageGateItemList[i].GetComponent<GameAgeGateDragView>().onClickSignal.RemoveListener(onClickEvent);
            ageGateItemList[i].GetComponent<GameAgeGateDragView>().onBeginDragSignal.RemoveListener(onBeginDragEvent);
            ageGateItemList[i].GetComponent<GameAgeGateDragView>().onDragSignal.RemoveListener(onDragEvent);
            ageGateItemList[i].GetComponent<GameAgeGateDragView>().onEndDragSignal.RemoveListener(onEndDragEvent);
        }

        imageBgUI.GetComponent<GameAgeGateDragView>().onBeginDragSignal.RemoveListener(onBeginDragEvent);
        imageBgUI.GetComponent<GameAgeGateDragView>().onDragSignal.RemoveListener(onDragEvent);
        imageBgUI.GetComponent<GameAgeGateDragView>().onEndDragSignal.RemoveListener(onEndDragEvent);
    }

    void OnDestroy()
    {
        OnUnRegister();
    }

    protected void Start()
    {
        if (scaleParent == null)
        {
            scaleParent = this.gameObject;
        }
        // Zero scale keeps the view hidden until AppearView tweens it in.
        scaleParent.transform.localScale = Vector3.zero;

        imageBgUI.GetComponent<GameAgeGateDragView>().onBeginDragSignal.AddListener(onBeginDragEvent);
        imageBgUI.GetComponent<GameAgeGateDragView>().onDragSignal.AddListener(onDragEvent);
        imageBgUI.GetComponent<GameAgeGateDragView>().onEndDragSignal.AddListener(onEndDragEvent);

        OnRegister();
    }

    protected void OnButtonClickWithButtonName(string buttonName)
    {
        switch (buttonName)
        {
            case "AgeGateOK":
                {
                    IPsdkAudience audienceService = PSDKMgr.Instance.GetAudience();
                    // With curAge 20 the birth year is the current year minus 20.
                    audienceService.SetBirthYear(DateTime.Now.Year - curAge);
                    DisappearView();
                }
                break;
            case "AgeGateUp":
                {
                    onClickArrowButton(true);
                }
                break;
            case "AgeGateDown":
                {
                    onClickArrowButton(false);
                }
                break;
            case "age_skip":
                {
                    SaveSkipAge();
                }
                break;
        }
    }

    private void AppearView()
    {
        scaleParent.transform.localScale = Vector3.zero;

        // Ignores time scale, so the 0.4 s pop-in runs even while the game is paused.
        LeanTween.scale(scaleParent, Vector3.one, 0.4f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
    }

    public void DisappearView()
    {
        // The flag is written when the close starts, before the tween finishes and Close runs.
        PlayerPrefs.SetInt("AgeGateConfirmed", 1);
        LeanTween.scale(scaleParent, Vector3.zero, 0.4f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack)
        .setOnComplete(this.GetComponent<TabTale.AppModalView>().Close);
    }

    private void InitAgeItems()
    {
        // The n-th row created is placed at itemSizeY * (defaultAge - n), so row number defaultAge
        // sits at y 0; with minAge 1, curAge 1 and itemSizeY 60, the placeholder is at 0, age 1 at
        // -60 and age 2 at -120.
        int defaultAge = curAge;
        curAge = -1;
        for (int i = minAge; i <= maxAge; i++)
        {
            GameObject item = UnityEngine.Object.Instantiate(itemPrefab);
            item.name = itemPrefab.name + "_" + i;
            item.transform.SetParent(itemUIParent);
            item.transform.localScale = Vector3.one;
            item.GetComponent<RectTransform>().SetHeight(itemSizeY);
            ageGateItemList.Add(item);

            int endAge = i;

            item.transform.localPosition = Vector3.up * itemSizeY * (defaultAge - ageGateItemList.Count);
            // limitPosY and totalLengthY are still unset here, so this call wraps nothing and only
            // sets scale and colour; the real wrap is done in the second loop.
            CheckoutItemPos(item);

            var showText = item.GetComponentInChildren<Text>();
            showText.text = endAge.ToString();

            //出现时的默认年龄段
            if (!setDefaultAge && i == defaultAge)
            {
                endAge = -1;
                showText.text = "--";

                i--;
                setDefaultAge = true;
            }

            item.GetComponent<GameAgeGateDragView>().targetAge = endAge;

            item.GetComponent<GameAgeGateDragView>().onClickSignal.AddListener(onClickEvent);
            item.GetComponent<GameAgeGateDragView>().onBeginDragSignal.AddListener(onBeginDragEvent);
            item.GetComponent<GameAgeGateDragView>().onDragSignal.AddListener(onDragEvent);
            item.GetComponent<GameAgeGateDragView>().onEndDragSignal.AddListener(onEndDragEvent);

            // Row 81 is relabelled "80+" but keeps targetAge 81, and no further rows are made.
            if (i > 80)
            {
                showText.text = "80+";
                break;
            }
        }

        // With 10 rows of 60: limitPosY is 360 and totalLengthY 601, so a row below -360 jumps up
        // by 601.
        limitPosY = (ageGateItemList.Count + 2) * itemSizeY / 2;
        totalLengthY = ageGateItemList.Count * itemSizeY + 1;

        dragRolerTrans.localPosition = Vector3.zero;

        for (int i = 0; i < ageGateItemList.Count; i++)
        {
            CheckoutItemPos(ageGateItemList[i]);
        }
        SetCurAge();
    }

    public void SaveAgeGate()
    {
    }

    void Update()
    {
        if (clickToScrollItems == true)
        {
            Vector3 oldPos = dragRolerTrans.position;
            // Lerp toward zero slows as it nears; under 0.05 the marker snaps to zero and the
            // glide ends.
            dragRolerTrans.localPosition = Vector3.Lerp(dragRolerTrans.localPosition, Vector3.zero, Time.deltaTime * clickScrollSpeed);
            if (Mathf.Abs(dragRolerTrans.localPosition.y) < 0.05f)
            {
                dragRolerTrans.localPosition = Vector3.zero;
                clickToScrollItems = false;
            }

            // Measured after the snap, so the final step is included and the rows travel exactly
            // as far as the marker did in total.
            float moveLength = dragRolerTrans.position.y - oldPos.y;

            for (int i = 0; i < ageGateItemList.Count; i++)
            {
                ageGateItemList[i].transform.position += Vector3.up * moveLength;
                CheckoutItemPos(ageGateItemList[i]);
            }

            SetCurAge();
        }

        if (dragToScrollitems == true)
        {
            Vector3 oldPos = dragRolerTrans.position;
            dragRolerTrans.localPosition = Vector3.Lerp(dragRolerTrans.localPosition, Vector3.zero, Time.deltaTime * dragScrollSpeed);
            if (Mathf.Abs(dragRolerTrans.localPosition.y) < 0.05f)
            {
                dragRolerTrans.localPosition = Vector3.zero;
                dragToScrollitems = false;
            }

            float moveLength = dragRolerTrans.position.y - oldPos.y;

            for (int i = 0; i < ageGateItemList.Count; i++)
            {
                ageGateItemList[i].transform.position += Vector3.up * moveLength;
                CheckoutItemPos(ageGateItemList[i]);
            }

            SetCurAge();
        }
    }

    private void onClickArrowButton(bool pIsUp)
    {
        // Up puts the marker one row below zero; easing it back moves every row up one slot,
        // centring the row that was just below.
        Vector3 movePos = pIsUp ? Vector3.down * itemSizeY : Vector3.up * itemSizeY;
        dragRolerTrans.localPosition += movePos;

        dragToScrollitems = false;
        clickToScrollItems = true;
    }

    private void onClickEvent(GameObject pSelectItem)
    {
        dragToScrollitems = false;
        // An already centred row starts no glide; otherwise the marker jumps to the row and the
        // glide brings that row to the centre.
        clickToScrollItems = pSelectItem.transform.localPosition.y == 0 ? false : true;
        dragRolerTrans.position = pSelectItem.transform.position;
    }

    private void onBeginDragEvent(PointerEventData eventData)
    {
        dragToScrollitems = false;
        isDragItems = true;
        recordPos = eventData.position;
        startDragPos = eventData.position;
        startTime = Time.time;
        clickToScrollItems = false;
    }

    private void onDragEvent(PointerEventData eventData)
    {

    }

    private void onEndDragEvent(PointerEventData eventData)
    {
        isDragItems = false;
        // Fling: a last delta.y of 5 with dragFactor 10 puts the marker at local y -50, so an
        // upward swipe makes rows glide upward.
        dragEndSpeed = eventData.delta.y * dragFactor;

        Vector3 targetDisPos = Vector3.down * dragEndSpeed;
        dragRolerTrans.localPosition = targetDisPos;

        float targetDis = float.MaxValue;
        Transform targetTrans = null;

        // Snaps the marker onto the row nearest the fling point, so the glide always ends with a
        // whole row centred; at least one row must exist.
        for (int i = 0; i < ageGateItemList.Count; i++)
        {
            var itemPos = ageGateItemList[i].transform.position;
            float absDis = Mathf.Abs(itemPos.y - dragRolerTrans.position.y);
            if (absDis < targetDis)
            {
                targetDis = absDis;
                targetTrans = ageGateItemList[i].transform;

            }
        }

        dragRolerTrans.position = targetTrans.position;
        dragToScrollitems = true;
    }

    /// <summary>
    /// Moves a row by at most one loop length per call; callers run this after every shift so rows
    /// never get far past the bounds.
    /// </summary>
    private void CheckoutItemPos(GameObject pItem)
    {
        if (pItem.transform.localPosition.y < -limitPosY)
        {
            pItem.transform.localPosition += Vector3.up * totalLengthY;
        }
        else if (pItem.transform.localPosition.y > limitPosY)
        {
            pItem.transform.localPosition -= Vector3.up * totalLengthY;
        }

        SetItemScaleAndColor(pItem);
    }

    private void SetItemScaleAndColor(GameObject pItem)
    {
        Vector3 fromScale = Vector3.one * 1.2f;
        Vector3 toScale = Vector3.one;

        // A row at y 30 with itemSizeY 60 gives blend 0.5 and text scale 1.1; 1.2 at the centre, 1
        // at one row away or more.
        float blendValue = Mathf.Clamp(Mathf.Abs(pItem.transform.localPosition.y) / itemSizeY, 0, 1);
        Vector3 blendScale = fromScale - (fromScale - toScale) * blendValue;
        pItem.GetComponentInChildren<Text>().transform.localScale = blendScale;

        // At the center the text takes fromColor; one item away or more, it takes toColor.
        Color blendColor = fromColor - (fromColor - toColor) * blendValue;
        pItem.GetComponentInChildren<Text>().color = blendColor;
    }

    private void SetCurAge()
    {
        // On a tie the earlier row in the list wins; an empty list leaves curAge unchanged.
        float minAbsY = float.MaxValue;
        GameObject nearestItem = null;

        for (int i = 0; i < ageGateItemList.Count; i++)
        {
            float absY = Mathf.Abs(ageGateItemList[i].transform.localPosition.y);
            if (absY < minAbsY)
            {
                minAbsY = absY;
                nearestItem = ageGateItemList[i];
            }
        }

        if (nearestItem == null)
        {
            return;
        }
        curAge = nearestItem.GetComponent<GameAgeGateDragView>().targetAge;
        // Shows disableOkButton while the placeholder is centred and hides it for any real age.
        disableOkButton.SetActive(curAge < 0);
    }

    protected bool OnBackButtonPress()
    {
        Debug.LogError("aaaaaa");
        // Returns true only when it closes the view; ages of 12 or less, and the placeholder,
        // leave it open.
        if (curAge > 12)
        {
            Debug.LogError("bbbbbb");
            IPsdkAudience audienceService = PSDKMgr.Instance.GetAudience();
            audienceService.SetBirthYear(DateTime.Now.Year - curAge);
            DisappearView();
            return true;
        }
        return false;
    }

    private void SaveSkipAge()
    {
        IPsdkAudience audienceService = PSDKMgr.Instance.GetAudience();
        // Skip records a fixed age of 11 rather than the wheel's value.
        audienceService.SetBirthYear(DateTime.Now.Year - 11);
        DisappearView();
    }
}
