/*
 * A cover button that shows a highlighted background when its mCoverIndex matches the selected
 * cover. Start picks the sprite from the stored GameData selection, and later changes arrive
 * through SelectCoverChangeSignal. A click, when the popup allows it, stores this index, plays
 * child particles and a sound, and logs an analytics event.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using TabTale;
using TabTale.Zenmenia;

public class CoverView : GameView
{
	public Sprite mBGSpr_Normal;
	public Sprite mBGSpr_Select;
	public CoverIndex mCoverIndex;
	public GameCoverShootCoverPopupView mPopupView;

    #region Injects
	
	[Inject]
	public GameData mData { get; set;}

	[Inject]
	public SelectCoverChangeSignal mSelectCoverChangeSignal { get; set;}
	
	[Inject]
	public TabTale.SoundManager soundManager { get; set; }

	[Inject]
	public GamePluginManager pluginManager { get; set; }

    #endregion

    #region methods
	
    protected override void Awake()
    {
        base.Awake();			
    }
    
    protected override void Start () 
    {
        base.Start();				
		
		// Sets the sprite from the selection already stored, since no change signal arrives before
		// the first change.
		if(mCoverIndex == mData.CurSelectCoverIndex)
		{
			gameObject.GetComponent<Image>().sprite = mBGSpr_Select;
		}
		else
		{
			gameObject.GetComponent<Image>().sprite = mBGSpr_Normal; 
		}
		
    }

	protected override void OnRegister() {
		base.OnRegister();
		mSelectCoverChangeSignal.AddListener(selectCoverChange);
	}
	
	protected override void OnUnRegister() {
		mSelectCoverChangeSignal.RemoveListener(selectCoverChange);
		base.OnUnRegister();
	}

	private void selectCoverChange(CoverIndex pSelectCoverIndex)
	{
		if(mCoverIndex == pSelectCoverIndex)
		{
			gameObject.GetComponent<Image>().sprite = mBGSpr_Select;
		}
		else
		{
			gameObject.GetComponent<Image>().sprite = mBGSpr_Normal;
		}
	}

	public void CoverClicked()
	{
		// The popup clears IsCanClick while its animations run, so clicks during that time are
		// dropped.
		if (!mPopupView.IsCanClick) {
			return;
		}

		mData.CurSelectCoverIndex = mCoverIndex;

		// Plays the first ParticleSystem found on this object or its children.
		GetComponentInChildren<ParticleSystem>().Play();
		soundManager.PlaySound(CustomSoundMapping.Map.CoverShootSelectCover, SoundLayer.Main, false);

		// Runs after the index is stored, so the name is read after the selection has changed.
		pluginManager.LogEvent("Cover_Shoot_Selection", "Selected", mData.getCurSelectCoverFlurryName());
	}

    #endregion
}
