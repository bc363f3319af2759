using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

/// <summary>
/// Moves the local user between the cabin and a cockpit seat whenever the session reports a seat
/// change, keeping crew role, cockpit objects, camera and the session in step.
/// </summary>
public class CrewCockpitController : MonoBehaviour
{
    public GameObject CrewCokpit, pilotCockpit;

    void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so a destroyed controller never receives
        // seat updates.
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
    /// Handles a seat update; "LEFT" and "RIGHT" seat the user, and any other value, including
    /// null, sends the user back to the cabin.
    /// </summary>
    private void varu(ISFSObject varus)
    {
        string AvailableSeat = varus.GetUtfString("availableSeat");
        // Stored before any check, so the avatar seat follows the message even when the user is
        // already in the cockpit and nothing else changes.
        AvatarManager.Instance.avatarSeat = AvailableSeat;
        if (AvailableSeat == "LEFT")
        {
            // Only a user still in the cabin is seated; a second LEFT or RIGHT while already
            // seated is ignored, so the seat cannot be switched without returning to the cabin
            // first.
            if (!HandRaiseController.isPilotCockpit)
            {
                RoomVariable lefthandraised = Network.MessageDispatcher.Instance.GetRoomVariable("left_seat_pilot_type");
                // With no room variable, or an unknown type string, the crew role flags stay as
                // they were and the user is still seated.
                if (lefthandraised != null)
                {
                    string type = lefthandraised.GetStringValue();
                    Debug.Log("pilot type " + type);
                    if (type == "pilot")
                    {
                        StateUpdater.Instance._crewType = AppConfig.CREWTYPES.PILOT;
                        // Only the pilot type sets main crew and tablet access; copilot, camera
                        // and observer leave those flags unchanged.
                        StateUpdater.Instance._IsMainCrew = true;
                        StateUpdater.Instance._canGrabTablet = true;
                        StateUpdater.Instance._IsPublicObserver = false;
                    }
                    else if (type == "copilot")
                    {
                        StateUpdater.Instance._crewType = AppConfig.CREWTYPES.COPILOT;
                        StateUpdater.Instance._IsPublicObserver = false;
                    }
                    else if (type == "camera")
                    {
                        StateUpdater.Instance._crewType = AppConfig.CREWTYPES.CAMERA_OBSERVER;
                        StateUpdater.Instance._IsPublicObserver = false;
                    }
                    else if (type == "observer")
                    {
                        StateUpdater.Instance._crewType = AppConfig.CREWTYPES.OBSERVER;
                        StateUpdater.Instance._IsPublicObserver = true;
                    }
                }
                CameraController.Instance.ChangeToLeftSeat();
                StateUpdater.Instance._TargetSeat = AppConfig.CREWTYPES.LEFT;

                // CompleteChange runs before SendUpdate, so the local cockpit is fully set up
                // before the session hears of the move.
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
                        StateUpdater.Instance._crewType = AppConfig.CREWTYPES.PILOT;
                        StateUpdater.Instance._IsMainCrew = true;
                        StateUpdater.Instance._IsPublicObserver = false;
                        StateUpdater.Instance._canGrabTablet = true;
                    }
                    else if (type == "copilot")
                    {
                        StateUpdater.Instance._crewType = AppConfig.CREWTYPES.COPILOT;
                        StateUpdater.Instance._IsPublicObserver = false;
                    }
                    else if (type == "camera")
                    {
                        StateUpdater.Instance._crewType = AppConfig.CREWTYPES.CAMERA_OBSERVER;
                        StateUpdater.Instance._IsPublicObserver = false;
                    }
                    else if (type == "observer")
                    {
                        StateUpdater.Instance._crewType = AppConfig.CREWTYPES.OBSERVER;
                        StateUpdater.Instance._IsPublicObserver = true;
                    }
                }
                CameraController.Instance.ChangeToRightSeat();
                StateUpdater.Instance._TargetSeat = AppConfig.CREWTYPES.RIGHT;
                CompleteChange();
                SendUpdate(AvailableSeat);
            }
        }
        else
        {
            // Returning is only acted on while seated, so repeated cabin updates send nothing.
            if (HandRaiseController.isPilotCockpit)
            {
                CompleteChangeBack();
                CameraController.Instance.ChangeToBackSeat();
                StateUpdater.Instance._TargetSeat = AppConfig.CREWTYPES.BACK;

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
        StateUpdater.Instance._canCrewSeeThirdPerson = false;
        StateUpdater.Instance._CanCrewMove = true;
        StateUpdater.Instance._IsInPlane = true;
        AvatarManager.Instance.UpdateShadows();
        // Cockpit objects are loaded before the cockpit is shown, and the cabin cockpit is hidden
        // only after that.
        pilotCockpit.GetComponent<CockpitObjectLoader>().Load();
        pilotCockpit.SetActive(true);
        CrewCokpit.SetActive(false);
        UIMic.SendUpdateMicStateEvent();
    }

    /// <summary>
    /// Resets every role flag to public observer, whatever role the user held in the cockpit.
    /// </summary>
    void CompleteChangeBack()
    {
        HandRaiseController.isPilotCockpit = false;
        pilotCockpit.SetActive(false);
        CrewCokpit.SetActive(true);
        StateUpdater.Instance._IsMainCrew = false;
        StateUpdater.Instance._crewType = AppConfig.CREWTYPES.PUBLIC_OBSERVER;
        StateUpdater.Instance._IsPublicObserver = true;
        StateUpdater.Instance._canGrabTablet = false;
        AvatarManager.Instance.UpdateShadows();
        HandRaiseController.SeatChangeComplete();
        StateUpdater.Instance._canCrewSeeThirdPerson = true;
        StateUpdater.Instance._CanCrewMove = false;
        UIMic.SendUpdateMicStateEvent();
    }
    /// <summary>
    /// Tells the session the seat just taken, with this user's id and name; "seat" carries the
    /// received value unchanged.
    /// </summary>
    private void SendUpdate(string seat)
    {
        ISFSObject sfsobject = new SFSObject();
        sfsobject.PutUtfString("seat", seat);
        sfsobject.PutInt("sId", SmartfoxManager.instance.myID);
        sfsobject.PutUtfString("name", StateUpdater.Instance.PlayerName);
        Network.MessageDispatcher.Instance.SendPublicMessageWithData("crewseatupdate", sfsobject);
    }

}
