/*
 * Runs the observer's control panel. It shows race or tour controls by game mode, shows a one-time
 * crew help screen tracked in PlayerPrefs for each location, and hides controls during replay.
 * Tour buttons stay disabled until the pilot-position refresh event enables them, and either a
 * vote ending or a sent choice disables them again. Hand-raise, tour-vote and emote clicks become
 * server extension requests, and HandRaiseController.OnMyHandRaiseUpdated keeps the hand icon in
 * step with the server. The remaining handlers open or close the help screen and the exit dialog.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class ObserverCrew : MonoBehaviour
{
    [SerializeField] private GameObject raceObject;
    [SerializeField] private GameObject tourObject;
    [SerializeField] private Button tour1;
    [SerializeField] private Button tour2;
    [SerializeField] private Button tour3;
    [SerializeField] private Button tour4;
    [SerializeField] private Button tour5;
    [SerializeField] private CanvasGroup tourSelection;
    [SerializeField] private RectTransform selectedTransform;
    [SerializeField] private Image handImage;
    [SerializeField] private Sprite handOnSprite;
    [SerializeField] private Sprite handOffSprite;

    [SerializeField] private GameObject HelpScreen;

    [SerializeField] private Image helpImage;

    [SerializeField] private Sprite tourHelpSprite;

    [SerializeField] private Sprite replayHelpSprite;
    [SerializeField] private TMP_Text userNameText;
    [SerializeField] private GameObject crewBriefing;
    [SerializeField] private GameObject crewCockpit;
    [SerializeField] private GameObject mic;
    private bool isHandRaisedOn;
    [SerializeField] private GameObject exitConfirmDialog;

    private void Awake()
    {
        if (!GameManager.isReplay)
        {
            Debug.Log("HapticsManager.isInsideCockpit " + HapticsManager.isInsideCockpit);
            // Game mode "0" shows the race controls and "3" the tour controls; any other mode
            // shows neither.
            if (GameStateManager.gameMode == "0")
            {
                raceObject.SetActive(true);
            }
            else if (GameStateManager.gameMode == "3")
            {
                tourObject.SetActive(true);
            }

            // Each help screen is shown only once: its PlayerPrefs key is set to 1 and saved right
            // away, so later runs skip it. Returning here also skips the hand-raise subscription
            // at the end of Awake.
            if (HapticsManager.isInsideCockpit)
            {
                if (PlayerPrefs.GetInt("crewHelpC", 0) == 0)
                {
                    crewCockpit.SetActive(true);
                    PlayerPrefs.SetInt("crewHelpC", 1);
                    PlayerPrefs.Save();
                    return;
                }
            }
            else
            {
                if (PlayerPrefs.GetInt("crewHelpB", 0) == 0)
                {
                    crewBriefing.SetActive(true);
                    PlayerPrefs.SetInt("crewHelpB", 1);
                    PlayerPrefs.Save();
                    return;
                }
            }
        }
        else
        {
            // Replays hide the race, tour and mic controls.
            raceObject.SetActive(false);
            tourObject.SetActive(false);
            mic.SetActive(false);
        }
        HandRaiseController.OnMyHandRaiseUpdated += OnHandRaiseUpdated;
    }

    private void OnDestroy()
    {
        HandRaiseController.OnMyHandRaiseUpdated -= OnHandRaiseUpdated;
    }

    private void OnEnable()
    {
        // Subscribed only while enabled. The buttons start disabled and the marker hidden until a
        // pilot-position refresh enables them.
        SmartfoxManager.instance.onVoteEnded += UpdateButtonOnPilotSelection;
        SmartfoxManager.instance.onPilotPositionRefresh += ActivateSelectionButtons;    
        
        DeactivateSelectionButtons();
        selectedTransform.gameObject.SetActive(false);
        userNameText.text = GameManager.pilotName;
    }

    private void OnDisable()
    {
        SmartfoxManager.instance.onVoteEnded -= UpdateButtonOnPilotSelection;
        SmartfoxManager.instance.onPilotPositionRefresh -= ActivateSelectionButtons;
    }

    /// <summary>
    /// Opens voting for a new round: all five tour buttons and their group become usable, and the
    /// previous choice marker is hidden.
    /// </summary>
    public void ActivateSelectionButtons()
    {
        tour1.interactable = true;
        tour2.interactable = true;
        tour3.interactable = true;
        tour4.interactable = true;
        tour5.interactable = true;
        tourSelection.interactable = true;
        tourSelection.alpha = 1;
        
        selectedTransform.gameObject.SetActive(false);
    }

    public void UpdateButtonOnPilotSelection(ISFSObject data)
    {
        DeactivateSelectionButtons();
    }

    private void DeactivateSelectionButtons()
    {
        tour1.interactable = false;
        tour2.interactable = false;
        tour3.interactable = false;
        tour4.interactable = false;
        tour5.interactable = false;
        tourSelection.interactable = false;
        // Half alpha shows the group as unavailable.
        tourSelection.alpha = 0.5f;
    }


    /// <summary>
    /// Server-driven update. A raised hand shows handOffSprite and a lowered one handOnSprite, the
    /// same mapping HandRaiseClicked uses.
    /// </summary>
    private void OnHandRaiseUpdated(bool isOn)
    {
        isHandRaisedOn = isOn;
        if (isHandRaisedOn)
        {
            handImage.sprite = handOffSprite;
        }
        else
        {
            handImage.sprite = handOnSprite;
        }
    }

    public void HandRaiseClicked()
    {
        ISFSObject sfso = new SFSObject();
        sfso.PutInt("rId", GameManager.GS_room_Id);
        sfso.PutInt("sessionId", Network.MessageDispatcher.Instance.GetControllerSessionId());
        sfso.PutUtfString("code", GameManager.currentPasscode);
        // Updates the icon and flag before the server answers; a later seat snapshot can set them
        // again through OnHandRaiseUpdated.
        if (!isHandRaisedOn)
        {
            handImage.sprite = handOffSprite;
            isHandRaisedOn = true;
            Network.MessageDispatcher.Instance.SendExtensionRequest("$Unity.handraising", sfso);
        }
        else
        {
            handImage.sprite = handOnSprite;
            isHandRaisedOn = false;
            Network.MessageDispatcher.Instance.SendExtensionRequest("$Unity.handraising_clear", sfso);
        }
    }

    public void Tour1Clicked()
    {
        SendTourRequest(1, tour1);
    }

    public void Tour2Clicked()
    {
        SendTourRequest(2, tour2);
    }

    public void Tour3Clicked()
    {
        SendTourRequest(3, tour3);
    }

    public void Tour4Clicked()
    {
        SendTourRequest(4, tour4);
    }

    public void Tour5Clicked()
    {
        SendTourRequest(5, tour5);
    }

    /// <summary>
    /// Sends the choice as "tour" plus its number (for example, 3 becomes tour3), together with the
    /// observer's name and room id.
    /// </summary>
    private void SendTourRequest(int tourNo, Button button)
    {
        Debug.Log("sending  " + tourNo);
        SoundManager.instance.PlayButtonClick();
        ISFSObject sfso = new SFSObject();
        ISFSObject data = new SFSObject();
        data.PutUtfString("twN", GameManager.pilotName);
        data.PutUtfString("twA", "PublicObserver");
        data.PutInt("srId", GameManager.GS_room_Id);
        data.PutUtfString("ret", "tour" + tourNo);
        sfso.PutSFSObject("requestData", data);
        // The request is sent only while a room is joined. The buttons are disabled and the marker
        // is moved to the clicked button either way, so only one choice is possible per round.
        if (SmartfoxManager.instance.myRoom != null)
        {
            SmartfoxManager.instance.sendExtensionCommand("$Admin.TwitchFeedBack", sfso, false);
        }

        DeactivateSelectionButtons();
        selectedTransform.position = button.transform.position;
        selectedTransform.gameObject.SetActive(true);
    }
    
    public void ShieldFrontClicked()
    {
        SendEmoRequest("sf");
    }

    public void ShieldBackClicked()
    {
        SendEmoRequest("sb");
    }

    public void ShieldLeftClicked()
    {
        SendEmoRequest("sl");
    }

    public void ShieldRightClicked()
    {
        SendEmoRequest("sr");
    }

    public void HappyClicked()
    {
        Debug.Log("happy clicked");
        SendEmoRequest("ha");
    }

    public void LikeClicked()
    {
        SendEmoRequest("th");
    }

    /// <summary>
    /// Wraps the short code in the same requestData shape used for tour choices and sends it
    /// through the message dispatcher.
    /// </summary>
    private void SendEmoRequest(string emo)
    {
        SoundManager.instance.PlayButtonClick();
        Debug.Log("sending  " + emo);
        ISFSObject sfso = new SFSObject();
        ISFSObject data = new SFSObject();
        data.PutUtfString("twN", GameManager.pilotName);
        data.PutUtfString("twA", "PublicObserver");
        data.PutInt("srId", GameManager.GS_room_Id);
        data.PutUtfString("ret", emo);
        sfso.PutSFSObject("requestData", data);
        Network.MessageDispatcher.Instance.SendExtensionRequest("$Admin.TwitchEmo", sfso);
    }


    public void CloseClicked()
    {
        exitConfirmDialog.SetActive(true);
    }

    public void OnExitClicked()
    {
        Application.Quit();
    }

    public void OnCancelClicked()
    {
        exitConfirmDialog.SetActive(false);
    }

    /// <summary>
    /// Replays use the replay sprite and tour mode uses the tour sprite; in every other case the
    /// image keeps its current sprite.
    /// </summary>
    public void HelpClicked()
    {
        HelpScreen.SetActive(true);
        if (GameManager.isReplay)
        {
            helpImage.sprite = replayHelpSprite;
        }
        else
        {
            if (GameStateManager.gameMode == "3")
            {
                helpImage.sprite = tourHelpSprite;
            }
        }
    }

    public void HelpCloseClicked()
    {
        HelpScreen.SetActive(false);
    }
}
