    /*
     * Queues on-screen warning messages and plays an audio clip for the events that have one,
     * showing one message at a time. showWarningMessage turns a DroneEvent into text, a color and
     * a duration, choosing wording from the config's start message and the game mode, and appends
     * it unless that event is already waiting. showPassingWarningMessage queues free text under
     * the PASSING tag. Update takes the oldest queued message when nothing is showing, raises
     * UpdateMessageUI with it, plays its clip, counts its Duration down and raises the event with
     * null when it expires.
     */
    using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows warning messages
/// </summary>
public class WarningMessages : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; it stays null until that runs, and with several instances the last one to wake
    /// is kept.
    /// </summary>
    public static WarningMessages Instance;

    /// <summary>
    /// Pending messages, oldest first; 10 is only the initial capacity, not a limit. The message on
    /// screen is not in this list.
    /// </summary>
    private List<WarningMessage> warningMessagesList = new List<WarningMessage>(10);

    /// <summary>
    /// Starts with an empty delegate so it can be raised with no subscribers; subscribers get the
    /// message being shown, or null when it expires.
    /// </summary>
    public static event Action<WarningMessage> UpdateMessageUI = delegate { };

    float delay;

    /// <summary>
    /// One clip per event, chosen by tag in Update's second switch; the events whose wording
    /// depends on config or game mode pick between pairs of these.
    /// </summary>
    [SerializeField] AudioClip takeOffClip;


    [SerializeField] AudioClip TakeoffErrorClip;


    [SerializeField] AudioClip StartRacingClip;


    [SerializeField] AudioClip CheckShieldsClip;


    [SerializeField] AudioClip BoundaryWarningClip;


    [SerializeField] AudioClip BoundaryCrossedClip;


    [SerializeField] AudioClip RingHitClip;


    [SerializeField] AudioClip RaceCompletedClip;


    [SerializeField] AudioClip RaceFailedClip;


    [SerializeField] AudioClip ReturningToBaseClip;


    [SerializeField] AudioClip MoveIntoBoxClip;


    /// <summary>
    /// Used instead of StartRacingClip when GameStateManager.gameMode is "3" or "1", matching the
    /// "Start Flight" text.
    /// </summary>
    [SerializeField] AudioClip startFlightClip;


    /// <summary>
    /// Used instead of RaceFailedClip in game modes "3" and "1", matching the "Flight Ended" text.
    /// </summary>
    [SerializeField] AudioClip FlightEndedClip;


    [SerializeField] AudioClip ScanStartedClip;


    [SerializeField] AudioClip ScanStoppedClip;


    [SerializeField] AudioClip CapturingImageClip;


    [SerializeField] AudioClip CapturingMultipleImagesClip;



    [SerializeField] AudioClip StoppingMultipleImagesClip;



    [SerializeField] AudioClip VideoRecordingStartedClip;


    [SerializeField] AudioClip VideoRecordingStoppedClip;


    [SerializeField] AudioClip ReferencePointSetClip;


    [SerializeField] AudioClip ReferencePointRemovedClip;


    [SerializeField] AudioClip AutoFlyStartClip;


    [SerializeField] AudioClip AutoFlyStopClip;


    [SerializeField] AudioClip DestinationReachedClip;


    [SerializeField] AudioClip CaptureImageErrorClip;


    [SerializeField] AudioClip StartVideoRecordingErrorClip;


    [SerializeField] AudioClip StopVideoRecordingErrorClip;


    [SerializeField] AudioClip MediaStorageOptionFailedClip;


    [SerializeField] AudioClip missionLoadingClip;


    [SerializeField] AudioClip missionLoadedClip;


    [SerializeField] AudioClip missionLoadErrorClip;
 

    /// <summary>
    /// Used instead of takeOffClip when the config's startmessage is anything other than "takeoff".
    /// </summary>
    [SerializeField] AudioClip StartSessionClip;
  

    /// <summary>
    /// Used instead of ReturningToBaseClip under the same startmessage condition, matching "Session
    /// End".
    /// </summary>
    [SerializeField] AudioClip EndSessionClip;

  

    /// <summary>
    /// Message on screen, or null when none; Update counts its Duration down and clears it at
    /// expiry.
    /// </summary>
    WarningMessage _currentWarningMessage;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Builds a message for one event and appends it to the queue. Duplicates are checked only
    /// against pending messages, so an event already on screen can be queued again. An event with
    /// no case below is still queued, with Text null and MessageType at its enum default.
    /// </summary>
    public void showWarningMessage(DroneEvent warnings)
    {
        //Don't add the message if it's already been added
        if (warningMessagesList.Find(e => e.Tag == warnings) != null)
        {
            return;
        }

        // A fresh object each call; the queue and later the UI event hold this reference.
        WarningMessage _warningMessage = new WarningMessage();
        // Default of 3 seconds; ReturningToBase is the only case that changes it (to 10), and the
        // other per-case assignments repeat 3.
        _warningMessage.Duration = 3f;
        _warningMessage.Tag = warnings;
        switch (warnings)
        {
            case DroneEvent.Takeoff:
                // Only the exact string "takeoff" selects the takeoff wording; any other value
                // gives the session wording. The same test appears for ReturningToBase and in
                // Update's clip choice, so all three must change together.
                if (ConfigLoader.configData["messages"]["startmessage"].str == "takeoff")
                {
                    _warningMessage.Text = "Takeoff Started";
                }
                else
                {
                    _warningMessage.Text = "Start Session";
                }

                _warningMessage.MessageType = SignalColor.GREEN;
                break;

            case DroneEvent.TakeoffError:
                _warningMessage.Text = "Takeoff Error";
                _warningMessage.MessageType = SignalColor.RED;
                break;

            case DroneEvent.StartRacing:

                // gameMode is compared as a string: "3" or "1" give flight wording, any other
                // value racing wording; Update uses the same test to pick the clip.
                if (GameStateManager.gameMode == "3" || GameStateManager.gameMode == "1")
                {
                    _warningMessage.Text = "Start Flight";
                }
                else
                {
                    _warningMessage.Text = "Start Racing";
                }

                _warningMessage.MessageType = SignalColor.GREEN;
                break;
            case DroneEvent.CheckShields:
                _warningMessage.Text = "Check Shields";
                _warningMessage.MessageType = SignalColor.RED;
                break;
            case DroneEvent.BoundaryWarning:
                _warningMessage.Text = "Approaching Boundary";
                // The only message given YELLOW; the others are GREEN or RED, except a PASSING
                // message, whose color comes from the caller.
                _warningMessage.MessageType = SignalColor.YELLOW;
                break;
            case DroneEvent.BoundaryCrossed:
                // Drops every pending message so this one is next in line; the message already on
                // screen is not cut short. Example: pending [RingHit, CheckShields] becomes just
                // [BoundaryCrossed].
                warningMessagesList.Clear();
                _warningMessage.Text = "Boundary Crossed";
                _warningMessage.MessageType = SignalColor.RED;
                break;
            case DroneEvent.RingHit:
                _warningMessage.Text = "Ring Hit";
                _warningMessage.MessageType = SignalColor.RED;
                break;
            case DroneEvent.RaceCompleted:
                _warningMessage.Text = "Race Completed";
                _warningMessage.MessageType = SignalColor.GREEN;
                break;

            case DroneEvent.RaceFailed:
                // In modes "3" and "1" a failed race is shown as a green end of flight; otherwise
                // as a red timeout.
                if (GameStateManager.gameMode == "3" || GameStateManager.gameMode == "1")
                {
                    _warningMessage.Text = "Flight Ended";
                    _warningMessage.MessageType = SignalColor.GREEN;
                }
                else
                {
                    _warningMessage.Text = "Race Failed-Timeout";
                    _warningMessage.MessageType = SignalColor.RED;
                }

                break;
            case DroneEvent.ReturningToBase:
                if (ConfigLoader.configData["messages"]["startmessage"].str == "takeoff")
                {
                    _warningMessage.Text = "Returning To Base";
                }
                else
                {
                    _warningMessage.Text = "Session End";
                }

                _warningMessage.MessageType = SignalColor.GREEN;
                // The only message held for 10 seconds instead of 3.
                _warningMessage.Duration = 10f;
                break;
            case DroneEvent.MoveintoBox:
                _warningMessage.Text = "Returning To Map";
                _warningMessage.MessageType = SignalColor.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.ScanStarted:
                _warningMessage.Text = "Scan Started";
                _warningMessage.MessageType = SignalColor.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.ScanStopped:
                _warningMessage.Text = "Scan Stopped";
                _warningMessage.MessageType = SignalColor.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.RecardingVideoStared:
                _warningMessage.Text = "Video Recording Started";
                _warningMessage.MessageType = SignalColor.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.RecardingVideoStartError:
                _warningMessage.Text = "Start Video Recording Error";
                _warningMessage.MessageType = SignalColor.RED;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.RecardingVideoStopped:
                _warningMessage.Text = "Video Recording Stopped";
                _warningMessage.MessageType = SignalColor.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.RecardingVideoStopError:
                _warningMessage.Text = "Stop Video Recording Error";
                _warningMessage.MessageType = SignalColor.RED;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.CaputurePhoto:
                _warningMessage.Text = "Capturing Image";
                _warningMessage.MessageType = SignalColor.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.CaputurePhotoMulti:
                _warningMessage.Text = "Capturing Multiple Images";
                _warningMessage.MessageType = SignalColor.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.CaputurePhotoMultiStop:
                _warningMessage.Text = "Stopping Multiple Images";
                _warningMessage.MessageType = SignalColor.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.CapturePhotoError:
                _warningMessage.Text = "Capture Image Error";
                _warningMessage.MessageType = SignalColor.RED;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.ReferencePointSet:
                _warningMessage.Text = "Reference Point Set";
                _warningMessage.MessageType = SignalColor.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.ReferencePointRemoved:
                _warningMessage.Text = "Reference Point Removed";
                _warningMessage.MessageType = SignalColor.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.AutoFlyStart:
                _warningMessage.Text = "Auto Fly Start";
                _warningMessage.MessageType = SignalColor.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.AutoFlyStop:
                _warningMessage.Text = "Auto Fly Stop";
                _warningMessage.MessageType = SignalColor.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.AutoFlyDestReached:
                _warningMessage.Text = "Destination Reached";
                _warningMessage.MessageType = SignalColor.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.NoMediaCard:
                _warningMessage.Text = "Media Storage Option Failed";
                _warningMessage.MessageType = SignalColor.RED;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.MissionLoading:
                _warningMessage.Text = "Mission Loading";
                _warningMessage.MessageType = SignalColor.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.MissionLoaded:
                _warningMessage.Text = "Mission Loaded";
                _warningMessage.MessageType = SignalColor.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case DroneEvent.MissionLoadError:
                _warningMessage.Text = "Mission Load Error";
                _warningMessage.MessageType = SignalColor.RED;
                _warningMessage.Duration = 3f;
                break;
        }

        // Appended at the end, so messages show in the order they were requested, except after
        // BoundaryCrossed clears the queue.
        warningMessagesList.Add(_warningMessage);
    }

    /// <summary>
    /// Queues free text under the PASSING tag. Any pending PASSING message is removed first, so at
    /// most one waits at a time and the newest wins; one already on screen is left to finish.
    /// Update has no clip for PASSING, so these show silently.
    /// </summary>
    public void showPassingWarningMessage(string message, SignalColor type)
    {
        warningMessagesList.RemoveAll(e => e.Tag == DroneEvent.PASSING);
        WarningMessage _warningMessage = new WarningMessage();
        _warningMessage.Duration = 3f;
        _warningMessage.Tag = DroneEvent.PASSING;
        _warningMessage.Text = message;
        // The color comes from the caller, unlike event messages, whose color is fixed per case.
        _warningMessage.MessageType = type;
        warningMessagesList.Add(_warningMessage);
    }

    /// <summary>
    /// When idle, takes the oldest pending message, raises UpdateMessageUI and plays its clip, then
    /// counts down its Duration each frame until it expires.
    /// </summary>
    void Update()
    {
        // Nothing is dequeued while a message is still showing, however many are pending.
        if (_currentWarningMessage == null)
        {
            if (warningMessagesList.Count > 0)
            {
                // Takes the front entry, making the queue first in, first out.
                _currentWarningMessage = warningMessagesList[0];
                warningMessagesList.RemoveAt(0);
                //Update UI
                UpdateMessageUI(_currentWarningMessage);
                //Play the audio message
                if (GameStateManager.bdfg)
                {
                    // When GameStateManager.bdfg is set, no clip plays and this return also skips
                    // the countdown below, so that message's timer begins on the next frame.
                    return;
                }

                // Picks the clip by tag, repeating the wording choices made in showWarningMessage;
                // PASSING and any other tag without a case play nothing.
                switch (_currentWarningMessage.Tag)
                {
                    case DroneEvent.Takeoff:
                        if (ConfigLoader.configData["messages"]["startmessage"].str == "takeoff")
                        {
                            SoundManager.instance.PlayEffect(takeOffClip, true);
                        }
                        else
                        {
                            SoundManager.instance.PlayEffect(StartSessionClip, true);
                        }

                        break;

                    case DroneEvent.TakeoffError:
                        SoundManager.instance.PlayEffect(TakeoffErrorClip, true);
                        break;

                    case DroneEvent.StartRacing:

                        if (GameStateManager.gameMode == "3" || GameStateManager.gameMode == "1")
                        {
                            SoundManager.instance.PlayEffect(startFlightClip, true);
                        }
                        else
                        {
                            SoundManager.instance.PlayEffect(StartRacingClip, true);
                        }

                        break;
                    case DroneEvent.CheckShields:
                        SoundManager.instance.PlayEffect(CheckShieldsClip, true);
                        break;
                    case DroneEvent.BoundaryWarning:
                        SoundManager.instance.PlayEffect(BoundaryWarningClip, true);
                        break;
                    case DroneEvent.BoundaryCrossed:
                        SoundManager.instance.PlayEffect(BoundaryCrossedClip, true);
                        break;
                    case DroneEvent.RingHit:
                        SoundManager.instance.PlayEffect(RingHitClip, true);
                        break;
                    case DroneEvent.RaceCompleted:
                        SoundManager.instance.PlayEffect(RaceCompletedClip, true);
                        break;

                    case DroneEvent.RaceFailed:
                        if (GameStateManager.gameMode == "3" || GameStateManager.gameMode == "1")
                        {
                            SoundManager.instance.PlayEffect(FlightEndedClip, true);
                        }
                        else
                        {
                            SoundManager.instance.PlayEffect(RaceFailedClip, true);
                        }

                        break;
                    case DroneEvent.ReturningToBase:
                        if (ConfigLoader.configData["messages"]["startmessage"].str == "takeoff")
                        {
                            SoundManager.instance.PlayEffect(ReturningToBaseClip, true);
                        }
                        else
                        {
                            SoundManager.instance.PlayEffect(EndSessionClip, true);
                        }

                        break;
                    case DroneEvent.MoveintoBox:
                        SoundManager.instance.PlayEffect(MoveIntoBoxClip, true);
                        break;
                    case DroneEvent.ScanStarted:
                        SoundManager.instance.PlayEffect(ScanStartedClip, true);
                        break;
                    case DroneEvent.ScanStopped:
                        SoundManager.instance.PlayEffect(ScanStoppedClip, true);
                        break;
                    case DroneEvent.CaputurePhoto:
                        SoundManager.instance.PlayEffect(CapturingImageClip, true);
                        break;
                    case DroneEvent.CaputurePhotoMulti:
                        SoundManager.instance.PlayEffect(CapturingMultipleImagesClip, true);
                        break;
                    case DroneEvent.CaputurePhotoMultiStop:
                        SoundManager.instance.PlayEffect(StoppingMultipleImagesClip, true);
                        break;
                    case DroneEvent.RecardingVideoStared:
                        SoundManager.instance.PlayEffect(VideoRecordingStartedClip, true);
                        break;
                    case DroneEvent.RecardingVideoStopped:
                        SoundManager.instance.PlayEffect(VideoRecordingStoppedClip, true);
                        break;
                    case DroneEvent.ReferencePointSet:
                        SoundManager.instance.PlayEffect(ReferencePointSetClip, true);
                        break;
                    case DroneEvent.ReferencePointRemoved:
                        SoundManager.instance.PlayEffect(ReferencePointRemovedClip, true);
                        break;
                    case DroneEvent.AutoFlyStart:
                        SoundManager.instance.PlayEffect(AutoFlyStartClip, true);
                        break;
                    case DroneEvent.AutoFlyStop:
                        SoundManager.instance.PlayEffect(AutoFlyStopClip, true);
                        break;
                    case DroneEvent.AutoFlyDestReached:
                        SoundManager.instance.PlayEffect(DestinationReachedClip, true);
                        break;
                    case DroneEvent.CapturePhotoError:
                        SoundManager.instance.PlayEffect(CaptureImageErrorClip, true);
                        break;
                    case DroneEvent.NoMediaCard:
                        SoundManager.instance.PlayEffect(MediaStorageOptionFailedClip, true);
                        break;
                    case DroneEvent.RecardingVideoStartError:
                        SoundManager.instance.PlayEffect(StartVideoRecordingErrorClip, true);
                        break;
                    case DroneEvent.RecardingVideoStopError:
                        SoundManager.instance.PlayEffect(StopVideoRecordingErrorClip, true);
                        break;

                    case DroneEvent.MissionLoading:
                        SoundManager.instance.PlayEffect(missionLoadingClip, true);
                        break;
                    case DroneEvent.MissionLoaded:
                        SoundManager.instance.PlayEffect(missionLoadedClip, true);
                        break;
                    case DroneEvent.MissionLoadError:
                        SoundManager.instance.PlayEffect(missionLoadErrorClip, true);
                        break;
                }
            }
        }

        // Also runs on the frame a message is taken, unless bdfg returned early above, so its
        // countdown includes that frame's deltaTime.
        if (_currentWarningMessage != null)
        {
            // The strict below-zero test ends a 3-second message on the first frame after 3
            // seconds have elapsed, around 180 frames at a steady 60 fps.
            _currentWarningMessage.Duration -= Time.deltaTime;
            // On expiry the UI gets null and the slot is freed; the next pending message is taken
            // on the following frame, so consecutive messages are at least one frame apart.
            if (_currentWarningMessage.Duration < 0)
            {
                //Set the UI to null
                UpdateMessageUI(null);
                //Reset the current message
                _currentWarningMessage = null;
            }
        }
    }
}

/// <summary>
/// Plain data for one queued message. Because this is a class, the instance passed to
/// UpdateMessageUI is the same one whose Duration Update keeps decreasing.
/// </summary>
public class WarningMessage
{
    /// <summary>
    /// Null for events with no case in showWarningMessage.
    /// </summary>
    public string Text;
    public SignalColor MessageType;
    /// <summary>
    /// Seconds left on screen; decreased by Update while shown.
    /// </summary>
    public float Duration;
    /// <summary>
    /// Drives duplicate checks, PASSING replacement and the clip choice in Update.
    /// </summary>
    public DroneEvent Tag;
}
