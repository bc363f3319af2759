/*
 * Drives the cockpit seat list that a crew controller uses to manage other crew members. It turns
 * server seat snapshots into list rows, lets the user pick a row, and can promote or remove that
 * member at the left or right seat, toggle voice per member or for everyone, and clear all raised
 * hands. Snapshots arrive through a static listener that caches the latest one and raises a
 * private static event, so a controller started later replays the cached snapshot in Start.
 * Requests go to the server as extension calls, while selection, voice and open/closed state are
 * also broadcast to other clients as public messages or a room variable. When the local user
 * leaves a pilot seat, destruction hands the seat back and resets local state to public observer.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using EventTrigger = UnityEngine.EventSystems.EventTrigger;

public class HandRaiseController : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    [SerializeField] private HandRaiseItem itemPrefab;
    [SerializeField] private Transform contentRoot;
    /// <summary>
    /// Latest seat snapshot from the server. It is static so it outlives controller instances, and
    /// Start replays it.
    /// </summary>
    private static ISFSObject cockpitSeats;

    [SerializeField] private Button leftButton;

    [SerializeField] private Image leftIcon;

    [SerializeField] private Button rightButton;

    [SerializeField] private Image rightIcon;

    [SerializeField] private TMP_Text selectedNameText;

    [SerializeField] private Button voiceEnableButton;

    [SerializeField] private Button voiceDisableButton;

    [SerializeField] private Button allHandsDownButton;

    /// <summary>
    /// Each event starts with an empty handler, so it can be invoked without a null check even when
    /// nobody has subscribed.
    /// </summary>
    public static event Action<ISFSObject> OnCockpitSeatListUpdated = _ => {};
    public static event Action OnSeatChanged = () => {};
    public static event Action<bool> OnMyHandRaiseUpdated = _ => {};

    /// <summary>
    /// Runs once before the type is first used, so the cockpitSeats listener is registered once per
    /// run and stays registered after instances are destroyed.
    /// </summary>
    static HandRaiseController()
    {
        Debug.Log("static block ");
        Network.MessageDispatcher.Instance.AddMessageListener("cockpitSeats", OnCockpitSeatsReceived);
    }

    /// <summary>
    /// Bridges the static network listener to live instances; each controller adds
    /// CockpitSeatsUpdated in Start and removes it in OnDestroy.
    /// </summary>
    private static event Action<ISFSObject> OnCockpitSeatsUpdated = _ => {};

    /// <summary>
    /// Rebuilt on each snapshot. The pilot flags come from pilot and copilot entries, and the crew
    /// flags from a member's availableSeat; together they set the seat icon colors and the
    /// left-button guard.
    /// </summary>
    private bool leftPilotAssigned;
    private bool rightPilotAssigned;
    private bool leftCrewAvailable;
    private bool rightCrewAvailable;
    /// <summary>
    /// Passcode of the crew member the seat buttons act on. It is set by clicking a row or by a
    /// seatpromote message, and it is also sent when this client leaves a pilot seat.
    /// </summary>
    public string selectedPasscode;
    /// <summary>
    /// Rows keyed by passcode; pilot and copilot entries never get a row.
    /// </summary>
    private Dictionary<string, HandRaiseItem> crewItems = new();
    /// <summary>
    /// Incremented on each snapshot and stamped onto every row that snapshot touched, so rows left
    /// with an older value are removed.
    /// </summary>
    private int versionCount;
    private int versionId = 1;
    /// <summary>
    /// True while the local user sits in a pilot cockpit seat; OnDestroy checks it to decide
    /// whether to give the seat back.
    /// </summary>
    public static bool isPilotCockpit;

    private void Start()
    {
        // Closed until the room's current open state (below) says otherwise.
        panel.SetActive(false);
        Network.MessageDispatcher.Instance.AddMessageListener("seatpromote", OnSeatPromoted);
        Network.MessageDispatcher.Instance.AddMessageListener("CrewVoice", OnCrewVoice);
        Network.MessageDispatcher.Instance.AddRoomVarListener("cockpitSeatListOpened", cockpitSeatListOpened);
        // Applies the room's current value, because a change made before this listener existed
        // would otherwise be missed.
        RoomVariable cockpitSeatVar = Network.MessageDispatcher.Instance.GetRoomVariable("cockpitSeatListOpened");
        if (cockpitSeatVar != null)
        {
            cockpitSeatListOpened(cockpitSeatVar);
        }

        OnCockpitSeatsUpdated += CockpitSeatsUpdated;
        // Replays a snapshot that arrived before this instance started.
        if (cockpitSeats != null)
        {
            CockpitSeatsUpdated(cockpitSeats);
        }

        leftButton.onClick.AddListener(OnLeftButtonClicked);
        rightButton.onClick.AddListener(OnRightButtonClicked);

        UserPanelButton.OnButtonClicked += OnButtonClicked;

        voiceEnableButton.onClick.AddListener(OnVoiceEnableButtonClicked);
        voiceDisableButton.onClick.AddListener(OnVoiceDisableButtonClicked);
        allHandsDownButton.onClick.AddListener(OnAllHandDownButtonClicked);
        Debug.Log("Hand Raise start");
    }

    private void OnDestroy()
    {
        Debug.Log("Hand Raise Destroy");
        OnCockpitSeatsUpdated -= CockpitSeatsUpdated;
        UserPanelButton.OnButtonClicked -= OnButtonClicked;
        Network.MessageDispatcher.Instance.RemoveMessageListener("CrewVoice", OnCrewVoice);
        Network.MessageDispatcher.Instance.RemoveMessageListener("seatpromote", OnSeatPromoted);
        Network.MessageDispatcher.Instance.RemoveRoomVarListener("cockpitSeatListOpened", cockpitSeatListOpened);

        if (isPilotCockpit)
        {
            // The seat name is read from seatSide before seatSide is reset to BACK below, so this
            // order must be kept.
            ISFSObject sfso3 = new SFSObject();
            sfso3.PutInt("rId", GameManager.GS_room_Id);
            sfso3.PutInt("sessionId", Network.MessageDispatcher.Instance.GetControllerSessionId());
            sfso3.PutUtfString("code", selectedPasscode);
            sfso3.PutUtfString("seat", GameManager.seatSide == Side.LEFT ? "LEFT" : "RIGHT");
            Network.MessageDispatcher.Instance.SendExtensionRequest("$Unity.removefromcockpitseat", sfso3);

            // Resets the local user to a public observer and restores the avatar; OnSeatChanged
            // lets listeners react to the new seat.
            GameManager.seatSide = Side.BACK;
            isPilotCockpit = false;
            GameManager.isPilotActiveType = false;
            GameManager.playerType = CrewRole.PUBLIC_OBSERVER;
            GameManager.isObserver = true;
            GameManager.seatManagable = false;
            AvatarManager.Instance.AddLocalCustomAvatar();
            OnSeatChanged();

            GameManager.canMove = true;
            GameManager.pushToTalkFlag = false;
            // Announces seat value "0" to other clients, with this user's id and name.
            ISFSObject sfso2 = new SFSObject();
            sfso2.PutUtfString("seat", "0");
            sfso2.PutInt("sId", SmartfoxManager.instance.myID);
            sfso2.PutUtfString("name", GameManager.pilotName);
            Network.MessageDispatcher.Instance.SendPublicMessageWithData("crewseatupdate", sfso2);
        }
    }

    public static void SeatChangeComplete()
    {
        OnSeatChanged();
    }

    private void cockpitSeatListOpened(RoomVariable roomVar)
    {
        // Only a value of 1 opens the panel; any other value closes it.
        bool my_bool = (roomVar.GetIntValue() == 1);
        panel.SetActive(my_bool);
        Debug.Log("list open " + my_bool);
    }

    private void OnButtonClicked()
    {
        // Toggles the panel locally, then publishes the new state twice: as a room variable, which
        // late joiners read in Start, and as a public message.
        panel.SetActive(!panel.activeSelf);
        SFSObject sfso = new SFSObject();
        sfso.PutBool("enabled", panel.activeSelf);
        RoomVariable my_roomVar = new SFSRoomVariable("cockpitSeatListOpened", panel.activeSelf ? 1 : 0);
        Network.MessageDispatcher.Instance.SendRoomVariable(my_roomVar);
        ISFSObject sfso2 = new SFSObject();
        sfso2.PutInt("s", panel.activeSelf ? 1 : 0);
        Network.MessageDispatcher.Instance.SendPublicMessageWithData("cockpitSeatListOpenedStatus", sfso2);
    }

    private static void OnCockpitSeatsReceived(BaseEvent evt)
    {
        // Caches the snapshot before notifying instances, so a controller that starts later still
        // sees it.
        cockpitSeats = (SFSObject)evt.Params["data"];
        Debug.Log("cockpitSeats " + cockpitSeats.ToJson());
        OnCockpitSeatsUpdated(cockpitSeats);

        // Only crew members track their own entry; other users stop after the instances are
        // updated.
        if (!GameManager.isCrewMember)
        {
            return;
        }

        var seatList = cockpitSeats.GetSFSArray("list");
        for (int i = 0; i < seatList.Count; i++)
        {
            ISFSObject data = seatList.GetSFSObject(i);
            // Finds the local user's own entry by passcode and applies its voice permission and
            // hand-raise state. A handraise_seq of 0 means the hand is down; any other value means
            // it is up.
            if (data.GetUtfString("passcode") == GameManager.currentPasscode)
            {
                OnCockpitSeatListUpdated(data);
                GameManager.isCockpitVoiceEnabled = data.GetBool("crewVoice");
                UIMic.SendUpdateMicStateEvent();
                int handraise_seq = data.GetInt("handraise_seq");
                OnMyHandRaiseUpdated(handraise_seq != 0);
            }
        }
    }

    private void CockpitSeatsUpdated(ISFSObject data)
    {
        Debug.Log("cockpitSeats load");
        // The flags are cleared first because they are rebuilt only from entries in this snapshot.
        var seatList = data.GetSFSArray("list");
        leftPilotAssigned = false;
        rightPilotAssigned = false;
        leftCrewAvailable = false;
        rightCrewAvailable = false;

        // Example: rows A, B and C are stamped 4 and the new list holds A and C. versionCount
        // becomes 5, UpdateCrew stamps A and C with 5, and B keeps 4, so the loop below destroys
        // it.
        versionCount++;
        for (int i = 0; i < seatList.Count; i++)
        {
            ISFSObject element = seatList.GetSFSObject(i);
            string passcode = element.GetUtfString("passcode");
            if (crewItems.ContainsKey(passcode))
            {
                UpdateCrew(i, passcode, crewItems[passcode], element);
            }
            else
            {
                AddCrew(i, passcode, element);
            }
        }

        // Iterates over a copy of the keys because entries are removed during the loop.
        foreach (string passcode in new List<string>(crewItems.Keys))
        {
            if (crewItems[passcode].versionCount != versionCount)
            {
                HandRaiseItem item = crewItems[passcode];
                crewItems.Remove(passcode);
                Destroy(item.gameObject);
            }
        }

        // A seat icon is highlighted when a pilot holds that seat or a crew member is available
        // for it, and is black otherwise.
        leftIcon.color = leftPilotAssigned || leftCrewAvailable ? new Color(0.3294118f, 1f, 1f, 1f) : Color.black;
        rightIcon.color = rightPilotAssigned || rightCrewAvailable ? new Color(0.3294118f, 1f, 1f, 1f) : Color.black;
    }

    private void AddCrew(int i, string passcode, ISFSObject element)
    {
        // Pilot and copilot entries only set the seat flags and get no row. Because they never
        // enter crewItems, they come through here on every snapshot.
        switch (element.GetUtfString("pilotType"))
        {
            case "pilot":
                leftPilotAssigned = true;
                return;
            case "copilot":
                rightPilotAssigned = true;
                return;
        }

        var item = Instantiate(itemPrefab, contentRoot);
        versionId++;
        crewItems.Add(passcode, item);
        string newPasscode = passcode;
        string nickName = element.GetUtfString("nickName");
        // The passcode and nickname are captured as they were when the row was made, so a click
        // selects that member under that name; observers cannot select.
        item.gameObject.AddComponent<EventTrigger>().triggers.Add(SfsHelpers.CreateTriggerEntry(EventTriggerType.PointerClick, delegate
        {
            if (GameManager.isObserver)
            {
                return;
            }

            selectedPasscode = newPasscode;
            selectedNameText.text = nickName;
        }));
        item.micButton.onClick.AddListener(delegate { OnCrewToggled(newPasscode, item); });
        // Fills the row and stamps its version the same way as for an existing row.
        UpdateCrew(i, passcode, item, element);
    }

    private void UpdateCrew(int i, string passcode, HandRaiseItem item, ISFSObject element)
    {
        // Keeps row order equal to the server list order. The displayed serial is the one-based
        // index, so index 0 shows 1.
        item.transform.SetSiblingIndex(i);
        item.nameText.text = element.GetUtfString("nickName");
        string pilotType = element.GetUtfString("pilotType");
        item.SerialNumberText.text = (i + 1).ToString() ?? "";
        item.setPilotTypeIcon(pilotType);
        int handraiseSeq = element.GetInt("handraise_seq");
        item.UpdateHandRaiseIcon(handraiseSeq != 0);
        item.isMicEnabled = element.GetBool("crewVoice");
        item.UpdateMicIcon();

        // Only the exact values LEFT and RIGHT mark a seat as available.
        string availableSeat = element.GetUtfString("availableSeat");
        if (availableSeat == "LEFT")
        {
            leftCrewAvailable = true;
        }
        else if (availableSeat == "RIGHT")
        {
            rightCrewAvailable = true;
        }

        // Marks the row as present in this snapshot, so the stale-row pass keeps it.
        crewItems[passcode].versionCount = versionCount;
    }

    private void OnSeatPromoted(BaseEvent e)
    {
        // Sent by the controller that changed a seat, so every client shows the same selected
        // member; the name field is optional.
        ISFSObject data = (SFSObject)e.Params["data"];
        selectedPasscode = data.GetUtfString("code");
        if (data.ContainsKey("name"))
        {
            selectedNameText.text = data.GetUtfString("name");
        }
    }

    private void OnCrewVoice(BaseEvent e)
    {
        if (!GameManager.isCrewMember)
        {
            return;
        }

        ISFSObject sfso = (SFSObject)e.Params["data"];
        Debug.Log("voice " + sfso.ToJson());
        bool enabled = sfso.GetBool("enabled");
        string code = sfso.GetUtfString("code");
        // An empty code or this client's own passcode both update the local voice permission;
        // codes for other members are ignored.
        if (code == "" || code == GameManager.currentPasscode)
        {
            GameManager.isCockpitVoiceEnabled = enabled;
            UIMic.SendUpdateMicStateEvent();
        }
    }

    private void OnLeftButtonClicked()
    {
        // Observers cannot change seats, the user cannot act on their own passcode, and an
        // occupied left pilot seat blocks the request.
        if (GameManager.isObserver)
        {
            return;
        }

        if (selectedPasscode == GameManager.currentPasscode)
        {
            return;
        }

        if (leftPilotAssigned)
        {
            return;
        }

        ISFSObject sfso = new SFSObject();
        sfso.PutInt("rId", GameManager.GS_room_Id);
        sfso.PutInt("sessionId", Network.MessageDispatcher.Instance.GetControllerSessionId());
        sfso.PutUtfString("code", selectedPasscode);
        sfso.PutUtfString("seat", "LEFT");
        // If a crew member is already available for the left seat, the click removes them;
        // otherwise it promotes the selected member.
        if (leftCrewAvailable)
        {
            Network.MessageDispatcher.Instance.SendExtensionRequest("$Unity.removefromcockpitseat", sfso);
        }
        else
        {
            Network.MessageDispatcher.Instance.SendExtensionRequest("$Unity.cockpitseatpromote", sfso);
        }

        // The same object, now carrying the name, is broadcast so other clients update their
        // selection through OnSeatPromoted.
        sfso.PutUtfString("name", selectedNameText.text);
        Network.MessageDispatcher.Instance.SendPublicMessageWithData("seatpromote", sfso);
        // Flips the flag and icon right away; the next seat snapshot rebuilds both from server
        // data.
        leftCrewAvailable = !leftCrewAvailable;
        leftIcon.color = leftPilotAssigned || leftCrewAvailable ? new Color(0.3294118f, 1f, 1f, 1f) : Color.black;
    }

    private void OnRightButtonClicked()
    {
        // Sends the same promote-or-remove requests as the left seat, but for RIGHT, after the
        // observer and self-selection checks.
        if (GameManager.isObserver)
        {
            return;
        }

        if (selectedPasscode == GameManager.currentPasscode)
        {
            return;
        }

        ISFSObject sfso = new SFSObject();
        sfso.PutInt("rId", GameManager.GS_room_Id);
        sfso.PutInt("sessionId", Network.MessageDispatcher.Instance.GetControllerSessionId());
        sfso.PutUtfString("code", selectedPasscode);
        sfso.PutUtfString("seat", "RIGHT");
        if (rightCrewAvailable)
        {
            Network.MessageDispatcher.Instance.SendExtensionRequest("$Unity.removefromcockpitseat", sfso);
        }
        else
        {
            Network.MessageDispatcher.Instance.SendExtensionRequest("$Unity.cockpitseatpromote", sfso);
        }

        sfso.PutUtfString("name", selectedNameText.text);
        Network.MessageDispatcher.Instance.SendPublicMessageWithData("seatpromote", sfso);
        rightCrewAvailable = !rightCrewAvailable;
        rightIcon.color = rightPilotAssigned || rightCrewAvailable ? new Color(0.3294118f, 1f, 1f, 1f) : Color.black;
    }

    private void OnVoiceEnableButtonClicked()
    {
        SendVoiceCommand(true);
    }

    private void OnVoiceDisableButtonClicked()
    {
        SendVoiceCommand(false);
    }

    private void OnAllHandDownButtonClicked()
    {
        SendHandDownCommand();
    }

    private void SendVoiceCommand(bool enable)
    {
        ISFSObject sfso = new SFSObject();
        // Broadcast with an empty code, so OnCrewVoice on every crew client applies it.
        sfso.PutUtfString("code", "");
        sfso.PutBool("enabled", enable);
        Network.MessageDispatcher.Instance.SendPublicMessageWithData("CrewVoice", sfso);
        Debug.Log(" all crew voice " + enable);
    }

    private void OnCrewToggled(string passcode, HandRaiseItem item)
    {
        if (GameManager.isObserver)
        {
            return;
        }

        // Flips the row's mic state before sending. The message carries the member's passcode, so
        // OnCrewVoice applies it on the client whose passcode matches.
        item.isMicEnabled = !item.isMicEnabled;
        item.UpdateMicIcon();

        ISFSObject sfso = new SFSObject();
        sfso.PutUtfString("code", passcode);
        sfso.PutBool("enabled", item.isMicEnabled);
        Network.MessageDispatcher.Instance.SendPublicMessageWithData("CrewVoice", sfso);
    }

    private void SendHandDownCommand()
    {
        // Goes to the server as an extension request with an empty code, unlike the voice
        // commands, which are sent as public messages.
        ISFSObject sfso = new SFSObject();
        sfso.PutInt("rId", GameManager.GS_room_Id);
        sfso.PutInt("sessionId", Network.MessageDispatcher.Instance.GetControllerSessionId());
        sfso.PutUtfString("code", "");
        Network.MessageDispatcher.Instance.SendExtensionRequest("$Unity.handraising_clear", sfso);
    }
}
