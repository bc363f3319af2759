/*
 * Take-off and landing button whose sprite and action follow a four-state cycle driven by server
 * events. Start and OnEnable decide whether the button is usable: it is disabled in a mission or
 * for a camera observer, and enabled for a pilot preview. A click is acted on only for a pilot
 * preview. It disables the button and sends the command for the current state, and the button
 * stays disabled until a take-off, take-off failure, return-home or landing-confirm event sets the
 * next state, re-enables it and swaps the sprite. Selection events tint the image with the
 * highlight, normal or disabled colour.
 */
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TakeoffLanding : MonoBehaviour, ISelectHandler, ISubmitHandler, IDeselectHandler
{
    [SerializeField]
    Sprite takeoffSprite;

    [SerializeField]
    Sprite homeSprite;

    [SerializeField]
    Sprite landSprite;

    [SerializeField]
    Sprite cancelLandSprite;

    [SerializeField]
    private AudioClip landClip;

    [SerializeField]
    private AudioClip takeoffClip;

    [SerializeField]
    private Color normalColor;

    [SerializeField]
    private Color highLightColor;

    [SerializeField]
    private Color disableColor;

    bool isSelected = false;
    Image image;

    /// <summary>
    /// Gates OnClicked and the highlight tint; EnableTakeoff never sets it during a mission.
    /// </summary>
    bool btnEnabled = false;
    TakeOffLandState takeOffLandState;
    /// <summary>
    /// Home sends the end-of-mission status, CancelLand cancels a return home in progress, and
    /// ConfirmLand confirms landing.
    /// </summary>
    private enum TakeOffLandState
    {
        TakeOff,
        Home,
        CancelLand,
        ConfirmLand
    }

    void Start()
    {
        image = GetComponent<Image>();
        Debug.Log("Takeoff  " + GameStateManager.IsMission.ToString() + SmartfoxManager.instance.userType.ToString());
        // Mission and camera-observer users start with a disabled button; DisableTakeoff needs
        // image, which is why image is fetched first.
        if (GameStateManager.IsMission ||
            SmartfoxManager.instance.userType == UserType.CAMERA_OBSERVER)
        {
            DisableTakeoff();
        }
        else
        {
            btnEnabled = true;
        }

        takeOffLandState = TakeOffLandState.TakeOff;
        SmartfoxManager.instance.onTakeOff += OnTakeOff;
        SmartfoxManager.instance.onTakeOffFailed += OnTakeOffFailed;

        TSfsManager.OnLandingConfirm += OnReturnHome;
        TSfsManager.OnHomeReturnStatus += OnReturnHomeStarted;


        // Restores the Home state when the aircraft is already airborne at the time the button is
        // created.
        if (SmartfoxManager.instance.isTakeOff)
        {
            EnableTakeoff();
            takeOffLandState = TakeOffLandState.Home;
            SetTakeOffLandBtn();
        }

        // In 360-stream mode the button is hidden; the subscriptions above stay in place until
        // OnDestroy removes them.
        if(GameManager.ActiveStream360)
        {
            gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        // Unity calls OnEnable before Start on first activation, so image may not be set yet here.
        if (image == null)
        {
            image = GetComponent<Image>();
        }

        // A pilot preview takes this branch even during a mission, but there EnableTakeoff does
        // nothing and the button stays as it was.
        if (SmartfoxManager.instance.userType == UserType.PILOT_PREVIEW)
        {
            EnableTakeoff();
        }
        else if (GameStateManager.IsMission)
        {
            DisableTakeoff();
        }
    }

    void OnDestroy()
    {
        SmartfoxManager.instance.onTakeOff -= OnTakeOff;
        SmartfoxManager.instance.onTakeOffFailed -= OnTakeOffFailed;

        TSfsManager.OnLandingConfirm -= OnReturnHome;
        TSfsManager.OnHomeReturnStatus -= OnReturnHomeStarted;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        isSelected = false;
        // Deselecting restores the tint that matches the current enabled state.
        if (btnEnabled)
        {
            image.color = normalColor;
        }
        else
        {
            image.color = disableColor;
        }
        Debug.Log("Takeoff deselect");
    }

    public void OnSelect(BaseEventData eventData)
    {
        isSelected = true;
        if (btnEnabled)
        {
            image.color = highLightColor;
        }
    }

    public void OnSubmit(BaseEventData eventData)
    {
        OnClicked();
    }

    public void OnClicked()
    {
        Debug.Log("Land clicked " + btnEnabled.ToString() + "  " + GameStateManager.IsMission.ToString() + "    " + GameStateManager.IsMission.ToString());
        if (!btnEnabled)
        {
            return;
        }
        // Only pilot preview users send commands; for anyone else the click does nothing, even
        // when the button is enabled.
        if(SmartfoxManager.instance.userType == UserType.PILOT_PREVIEW)
        {
            SoundManager.instance.PlayButtonClick();
            // Disabling first blocks repeated clicks while the command is pending; the reply
            // events re-enable the button.
            DisableTakeoff();
            switch (takeOffLandState)
            {
                case TakeOffLandState.TakeOff:
                    SmartfoxManager.instance.sendGameCommand("t1");
                    // The take-off sound plays only when ConfigLoader.bcxy is set and the
                    // configured start message is "takeoff".
                    if (ConfigLoader.bcxy && ConfigLoader.configData["messages"]["startmessage"].str == "takeoff")
                        SoundManager.instance.PlayEffect(takeoffClip, true);
                    break;
                case TakeOffLandState.Home:
                    // With a racing controller, mission-complete status 2 is sent through it;
                    // otherwise an "emission" command carrying status 2 is sent directly.
                    if(RacingController.instance != null)
					{
                        RacingController.instance.SendMissionComplete(2);
                    }
                    else
					{
                        ISFSObject messageObject = new SFSObject();
                        messageObject.PutInt("status", 2);
                        SmartfoxManager.instance.sendCommand("emission", messageObject);
                    }
                        break;
                case TakeOffLandState.CancelLand:
                    SmartfoxManager.instance.sfsPublicMessages.cancelReturnHome();
                    break;
                case TakeOffLandState.ConfirmLand:
                    SmartfoxManager.instance.sfsPublicMessages.ConfirmSend();
                    break;
            }
            
        }
    }

    void OnTakeOff()
    {
        EnableTakeoff();
        takeOffLandState = TakeOffLandState.Home;
        SetTakeOffLandBtn();
    }

    void OnTakeOffFailed()
    {
        EnableTakeoff();
        takeOffLandState = TakeOffLandState.TakeOff;
        SetTakeOffLandBtn();

        // The take-off error warning is suppressed in resource and vlog modes.
        if (!GameStateManager.isResource && !GameStateManager.isVlog)
        {
            WarningMessages.Instance.showWarningMessage(DroneEvent.TakeoffError);
        }
    }

    void OnReturnHomeStarted(int val)
    {
        Debug.Log("On Return home " + val.ToString());
        // Status 0 goes back to the Home state; any other value means a return home is under way,
        // and the button becomes its cancel action.
        if (val == 0)
        {
            takeOffLandState = TakeOffLandState.Home;
        }
        else
        {
            takeOffLandState = TakeOffLandState.CancelLand;
            
        }
        EnableTakeoff();
        SetTakeOffLandBtn();
    }

    void OnReturnHome()
    {
        // The next click sends ConfirmSend, and the land sprite is shown.
        takeOffLandState = TakeOffLandState.ConfirmLand;
        EnableTakeoff();
        SetTakeOffLandBtn();
    }

    void DisableTakeoff()
    {
      
        btnEnabled = false;
        image.color = disableColor;
        Debug.Log("Disable takeoff");
    }

    void EnableTakeoff()
    {
        // During a mission this does nothing, so mission users keep a disabled button even when
        // state events arrive; SetTakeOffLandBtn still updates the sprite.
        if (!GameStateManager.IsMission)
        {
            btnEnabled = true;
            image.color = normalColor;
        }
    }

    void SetTakeOffLandBtn()
    {
        switch(takeOffLandState)
        {
            case TakeOffLandState.TakeOff:
                image.sprite = takeoffSprite;
                break;
            case TakeOffLandState.Home:
                image.sprite = homeSprite;
                break;
            case TakeOffLandState.CancelLand:
                image.sprite = cancelLandSprite;
                break;
            case TakeOffLandState.ConfirmLand:
                image.sprite = landSprite;
                break;
        }
    }
	
}
