/*
 * Keeps an Image showing GameData's current photo sprite, set at Start and refreshed on each
 * selection change signal.
 */
using TabTale;
using TabTale.Zenmenia;
using UnityEngine.UI;
public class ShowPhotoView : GameView
{
    private Image mImage;
    #region Property
    [Inject]
    public GameData mData { get; set; }

    [Inject]
    public SelectPhotoChangeSignal mSelectPhotoChangeSignal { get; set; }

    #endregion

    protected override void Awake()
    {
        base.Awake();
    }
    protected override void Start()
    {
        base.Start();
        mImage = GetComponent<Image>();
        mImage.sprite = mData.getCurPhotoSprite();
    }

    protected override void OnRegister()
    {
        base.OnRegister();
        mSelectPhotoChangeSignal.AddListener(selectPhotoChange);
    }

    protected override void OnUnRegister()
    {
        mSelectPhotoChangeSignal.RemoveListener(selectPhotoChange);
        base.OnUnRegister();
    }

    void selectPhotoChange(TabTale.Zenmenia.PhotoIndex pSelectPhotoIndex)
    {
        // The passed index is ignored. The sprite is read again from GameData, so the image shows
        // whatever GameData reports as current when the signal arrives.
        mImage.sprite = mData.getCurPhotoSprite();
    }
}
