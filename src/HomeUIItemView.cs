/*
 * Drives one selectable design item button that tracks whether it is the chosen item for its step
 * and, while locked, offers a rewarded video or the mini store instead. OnRegister subscribes to
 * the shared selection signal and the refresh signal, works out the lock state, then reads the
 * starting selection from gameData.designFaceDataList. A click on an unlocked item dispatches the
 * selection signal, and each item listening for the same step updates its own flag and keeps the
 * list in step. A click on a locked item with an ad ready subscribes to the ad result and requests
 * the ad. The result handler then dispatches the refresh signal so listening items recompute their
 * lock state.
 */
using TabTale;
using TabTale.Zenmenia;
using TabTale.Publishing;
using UnityEngine;
using UnityEngine.EventSystems;

public class HomeUIItemView : GameView,
	IPointerClickHandler,
	IPointerDownHandler,
	IPointerUpHandler
{
	/// <summary>
	/// Analytics event and keys: the availability key is logged when a locked item finds an ad
	/// ready, and the click key when such an item is clicked; rvFlurryValue is sent as the value.
	/// </summary>
	private const string rvFlurryEvent            = "Rewarded_Videos";
	private const string rvFlurryAvailKey         = "Video_Available_Impression";
	private const string rvFlurryClickKey         = "Video_Clicked";

	[Inject]
	public GameData gameData { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public InventoryStateModel inventoryStateModel { get; set; }

	[Inject]
	public GameShowMiniStoreSignal showMiniStoreSignal { get; set; }

	[Inject]
	public IRewardedAds rewardedAds { get; set; }

	[Inject]
	public RequestRefreshButtonRvSignal refreshRvSignal { get; set; }

	[Inject]
	public RequestRewardedAdsSignal requestRvSignal { get; set; }

	[Inject]
	public RewardedAdResultSignal rewardAdResultSignal { get; set; }

	[Inject]
	public GamePluginManager pluginManager { get; set; }

	[Inject]
	public GameRecordStateModel recordStateModel { get; set; }

	/// <summary>
	/// Identifies this item in designFaceDataList, in selection dispatches and as the key of the ad
	/// request, so reward results carrying another key are ignored.
	/// </summary>
	[SerializeField] private string selfName = string.Empty;
	[SerializeField] private DesignFaceStep targetStep;
	[SerializeField] private int targetMorphIndex = 0;

	public GameObject selectEffectObj;
	private bool isSelect = false;
	/// <summary>
	/// When true, a click on the already selected item dispatches selfName + "unSelect", which no
	/// longer equals selfName, so this item deselects itself in OnButtonSelectedEvent.
	/// </summary>
	[SerializeField] private bool enableUnSelect = false;

	/// <summary>
	/// Overwritten by InitLoackStatus on register and on every refresh, so the serialized value
	/// does not survive.
	/// </summary>
	[SerializeField] private bool isLocked;
	public bool neverLocked = true;
	private bool mIsRvReady = false;
	public GameObject lockEffectObj;
	public GameObject getFreeObj;
	public GameObject getFreeEffect;
	public string rvFlurryValue = "Theatre";

	[SerializeField] private bool recordSelect = true;
	/// <summary>
	/// When true, clicking the already selected item dispatches its selection again instead of
	/// stopping.
	/// </summary>
	[SerializeField] private bool workUnderSelect = false;
	[SerializeField] private bool useScale = false;
	/// <summary>
	/// Applied while the pointer is held; release sets the scale to recordScale, which stays
	/// Vector3.one.
	/// </summary>
	public Vector3 toScale = Vector3.one * 1.1f;
	private Vector3 recordScale = Vector3.one;
	
	protected override void OnRegister()
	{
		base.OnRegister();

		gameData.curDesignFaceItemSelectSignal.AddListener(OnButtonSelectedEvent);
		refreshRvSignal.AddListener(InitLoackStatus);

		// Hidden here because InitLoackStatus returns before touching them when neverLocked is
		// true.
		if (lockEffectObj != null)
		{
			lockEffectObj.SetActive(false);
		}

		if (getFreeObj != null)
		{
			getFreeObj.SetActive(false);
		}
		
		InitLoackStatus();
		Init();
	}

	protected override void OnUnRegister()
	{
		selectEffectObj = null;
		lockEffectObj = null;
		getFreeObj = null;
		getFreeEffect = null;

		refreshRvSignal.RemoveListener(InitLoackStatus);
		// RewardResultEvent is only added on a click, so this drops a listener still waiting if
		// the view goes away before the ad result arrives.
		rewardAdResultSignal.RemoveListener(RewardResultEvent);
		gameData.curDesignFaceItemSelectSignal.RemoveListener(OnButtonSelectedEvent);
		
		base.OnUnRegister();
	}

	private void Init()
	{
		if (recordSelect)
		{
			// An item already in the list counts as selected when the view appears.
			isSelect = gameData.designFaceDataList.Contains(selfName);
		}

		if (selectEffectObj != null)
		{
			selectEffectObj.SetActive(isSelect);
		}
	}
	
	public void OnPointerClick(PointerEventData eventData)
	{
		this.soundManager.PlaySound (CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);

		if(isLocked)
		{
			if (mIsRvReady)
			{
				pluginManager.LogEvent(rvFlurryEvent, rvFlurryClickKey, rvFlurryValue);
				rewardAdResultSignal.AddListener(RewardResultEvent);
				// The request key is selfName, which RewardResultEvent compares against pData.key.
				requestRvSignal.Dispatch(new GameElementData(GameElementType.State, selfName, 0));
			}
			else
			{
				showMiniStoreSignal.Dispatch(false);
			}
		}
		else
		{
			// Clicking the item that is already selected does nothing unless unselect or
			// workUnderSelect is enabled.
			if (isSelect && !workUnderSelect)
			{
				if (enableUnSelect)
				{
					gameData.curDesignFaceItemSelectSignal.Dispatch(targetStep, selfName + "unSelect", targetMorphIndex);
				}
				return;
			}

			gameData.curDesignFaceItemSelectSignal.Dispatch(targetStep, selfName, targetMorphIndex);
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (useScale)
		{
			transform.localScale = toScale;
		}

		// Dispatched on every press, locked or not.
		gameData.curDanceButtonUIPressSignal.Dispatch(selfName);
	}
	
	public void OnPointerUp(PointerEventData eventData)
	{
		if (useScale)
		{
			transform.localScale = recordScale;
		}
	}


	#region Event

	private void OnButtonSelectedEvent(DesignFaceStep pStep, string pTargetName, int pIndex)
	{
		// Every item hears every selection, so only dispatches for this item's step are handled.
		if (pStep != targetStep)
		{
			return;
		}

		if (string.IsNullOrEmpty(pTargetName))
		{
			return;
		}

		// Example: A and B share a step and B is clicked, so "B" is dispatched; A sets false and
		// removes "A" from the list, while B sets true and adds "B".
		isSelect = pTargetName == selfName;

		if (selectEffectObj != null)
		{
			selectEffectObj.SetActive(isSelect);
		}

		if (!recordSelect)
		{
			return;
		}

		// The Contains checks keep each name at most once in the list.
		if (!isSelect && gameData.designFaceDataList.Contains(selfName))
		{
			gameData.designFaceDataList.Remove(selfName);
		}
		else if (isSelect && !gameData.designFaceDataList.Contains(selfName))
		{
			gameData.designFaceDataList.Add(selfName);
		}
	}

	#endregion

	#region unlock
	private void InitLoackStatus()
	{
		if (neverLocked)
		{
			isLocked = false;
			return;
		}

		// Locked only when the all-items bundle is not owned and no rewarded-video unlock is
		// stored for this name.
		string bundleID = gameData.GetProductBundleIdentifier(GameProductId.AllItems);
		isLocked = !inventoryStateModel.HasItem(bundleID)
			       && !gameData.GetExistRvButtonData(selfName);

		if (isLocked)
		{
			// The ad counts as ready only if ads may be shown; IsAdReady is not called otherwise.
			mIsRvReady = recordStateModel.CanShowAds;
			if (mIsRvReady)
			{
				mIsRvReady = rewardedAds.IsAdReady();
			}

			if (mIsRvReady)
			{
				pluginManager.LogEvent(rvFlurryEvent, rvFlurryAvailKey, rvFlurryValue);
			}
			if (lockEffectObj != null)
			{
				// With an ad ready the get-free marker shows and the lock marker hides; with none
				// it is the reverse.
				lockEffectObj.SetActive(!mIsRvReady);
			}

			if (getFreeObj != null)
			{
				getFreeObj.SetActive(mIsRvReady);
			}
		}
		else
		{
			if (lockEffectObj != null)
			{
				lockEffectObj.SetActive(false);
			}

			if (getFreeObj != null)
			{
				getFreeObj.SetActive(false);
			}
		}
	}
	
	private void RewardResultEvent(bool pResult, GameElementData pData)
	{
		// Several items can be subscribed after several clicks, so each one reacts only to its own
		// key.
		if (pData.key != selfName)
		{
			return;
		}

		if (pResult)
		{
			if (getFreeEffect != null)
			{
				GameObject obj = Instantiate(getFreeEffect) as GameObject;
				obj.transform.SetParent(transform);
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localEulerAngles = Vector3.zero;
				obj.transform.localScale = new Vector3(160, 130, 1);
			}

			// Records the unlock under this name before the refresh below recomputes lock states.
			gameData.AddRvGetButtonDatas(selfName);
		}

		// Runs on failure too, so listening items re-read ad readiness; removing the listener
		// afterwards makes it one-shot per click.
		refreshRvSignal.Dispatch();
		rewardAdResultSignal.RemoveListener(RewardResultEvent);
	}
	#endregion
}
