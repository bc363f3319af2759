/*
 * Moves the local user between the shared crew area and a pilot cockpit seat whenever
 * HandRaiseController reports a new cockpit seat list. A seat value of "LEFT" or "RIGHT" takes the
 * user into the cockpit only if they are not there already: the seat's room variable picks a crew
 * role, then CompleteChange runs and the move is broadcast. Any other value takes a user who is in
 * the cockpit back out through CompleteChangeBack. HandRaiseController.isPilotCockpit guards both
 * directions, so repeated notifications for the same seat do nothing.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

public class CrewCockpitController : MonoBehaviour
{
    /// <summary>
    /// The two scene areas that CompleteChange and CompleteChangeBack swap; after either runs,
    /// exactly one of them is active.
    /// </summary>
    public GameObject CrewCokpit, pilotCockpit;

    void Start()
    {
        // Subscribing in Start and removing the handler in OnDestroy keeps the static event from
        // calling into a destroyed component.
        HandRaiseController.OnCockpitSeatListUpdated += varu;
    }
    private void OnDestroy()
    {
        HandRaiseController.OnCockpitSeatListUpdated -= varu;
    }
    private void Update()
    {

    }

    /// <summary>
    /// The seat is recorded on AvatarManager before any check, so it changes even when the user is
    /// already where the seat list says and nothing else happens.
    /// </summary>
    private void varu(ISFSObject varus)
    {
        string AvailableSeat = varus.GetUtfString("availableSeat");
        AvatarManager.Instance.avatarSeat = AvailableSeat;
        if (AvailableSeat == "LEFT")
        {
            // Entry is skipped while isPilotCockpit is true, so a seat list that still names LEFT
            // after the user has sat down does not rerun the setup or resend the update.
            if (!HandRaiseController.isPilotCockpit)
            {
                RoomVariable lefthandraised = Network.MessageDispatcher.Instance.GetRoomVariable("left_seat_pilot_type");
                // If the room variable is missing or holds a string other than the four listed,
                // playerType and the observer flag keep their previous values; only "pilot" sets
                // isPilotActiveType and seatManagable, and the other roles leave them as they
                // were.
                if (lefthandraised != null)
                {
                    string type = lefthandraised.GetStringValue();
                    Debug.Log("pilot type " + type);
                    if (type == "pilot")
                    {
                        GameManager.playerType = CrewRole.PILOT;
                        GameManager.isPilotActiveType = true;
                        GameManager.seatManagable = true;
                        GameManager.isObserver = false;
                    }
                    else if (type == "copilot")
                    {
                        GameManager.playerType = CrewRole.COPILOT;
                        GameManager.isObserver = false;
                    }
                    else if (type == "camera")
                    {
                        GameManager.playerType = CrewRole.CAMERA_OBSERVER;
                        GameManager.isObserver = false;
                    }
                    else if (type == "observer")
                    {
                        GameManager.playerType = CrewRole.OBSERVER;
                        GameManager.isObserver = true;
                    }
                }
                CameraController.Instance.SetPilotControlButton();
                GameManager.seatSide = Side.LEFT;

                CompleteChange();
                SendUpdate(AvailableSeat);
            }
        }
        else if (AvailableSeat == "RIGHT")
        {
            if (!HandRaiseController.isPilotCockpit)
            {
                RoomVariable righthandraised = Network.MessageDispatcher.Instance.GetRoomVariable("right_seat_pilot_type");
                if (righthandraised != null)
                {
                    string type = righthandraised.GetStringValue();
                    Debug.Log("pilot type " + type);
                    if (type == "pilot")
                    {
                        GameManager.playerType = CrewRole.PILOT;
                        GameManager.isPilotActiveType = true;
                        GameManager.isObserver = false;
                        GameManager.seatManagable = true;
                    }
                    else if (type == "copilot")
                    {
                        GameManager.playerType = CrewRole.COPILOT;
                        GameManager.isObserver = false;
                    }
                    else if (type == "camera")
                    {
                        GameManager.playerType = CrewRole.CAMERA_OBSERVER;
                        GameManager.isObserver = false;
                    }
                    else if (type == "observer")
                    {
                        GameManager.playerType = CrewRole.OBSERVER;
                        GameManager.isObserver = true;
                    }
                }
                CameraController.Instance.SetScreenRotationButton();
                GameManager.seatSide = Side.RIGHT;
                CompleteChange();
                SendUpdate(AvailableSeat);
            }
        }
        else
        {
            // Any value other than "LEFT" or "RIGHT", a null string included, lands here, and it
            // only acts when the user is currently in the cockpit.
            if (HandRaiseController.isPilotCockpit)
            {
                // The role chosen from the seat variable on entry is dropped here, because
                // CompleteChangeBack resets it to PUBLIC_OBSERVER.
                CompleteChangeBack();
                CameraController.Instance.SetQuestionAndAnswerButton();
                GameManager.seatSide = Side.BACK;

                SendUpdate(AvailableSeat);
            }
        }
    }

    /// <summary>
    /// Sets isPilotCockpit first so that SeatChangeComplete and the shadow update below see the cockpit
    /// state.
    /// </summary>
    void CompleteChange()
    {
        HandRaiseController.isPilotCockpit = true;
        SmartfoxManager.instance.hideplayer();
        HandRaiseController.SeatChangeComplete();
        GameManager.canCrewSeeThirdPerson = false;
        GameManager.canMove = true;
        HapticsManager.isInsideCockpit = true;
        AvatarManager.Instance.AddLocalCustomAvatar();
        // Cockpit objects are loaded before the cockpit is activated and the crew area hidden.
        pilotCockpit.GetComponent<CockpitObjectLoader>().Load();
        pilotCockpit.SetActive(true);
        CrewCokpit.SetActive(false);
        UIMic.SendUpdateMicStateEvent();
    }

    void CompleteChangeBack()
    {
        // Clears isPilotCockpit first so a later LEFT or RIGHT notification can enter again, then
        // undoes the role flags the entry path may have set, including isPilotActiveType and
        // seatManagable.
        HandRaiseController.isPilotCockpit = false;
        pilotCockpit.SetActive(false);
        CrewCokpit.SetActive(true);
        GameManager.isPilotActiveType = false;
        GameManager.playerType = CrewRole.PUBLIC_OBSERVER;
        GameManager.isObserver = true;
        GameManager.seatManagable = false;
        AvatarManager.Instance.AddLocalCustomAvatar();
        HandRaiseController.SeatChangeComplete();
        GameManager.canCrewSeeThirdPerson = true;
        GameManager.canMove = false;
        // Mic state is broadcast last in both directions, after the role and cockpit flags have
        // changed.
        UIMic.SendUpdateMicStateEvent();
    }
    /// <summary>
    /// Broadcasts the move as a public "crewseatupdate" message carrying the seat string as
    /// received, the local SmartFox user id and the pilot name.
    /// </summary>
    private void SendUpdate(string seat)
    {
        ISFSObject sfsobject = new SFSObject();
        sfsobject.PutUtfString("seat", seat);
        sfsobject.PutInt("sId", SmartfoxManager.instance.myID);
        sfsobject.PutUtfString("name", GameManager.pilotName);
        Network.MessageDispatcher.Instance.SendPublicMessageWithData("crewseatupdate", sfsobject);
    }

}
