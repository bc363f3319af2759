/*
 * Toggles a screen mode from a UI button and broadcasts it through the static ScreenModeChanger
 * event, tied to remote mode. Clicks are ignored on mobile devices; otherwise each flips the
 * static isOn, redraws the sprite and raises the event.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

public class ScreenModeChange : MonoBehaviour
{
    public static event System.Action<bool> ScreenModeChanger = delegate { };
    public static bool isOn = true;

    [SerializeField] Sprite imageOn;
    [SerializeField] Sprite imageOff;

    bool initialized;
    Image image;
    
    void Start()
    {
        image = GetComponent<Image>();
        GetComponent<Button>().onClick.AddListener(OnClicked);
        SmartfoxManager.remoteModeUpdated += OnRemoteUpdated;
        // Syncs with the current GameManager.remoteMode at startup. The argument is ignored by the
        // handler.
        OnRemoteUpdated(0);
    }
    void OnDestroy()
    {
        SmartfoxManager.remoteModeUpdated -= OnRemoteUpdated;
    }
    void OnEnable()
    {
        image = GetComponent<Image>();
        UpdateDisplay();
    }
    /// <summary>
    /// Outside remote mode isOn is forced false and the event is raised even if it already was; the
    /// button is interactable only while GameManager.remoteMode is true.
    /// </summary>
    public void OnRemoteUpdated(int doubleVideo)
    {
        if (!GameManager.remoteMode)
        {
            isOn = false;
            UpdateDisplay();
            ScreenModeChanger(isOn);
        }
        GetComponent<Button>().interactable = GameManager.remoteMode;
    }
    public void OnClicked()
    {
        if (GameManager.mobileDevice) return;

        SoundManager.instance.PlayButtonClick();
        isOn = !isOn;
        UpdateDisplay();
        ScreenModeChanger(isOn);
    }
    void UpdateDisplay()
    {
        if (isOn)
        {
            image.sprite = imageOn;
        }
        else
        {
            image.sprite = imageOff;
        }   
    }
}
