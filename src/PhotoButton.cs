/*
 * Drives the single-photo button, the interval-photo button and the media counter badge. Awake
 * looks up each child by name, attaches a ToggleButton with its sprites, and wires clicks only for
 * non-observers. It also subscribes to three TSfsManager events, which OnDestroy removes. Clicks
 * send requests through sfsPublicMessages, while server events set the interval toggle, pulse the
 * single-photo button and refresh the counter.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PhotoButton : MonoBehaviour
{
    private ToggleButton takePhotoButton;
    private ToggleButton takePhotoMultiButton;

    private TMP_Text counterText;

    void Awake()
    {
        // Each child is optional, and a missing one leaves its field null; the three server event
        // handlers check for that before use.
        GameObject btn = transform.Find("TakePhoto")?.gameObject;
        if (btn != null)
        {
            takePhotoButton = btn.AddComponent<ToggleButton>();
            takePhotoButton.LoadSprites("take_picture_button.png", "taking_picture_button.png", "take_picture_button_gp.png", "taking_picture_button_gp.png");
            // Observers still get the button and its sprites but no click listener, so they only
            // mirror server state.
            if (!GameManager.isObserver)
            {
                btn.GetComponent<Button>().onClick.AddListener(OnPhotoClicked);
            }
        }

        btn = transform.Find("TakePhotoMulti")?.gameObject;
        if (btn != null)
        {
            takePhotoMultiButton = btn.AddComponent<ToggleButton>();
            takePhotoMultiButton.LoadSprites("take_single_picture_multi_button.png", "take_single_picture_multi_active_button.png", "take_picture_multi_button_gp.png", "take_single_picture_multi_button.png");
            if (!GameManager.isObserver)
            {
                btn.GetComponent<Button>().onClick.AddListener(OnPhotoMultiClicked);
            }
        }

        btn = transform.Find("MediaCountText")?.gameObject;
        if (btn != null)
        {
            counterText = btn.GetComponent<TMP_Text>();
            // Seeds the badge from the current TSfsManager.countUpdate so it is correct before the
            // first OnCountUpdate arrives.
            counterText.text = TSfsManager.countUpdate.ToString();
        }


        TSfsManager.OnMoveAnother += OnTakePhoto;
        TSfsManager.OnCaputurePhoto += OnResetPhotoCounter;
        TSfsManager.OnCountUpdate += OnBadgeCounterUpdated;

    }

    public void OnObserverTakePhotoEvent(bool isActive)
    {
        takePhotoMultiButton.gameObject.SetActive(isActive);
    }
    void OnDestroy()
    {
        TSfsManager.OnMoveAnother -= OnTakePhoto;
        TSfsManager.OnCaputurePhoto -= OnResetPhotoCounter;
        TSfsManager.OnCountUpdate -= OnBadgeCounterUpdated;
    }
    public void OnPhotoClicked()
    {
        SoundManager.instance.PlayButtonClick();
        takePhotoButton.PressButton();


        SmartfoxManager.instance.sfsPublicMessages.shoot_photo();
        Debug.Log("take photo");
        NativeBridge.SendEvent("imageCapture", null);
    }

    void OnResetPhotoCounter()
    {
        if (takePhotoButton != null)
        {
            takePhotoButton.PressButton();
        }
    }

    public void OnPhotoMultiClicked()
    {
        // The toggle flips locally first, and the new state is what the interval request carries.
        takePhotoMultiButton.IsOn = !takePhotoMultiButton.IsOn;

        SoundManager.instance.PlayButtonClick();

        SmartfoxManager.instance.sfsPublicMessages.camera_interval_shoot(takePhotoMultiButton.IsOn);
        Debug.Log("take photo");
    }

    /// <summary>
    /// The server state overwrites the local toggle and also sets the global
    /// GameManager.isTakeMultiplePhoto flag, even when the button is missing.
    /// </summary>
    private void OnTakePhoto(bool state)
    {
       
        if (takePhotoMultiButton != null)
        {
            takePhotoMultiButton.IsOn = state;
        }
        GameManager.isTakeMultiplePhoto = state;
    }

    void OnBadgeCounterUpdated()
    {
        if (counterText != null)
        {
            counterText.text = TSfsManager.countUpdate.ToString();
        }
    }
}
