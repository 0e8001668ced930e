/*
 * Drives one photo slot, showing the selected or normal background depending on whether its
 * PhotoIndex equals GameData.CurSelectPhotoIndex. When IsCanSacle is set, the slot is also scaled
 * and moved under the matching panel. Start applies this once from GameData, and
 * SelectPhotoChangeSignal reapplies it on every change. A tap writes this slot's index into
 * GameData, but only while the owning popup allows clicks. PhotoSpriteChangeSingnal for this index
 * sets the photo image and plays a reveal that flies the image from the screen centre back into
 * the slot.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TabTale;
using TabTale.Zenmenia;
using CustomSoundMapping = TabTale.Zenmenia.CustomSoundMapping;
public class PhotoView : GameView
{
    public Sprite mBGSpr_Normal;
    public Sprite mBGSpr_Select;
    public PhotoIndex mPhotoIndex;
    public Image mPhotoContent;
    public bool IsCanSacle;
    public Transform mNormalPhotoPanel;
    public Transform mSelectPhotoPanel;
    /// <summary>
    /// May be null, and PhotoClicked then ignores taps.
    /// </summary>
    public GameCoverShootPhotoPopupView mPopupView;
	/// <summary>
	/// Used to turn the screen centre into a world position for the reveal effect.
	/// </summary>
	public Camera UICamera;
    private int mInitIndex;
    #region Property
    [Inject]
    public GameData mData { get; set; }
    [Inject]
    public SelectPhotoChangeSignal mSelectPhotoChangeSignal { get; set; }
    [Inject]
    public PhotoSpriteChangeSingnal mPhotoSpriteChangeSingnal { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }

    #endregion

    protected override void Awake()
    {
        base.Awake();
    }
    protected override void Start()
    {
        base.Start();
        mInitIndex = transform.GetSiblingIndex();
        // Uses the same highlight rules as selectPhotoChange, applied once at start so the slot
        // matches the selection before any signal arrives.
        if (mPhotoIndex == mData.CurSelectPhotoIndex)
        {
            gameObject.GetComponent<Image>().sprite = mBGSpr_Select;
            if (IsCanSacle)
            {
                LeanTween.scale(gameObject, Vector3.one * 1.1f, 0.2f);
                // Assigning transform.parent keeps the world position, so the slot changes panel
                // without jumping on screen.
                transform.parent = mSelectPhotoPanel;                
            }
        }
        else
        {
            gameObject.GetComponent<Image>().sprite = mBGSpr_Normal;
            if (IsCanSacle)
            {
                     LeanTween.scale(gameObject, Vector3.one * 0.9f, 0.2f);
                transform.parent = mNormalPhotoPanel;             
            }
        }

        // When no sprite is stored, the image is hidden rather than left empty.
        if (mData.getPhotoSprite(mPhotoIndex) != null)
        {
            mPhotoContent.gameObject.SetActive(true);
            mPhotoContent.sprite = mData.getPhotoSprite(mPhotoIndex);
        }
        else
        {
            mPhotoContent.sprite = null;
            mPhotoContent.gameObject.SetActive(false);
        }
    }

    protected override void OnRegister()
    {
        base.OnRegister();
        mSelectPhotoChangeSignal.AddListener(selectPhotoChange);
        mPhotoSpriteChangeSingnal.AddListener(photoSpriteChange);
    }

    protected override void OnUnRegister()
    {
        mSelectPhotoChangeSignal.RemoveListener(selectPhotoChange);
        mPhotoSpriteChangeSingnal.RemoveListener(photoSpriteChange);
        base.OnUnRegister();
    }

    void selectPhotoChange(PhotoIndex pSelectPhotoIndex)
    {
        if (mPhotoIndex == pSelectPhotoIndex)
        {
            gameObject.GetComponent<Image>().sprite = mBGSpr_Select;
            if (IsCanSacle)
            {
                LeanTween.scale(gameObject, Vector3.one * 1.1f, 0.2f);
                transform.parent = mSelectPhotoPanel;
            }
        }
        else
        {
            gameObject.GetComponent<Image>().sprite = mBGSpr_Normal;
            if (IsCanSacle)
            {
                LeanTween.scale(gameObject, Vector3.one * 0.9f, 0.2f);
                transform.parent = mNormalPhotoPanel;
            }
        }
    }

    public void PhotoClicked()
    {
        // Taps are ignored when no popup is linked, or while its IsCanClick is lowered, as during
        // its entrance or after a photo was confirmed.
        if (mPopupView == null)
        {
            return;
        }

        if (!mPopupView.IsCanClick)
        {
            return;
        }

        mData.CurSelectPhotoIndex = mPhotoIndex;
    }

    void photoSpriteChange(PhotoIndex pPhotoIndex, Sprite tSpr)
    {
        // The signal reaches every registered slot, and only the slot with the matching index
        // reacts.
        if (pPhotoIndex == mPhotoIndex)
        {
            Debug.LogWarning(gameObject.name);
            mPhotoContent.gameObject.SetActive(true);
            mPhotoContent.sprite = tSpr;
            StartCoroutine(showEffect());
        }
    }

    IEnumerator showEffect()
    {
        // The start position is saved before the image is moved, so the image can fly back here.
        Vector3 tStartPos = mPhotoContent.transform.position;
        // Integer halves of the screen size are used, e.g. 1080 x 1920 gives (540, 960), converted
        // to a world point through UICamera.
        Vector3 tWorldCenterPos = UICamera.ScreenToWorldPoint(new Vector2(Screen.width / 2, Screen.height / 2));
        mPhotoContent.transform.position = tWorldCenterPos;
        // The image pulses from scale 3 to 4 and back over 0.6 s, then shrinks to 1 while
        // returning.
        mPhotoContent.transform.localScale = Vector3.one * 3;
        LeanTween.scale(mPhotoContent.gameObject, Vector3.one * 4, 0.3f);
        yield return new WaitForSeconds(0.3f);
        LeanTween.scale(mPhotoContent.gameObject, Vector3.one * 3, 0.3f);
        yield return new WaitForSeconds(0.3f);
        LeanTween.move(mPhotoContent.gameObject, tStartPos, 0.5f);
        LeanTween.scale(mPhotoContent.gameObject, Vector3.one, 0.5f);
        // Two 0.25 s rotations, to 180 and then to 360, give one full turn during the 0.5 s
        // return.
        LeanTween.rotateZ(mPhotoContent.gameObject, 180, 0.25f);
        yield return new WaitForSeconds(0.25f);
        LeanTween.rotateZ(mPhotoContent.gameObject, 360, 0.25f);
        yield return new WaitForSeconds(0.25f);
        // Particles and sound start only after the 1.1 s of movement has ended.
        GetComponentInChildren<ParticleSystem>().Play();
        soundManager.PlaySound(CustomSoundMapping.Map.CoverShootSelectCover, SoundLayer.Main, false);
    }


}
