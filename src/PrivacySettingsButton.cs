/*
 * Shows either this privacy-settings button or two fallback objects, depending on whether the
 * consent service says the privacy-policy option should be offered. Start decides once and
 * subscribes to the SDK ready event, which decides again and unsubscribes itself. OnClick opens
 * the consent service's privacy settings, and pointer down and up give a press-scale effect when
 * allowed.
 */
using UnityEngine;
using TabTale.Zenmenia;
using TabTale.Plugins.PSDK;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PrivacySettingsButton : MonoBehaviour, IUIButton,
                            IPointerClickHandler,
                            IPointerDownHandler,
                            IPointerUpHandler
{
    [SerializeField]
    private GameObject m_OriginPrivacyPolicy;
    [SerializeField]
    private GameObject m_OriginTermsofUes;

    [SerializeField]
    private ButtonLayerType _type = ButtonLayerType.None;
    public ButtonLayerType type
    {
        get { return _type; }
        set { _type = value; }
    }

    [SerializeField]
    private bool _useAnimation = true;
    public bool useAnimation
    {
        get { return _useAnimation; }
        set { _useAnimation = value; }
    }

    [SerializeField]
    private bool _allowTouch = true;
    public bool allowTouch
    {
        get { return _allowTouch; }
        set { _allowTouch = value; }
    }

    void Start()
    {
        Debug.Log("PrivacySettingsButton:: Start");
        // The button is hidden only when the manager and consent service both exist and reject the
        // option; if either is missing it stays shown until the ready event decides.
        if (PSDKMgr.Instance != null && PSDKMgr.Instance.GetConsentService() != null && !PSDKMgr.Instance.GetConsentService().ShouldShowPrivacyPolicyOption()) 
        {
            Debug.Log("PrivacySettingsButton:: Start : Removing button");
            ChangeBtnState(false);
        }
        else
        {
            ChangeBtnState(true);
        }
        // Subscribed even after hiding this GameObject, so OnPsdkReady can reactivate it later.
        PsdkSingleton<PsdkEventSystem>.Instance.onPsdkReady += OnPsdkReady;
    }

    public void OnClick()
    {
        Debug.Log("PrivacySettingsButton:: OnClick");
        PSDKMgr.Instance.GetConsentService().ShowPrivacySettings();
    }

    private void OnPsdkReady()
    {
        Debug.Log("PrivacySettingsButton:: OnPsdkReady");
        PsdkSingleton<PsdkEventSystem>.Instance.onPsdkReady -= OnPsdkReady;
        if (!PSDKMgr.Instance.GetConsentService().ShouldShowPrivacyPolicyOption()) 
        {
            Debug.Log("PrivacySettingsButton:: OnPsdkReady: Removing button");
            ChangeBtnState(false);
        }
        else
        {
            ChangeBtnState(true);
            Debug.Log("PrivacySettingsButton:: OnPsdkReady: Adding button");
        }
    }

    /// <summary>
    /// The two states are exact opposites: either this button is active and interactable, or it is
    /// hidden and the two fallback objects are shown.
    /// </summary>
    private void ChangeBtnState(bool pIsOpenGDPR)
    {
        if (!pIsOpenGDPR)
        {
            GetComponent<Button>().interactable = false;
            gameObject.SetActive(false);
            m_OriginPrivacyPolicy.SetActive(true);
            m_OriginTermsofUes.SetActive(true);
        }
        else
        {
            gameObject.SetActive(true);
            GetComponent<Button>().interactable = true;
            m_OriginPrivacyPolicy.SetActive(false);
            m_OriginTermsofUes.SetActive(false);
        }
    }

    /// <summary>
    /// Removes the handler in case the ready event never fired.
    /// </summary>
    void OnDestroy()
    {
        if (PsdkSingleton<PsdkEventSystem>.Instance != null)
        {
            PsdkSingleton<PsdkEventSystem>.Instance.onPsdkReady -= OnPsdkReady;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!allowTouch) return;

        if (useAnimation)
        {
            // Grows to 1.1 over 0.1 s on press; OnPointerUp resets the scale to 1 directly.
            LeanTween.scale(transform.gameObject, Vector3.one * 1.1f, 0.1f);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!allowTouch) return;

        if (useAnimation)
        {
            transform.localScale = Vector3.one;
        }
    }
}
