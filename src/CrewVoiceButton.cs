/*
 * Lets a left-seat or observer client toggle shared crew voice for the room. A click flips a local
 * muted flag, swaps the button sprite and broadcasts a public "CrewVoice" message. Incoming
 * "CrewVoice" messages set the cockpit voice flag and raise a mic-state update. The starting muted
 * state comes from a room variable.
 */
using UnityEngine;
using Sfs2X.Core;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

public class CrewVoiceButton : MonoBehaviour
{
    [SerializeField]
    private Sprite OnSprite;
    [SerializeField]
    private Sprite OffSprite;

    private Image crewVoiceButton;
    private bool buttonState;
    private bool isMuted;

    // Start is called before the first frame update
    void Start()
    {
        crewVoiceButton = GetComponent<Image>();
        if(GameManager.isInDemoMode)
        {
            GetComponent<Button>().interactable = false;
        }
        else
        {
            GetComponent<Button>().onClick.AddListener(OnCrewVoiceClick);
        }
        RoomVariable muted = Network.MessageDispatcher.Instance.GetRoomVariable("cockpit_seat_crew_voice");
        if (muted != null)
        {
            // A room variable value of 1 means muted and any other value means unmuted; if the
            // variable is missing, the default false is kept.
            isMuted = muted.GetIntValue() == 1 ? true : false;
        }
        UpdateButtonUI();
        Network.MessageDispatcher.Instance.AddMessageListener("CrewVoice", CrewVoiceResponse);
        // The object is hidden only after the listener is added, so hidden clients still handle
        // CrewVoice messages until OnDestroy removes the listener.
        if(!GameManager.iAmLeft && !GameManager.isObserver)
        {
            gameObject.SetActive(false);
        }
    }
    private void OnDestroy()
    {
        Network.MessageDispatcher.Instance.RemoveMessageListener("CrewVoice", CrewVoiceResponse);
    }
    private void CrewVoiceResponse(BaseEvent e)
    {
        ISFSObject data = (ISFSObject)e.Params["data"];
        Debug.Log("voice " + data.ToJson());
        bool _micon = data.GetBool("enabled");
        string _usercode = data.GetUtfString("code");
        // An empty code applies to every client, and the click handler below always sends an empty
        // code; otherwise only the client whose passcode matches applies the state.
        if (_usercode == "" || _usercode == GameManager.currentPasscode)
        {
            GameManager.isCockpitVoiceEnabled = _micon;
            UIMic.SendUpdateMicStateEvent();
        }
     }
    public void OnCrewVoiceClick()
    {
        isMuted = isMuted ? false : true;
        UpdateButtonUI();
        ISFSObject sfs = new SFSObject();
        sfs.PutUtfString("code", "");
        // "enabled" is the inverse of muted, so muting sends false.
        sfs.PutBool("enabled", !isMuted);
        Network.MessageDispatcher.Instance.SendPublicMessageWithData("CrewVoice", sfs);
    }
    private void UpdateButtonUI()
    {
        // While muted the button shows OnSprite, and while unmuted it shows OffSprite.
        if (isMuted)
        {
            crewVoiceButton.sprite = OnSprite;
        }
        else
        {
            crewVoiceButton.sprite = OffSprite;
        }
    }
}
