/*
 * Observer voting panel with five tour buttons plus reaction and hand-raise buttons. OnEnable
 * takes the SwipeThroughButtons on the same object, subscribes to SmartfoxManager's vote-ended and
 * pilot-position events, and starts with voting locked. A pilot-position refresh unlocks all five
 * tour buttons and moves focus to tour1. A vote-ended event, or sending a vote, locks them again
 * and moves focus to the smile button. A vote sends "tour<n>" as a $Admin.TwitchFeedBack request
 * and places a marker over the chosen button. Hand raising toggles local state and the icon, sends
 * a set or clear request, and HandRaiseController's event keeps the icon in step with the server.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using UnityEngine.UI;
using TMPro;

public class TourInteractiveEvents : MonoBehaviour
{
    [SerializeField]
    private Button tour1;
    [SerializeField]
    private Button tour2;
    [SerializeField]
    private Button tour3;
    [SerializeField]
    private Button tour4;
    [SerializeField]
    private Button tour5;
    [SerializeField]
    private CanvasGroup tourSelection;
    [SerializeField]
    private RectTransform selectedTransform;

    [SerializeField]
    private SelectableCustom smileSelectable;
    [SerializeField]
    private SelectableCustom tour1Selectable;
    [SerializeField]
    private Image handImage;
    [SerializeField]
    private Sprite handOnSprite;
    [SerializeField]
    private Sprite handOffSprite;
    [SerializeField]
    private TMP_Text userNameText;


    private bool isHandRaised = false;

    /// <summary>
    /// Taken in OnEnable from the same GameObject; HideVotingButtons and EnableTourButtons need it,
    /// so that component must be present there.
    /// </summary>
    private SwipeThroughButtons swipeButtons;

    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so hand-state updates arrive even while
        // the panel is disabled, unlike the Smartfox events.
        HandRaiseController.OnMyHandRaiseUpdated += DetectHandRaise;
    }
    private void OnDestroy()
    {
        HandRaiseController.OnMyHandRaiseUpdated -= DetectHandRaise;

    }
    void OnEnable()
    {
        swipeButtons = GetComponent<SwipeThroughButtons>();
        // SmartfoxManager.instance must already exist when this panel is enabled.
        SmartfoxManager.instance.onVoteEnded += HandleSfsEvent;
        SmartfoxManager.instance.onPilotPositionRefresh += EnableTourButtons;
        // Voting stays locked until the next pilot-position refresh.
        HideVotingButtons();
        // Hides any marker left from a vote made before the panel was disabled.
        selectedTransform.gameObject.SetActive(false);
        userNameText.text = GameManager.pilotName;
    }

    void OnDisable()
    {
        SmartfoxManager.instance.onVoteEnded -= HandleSfsEvent;
        SmartfoxManager.instance.onPilotPositionRefresh -= EnableTourButtons;
    }

    /// <summary>
    /// Handler for onPilotPositionRefresh that opens a new vote. It makes every tour button usable,
    /// restores full opacity, moves focus to tour1 and hides the previous vote marker.
    /// </summary>
    public void EnableTourButtons()
    {
        tour1.interactable = true;
        tour2.interactable = true;
        tour3.interactable = true;
        tour4.interactable = true;
        tour5.interactable = true;


        // CanvasGroup.interactable also gates every selectable under the group, so both flags must
        // be true for clicks to work.
        tourSelection.interactable = true;
        tourSelection.alpha = 1f;

        swipeButtons.SetCurrentSelectable(tour1Selectable);
        selectedTransform.gameObject.SetActive(false);
    }

    /// <summary>
    /// The payload is ignored; any vote-ended event simply locks the tour buttons.
    /// </summary>
    public void HandleSfsEvent(ISFSObject parameters)
    {
        HideVotingButtons();

    }

    private void HideVotingButtons()
    {


        tour1.interactable = false;
        tour2.interactable = false;
        tour3.interactable = false;
        tour4.interactable = false;
        tour5.interactable = false;


        tourSelection.interactable = false;
        // Half opacity is the visual cue that voting is locked.
        tourSelection.alpha = .5f;
        // Stick navigation restarts from the smile button rather than from a locked tour button.
        swipeButtons.SetCurrentSelectable(smileSelectable);
    }

    public void Tour1Clicked()
    {
        SendTourMessage(1, tour1);
    }

    public void Tour2Clicked()
    {
        SendTourMessage(2, tour2);
    }

    public void Tour3Clicked()
    {
        SendTourMessage(3, tour3);
    }

    public void Tour4Clicked()
    {
        SendTourMessage(4, tour4);
    }

    public void Tour5Clicked()
    {
        SendTourMessage(5, tour5);
    }

    public void HappyClicked()
    {
        SendHeckleMessage("ha");
    }

    public void LikeClicked()
    {
        SendHeckleMessage("th");
    }

    /// <summary>
    /// The raised state shows handOffSprite and the lowered state shows handOnSprite, the same
    /// mapping that HandRaiseClicked applies locally.
    /// </summary>
    private void DetectHandRaise(bool isOn)
    {
        isHandRaised = isOn;

        if (isHandRaised)
        {
            handImage.sprite = handOffSprite;
        }
        else
        {
            handImage.sprite = handOnSprite;
        }
    }
    /// <summary>
    /// Sends the room id, controller session id and passcode. It flips the local state and icon
    /// before any reply arrives, and DetectHandRaise later applies the server's view. Unlike the
    /// vote and reaction sends, it does not check for a joined room.
    /// </summary>
    public void HandRaiseClicked()
    {
        ISFSObject objOut = new SFSObject();
        objOut.PutInt("rId", GameManager.GS_room_Id);
        objOut.PutInt("sessionId", Network.MessageDispatcher.Instance.GetControllerSessionId());
        objOut.PutUtfString("code", GameManager.currentPasscode);
        if (!isHandRaised)
        {
            handImage.sprite = handOffSprite;
            isHandRaised = true;
            Network.MessageDispatcher.Instance.SendExtensionRequest("$Unity.handraising", objOut);
        }
        else
        {
            handImage.sprite = handOnSprite;
            isHandRaised = false;
            Network.MessageDispatcher.Instance.SendExtensionRequest("$Unity.handraising_clear", objOut);

        }
    }

    /// <summary>
    /// i comes from the click handlers as 1 to 5, and but is the matching button, which is used
    /// only to place the marker.
    /// </summary>
    private void SendTourMessage(int i, Button but)
    {
        Debug.Log("sending  " + i.ToString());
        SoundManager.instance.PlayButtonClick();
        ISFSObject objOut = new SFSObject();

        ISFSObject twitchAction = new SFSObject();
        twitchAction.PutUtfString("twN", GameManager.pilotName);
        twitchAction.PutUtfString("twA", "PublicObserver");
        twitchAction.PutInt("srId", GameManager.GS_room_Id);
        // For example, Tour3Clicked produces "tour3".
        twitchAction.PutUtfString("ret", "tour" + i.ToString());

        objOut.PutSFSObject("requestData", twitchAction);


        if (SmartfoxManager.instance.myRoom != null)
        {
            Network.MessageDispatcher.Instance.SendExtensionRequest("$Admin.TwitchFeedBack", objOut);
        }

        // Locking happens whether or not the request was sent, so only one vote can be made per
        // unlock.
        HideVotingButtons();
        // The marker takes the pressed button's world position and stays visible until
        // EnableTourButtons or OnEnable hides it.
        selectedTransform.position = but.transform.position;
        selectedTransform.gameObject.SetActive(true);

    }

    /// <summary>
    /// Builds the same payload and request as RaceInteractiveEvents but plays the click before
    /// logging.
    /// </summary>
    private void SendHeckleMessage(string raceEvent)
    {
        SoundManager.instance.PlayButtonClick();
        Debug.Log("sending  " + raceEvent);
        ISFSObject objOut = new SFSObject();

        ISFSObject twitchAction = new SFSObject();
        twitchAction.PutUtfString("twN", GameManager.pilotName);
        twitchAction.PutUtfString("twA", "PublicObserver");
        twitchAction.PutInt("srId", GameManager.GS_room_Id);
        twitchAction.PutUtfString("ret", raceEvent);

        objOut.PutSFSObject("requestData", twitchAction);


        if (SmartfoxManager.instance.myRoom != null)
        {
            Network.MessageDispatcher.Instance.SendExtensionRequest("$Admin.TwitchEmo", objOut);
        }
    }



}
