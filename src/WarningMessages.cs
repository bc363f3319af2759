    using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows warning messages
/// </summary>
public class WarningMessages : MonoBehaviour
{
    public static WarningMessages Instance;

    /// <summary>
    /// Pending messages, shown one at a time in first-in order; the currently shown message is held
    /// separately.
    /// </summary>
    private List<WarningMessage> warningMessagesList = new List<WarningMessage>(10);

    /// <summary>
    /// Subscribers receive the message to display, or null when the display should be cleared.
    /// </summary>
    public static event Action<WarningMessage> UpdateMessageUI = delegate { };

    float delay;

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


    [SerializeField] AudioClip startFlightClip;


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
 

    [SerializeField] AudioClip StartSessionClip;
  

    [SerializeField] AudioClip EndSessionClip;

  

    WarningMessage _currentWarningMessage;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Queues a warning by tag; text, colour and duration depend on the tag and sometimes on config
    /// or game mode.
    /// </summary>
    public void showWarningMessage(Warnings warnings)
    {
        //Don't add the message if it's already been added
        if (warningMessagesList.Find(e => e.Tag == warnings) != null)
        {
            return;
        }

        WarningMessage _warningMessage = new WarningMessage();
        // 3 seconds is the default; only ReturningToBase changes it, to 10.
        _warningMessage.Duration = 3f;
        _warningMessage.Tag = warnings;
        switch (warnings)
        {
            case Warnings.Takeoff:
                // The "startmessage" config entry switches between takeoff and session wording;
                // the audio in Update makes the same check so sound and text agree.
                if (ConfigLoader.configData["messages"]["startmessage"].str == "takeoff")
                {
                    _warningMessage.Text = "Takeoff Started";
                }
                else
                {
                    _warningMessage.Text = "Start Session";
                }

                _warningMessage.MessageType = MessageType.GREEN;
                break;

            case Warnings.TakeoffError:
                _warningMessage.Text = "Takeoff Error";
                _warningMessage.MessageType = MessageType.RED;
                break;

            case Warnings.StartRacing:

                // Game modes "1" and "3" use flight wording instead of racing wording.
                if (GameStateManager.gameMode == "3" || GameStateManager.gameMode == "1")
                {
                    _warningMessage.Text = "Start Flight";
                }
                else
                {
                    _warningMessage.Text = "Start Racing";
                }

                _warningMessage.MessageType = MessageType.GREEN;
                break;
            case Warnings.CheckShields:
                _warningMessage.Text = "Check Shields";
                _warningMessage.MessageType = MessageType.RED;
                break;
            case Warnings.BoundaryWarning:
                _warningMessage.Text = "Approaching Boundary";
                _warningMessage.MessageType = MessageType.YELLOW;
                break;
            case Warnings.BoundaryCrossed:
                // Crossing the boundary discards every pending message so this one shows next; the
                // message already on screen still runs out its time.
                warningMessagesList.Clear();
                _warningMessage.Text = "Boundary Crossed";
                _warningMessage.MessageType = MessageType.RED;
                break;
            case Warnings.RingHit:
                _warningMessage.Text = "Ring Hit";
                _warningMessage.MessageType = MessageType.RED;
                break;
            case Warnings.RaceCompleted:
                _warningMessage.Text = "Race Completed";
                _warningMessage.MessageType = MessageType.GREEN;
                break;

            // In flight modes this is a normal end shown in green; in race modes it is a red
            // timeout failure.
            case Warnings.RaceFailed:
                if (GameStateManager.gameMode == "3" || GameStateManager.gameMode == "1")
                {
                    _warningMessage.Text = "Flight Ended";
                    _warningMessage.MessageType = MessageType.GREEN;
                }
                else
                {
                    _warningMessage.Text = "Race Failed-Timeout";
                    _warningMessage.MessageType = MessageType.RED;
                }

                break;
            case Warnings.ReturningToBase:
                if (ConfigLoader.configData["messages"]["startmessage"].str == "takeoff")
                {
                    _warningMessage.Text = "Returning To Base";
                }
                else
                {
                    _warningMessage.Text = "Session End";
                }

                _warningMessage.MessageType = MessageType.GREEN;
                _warningMessage.Duration = 10f;
                break;
            case Warnings.MoveintoBox:
                _warningMessage.Text = "Returning To Map";
                _warningMessage.MessageType = MessageType.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.ScanStarted:
                _warningMessage.Text = "Scan Started";
                _warningMessage.MessageType = MessageType.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.ScanStopped:
                _warningMessage.Text = "Scan Stopped";
                _warningMessage.MessageType = MessageType.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.RecardingVideoStared:
                _warningMessage.Text = "Video Recording Started";
                _warningMessage.MessageType = MessageType.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.RecardingVideoStartError:
                _warningMessage.Text = "Start Video Recording Error";
                _warningMessage.MessageType = MessageType.RED;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.RecardingVideoStopped:
                _warningMessage.Text = "Video Recording Stopped";
                _warningMessage.MessageType = MessageType.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.RecardingVideoStopError:
                _warningMessage.Text = "Stop Video Recording Error";
                _warningMessage.MessageType = MessageType.RED;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.CaputurePhoto:
                _warningMessage.Text = "Capturing Image";
                _warningMessage.MessageType = MessageType.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.CaputurePhotoMulti:
                _warningMessage.Text = "Capturing Multiple Images";
                _warningMessage.MessageType = MessageType.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.CaputurePhotoMultiStop:
                _warningMessage.Text = "Stopping Multiple Images";
                _warningMessage.MessageType = MessageType.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.CapturePhotoError:
                _warningMessage.Text = "Capture Image Error";
                _warningMessage.MessageType = MessageType.RED;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.ReferencePointSet:
                _warningMessage.Text = "Reference Point Set";
                _warningMessage.MessageType = MessageType.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.ReferencePointRemoved:
                _warningMessage.Text = "Reference Point Removed";
                _warningMessage.MessageType = MessageType.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.AutoFlyStart:
                _warningMessage.Text = "Auto Fly Start";
                _warningMessage.MessageType = MessageType.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.AutoFlyStop:
                _warningMessage.Text = "Auto Fly Stop";
                _warningMessage.MessageType = MessageType.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.AutoFlyDestReached:
                _warningMessage.Text = "Destination Reached";
                _warningMessage.MessageType = MessageType.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.NoMediaCard:
                _warningMessage.Text = "Media Storage Option Failed";
                _warningMessage.MessageType = MessageType.RED;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.MissionLoading:
                _warningMessage.Text = "Mission Loading";
                _warningMessage.MessageType = MessageType.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.MissionLoaded:
                _warningMessage.Text = "Mission Loaded";
                _warningMessage.MessageType = MessageType.GREEN;
                _warningMessage.Duration = 3f;
                break;
            case Warnings.MissionLoadError:
                _warningMessage.Text = "Mission Load Error";
                _warningMessage.MessageType = MessageType.RED;
                _warningMessage.Duration = 3f;
                break;
        }

        // A tag with no case still gets queued, with null text and the default colour and
        // duration.
        warningMessagesList.Add(_warningMessage);
    }

    /// <summary>
    /// Queues free-text messages under the PASSING tag; any older pending PASSING message is
    /// replaced so only the newest waits.
    /// </summary>
    public void showPassingWarningMessage(string message, MessageType type)
    {
        warningMessagesList.RemoveAll(e => e.Tag == Warnings.PASSING);
        WarningMessage _warningMessage = new WarningMessage();
        _warningMessage.Duration = 3f;
        _warningMessage.Tag = Warnings.PASSING;
        _warningMessage.Text = message;
        _warningMessage.MessageType = type;
        warningMessagesList.Add(_warningMessage);
    }

    void Update()
    {
        // A new message is taken from the queue only once the previous one has expired.
        if (_currentWarningMessage == null)
        {
            if (warningMessagesList.Count > 0)
            {
                _currentWarningMessage = warningMessagesList[0];
                // The message leaves the queue before display, which is why the duplicate check in
                // showWarningMessage does not see it.
                warningMessagesList.RemoveAt(0);
                //Update UI
                UpdateMessageUI(_currentWarningMessage);
                //Play the audio message
                if (GameStateManager.bdfg)
                {
                    return;
                }

                switch (_currentWarningMessage.Tag)
                {
                    case Warnings.Takeoff:
                        // Mirrors the text choice in showWarningMessage so the clip matches the
                        // displayed wording.
                        if (ConfigLoader.configData["messages"]["startmessage"].str == "takeoff")
                        {
                            SoundManager.instance.PlayAudio(takeOffClip, true);
                        }
                        else
                        {
                            SoundManager.instance.PlayAudio(StartSessionClip, true);
                        }

                        break;

                    case Warnings.TakeoffError:
                        SoundManager.instance.PlayAudio(TakeoffErrorClip, true);
                        break;

                    case Warnings.StartRacing:

                        // Same game-mode rule as the text: modes "1" and "3" get the flight clip.
                        if (GameStateManager.gameMode == "3" || GameStateManager.gameMode == "1")
                        {
                            SoundManager.instance.PlayAudio(startFlightClip, true);
                        }
                        else
                        {
                            SoundManager.instance.PlayAudio(StartRacingClip, true);
                        }

                        break;
                    case Warnings.CheckShields:
                        SoundManager.instance.PlayAudio(CheckShieldsClip, true);
                        break;
                    case Warnings.BoundaryWarning:
                        SoundManager.instance.PlayAudio(BoundaryWarningClip, true);
                        break;
                    case Warnings.BoundaryCrossed:
                        SoundManager.instance.PlayAudio(BoundaryCrossedClip, true);
                        break;
                    case Warnings.RingHit:
                        SoundManager.instance.PlayAudio(RingHitClip, true);
                        break;
                    case Warnings.RaceCompleted:
                        SoundManager.instance.PlayAudio(RaceCompletedClip, true);
                        break;

                    case Warnings.RaceFailed:
                        if (GameStateManager.gameMode == "3" || GameStateManager.gameMode == "1")
                        {
                            SoundManager.instance.PlayAudio(FlightEndedClip, true);
                        }
                        else
                        {
                            SoundManager.instance.PlayAudio(RaceFailedClip, true);
                        }

                        break;
                    case Warnings.ReturningToBase:
                        if (ConfigLoader.configData["messages"]["startmessage"].str == "takeoff")
                        {
                            SoundManager.instance.PlayAudio(ReturningToBaseClip, true);
                        }
                        else
                        {
                            SoundManager.instance.PlayAudio(EndSessionClip, true);
                        }

                        break;
                    case Warnings.MoveintoBox:
                        SoundManager.instance.PlayAudio(MoveIntoBoxClip, true);
                        break;
                    case Warnings.ScanStarted:
                        SoundManager.instance.PlayAudio(ScanStartedClip, true);
                        break;
                    case Warnings.ScanStopped:
                        SoundManager.instance.PlayAudio(ScanStoppedClip, true);
                        break;
                    case Warnings.CaputurePhoto:
                        SoundManager.instance.PlayAudio(CapturingImageClip, true);
                        break;
                    case Warnings.CaputurePhotoMulti:
                        SoundManager.instance.PlayAudio(CapturingMultipleImagesClip, true);
                        break;
                    case Warnings.CaputurePhotoMultiStop:
                        SoundManager.instance.PlayAudio(StoppingMultipleImagesClip, true);
                        break;
                    case Warnings.RecardingVideoStared:
                        SoundManager.instance.PlayAudio(VideoRecordingStartedClip, true);
                        break;
                    case Warnings.RecardingVideoStopped:
                        SoundManager.instance.PlayAudio(VideoRecordingStoppedClip, true);
                        break;
                    case Warnings.ReferencePointSet:
                        SoundManager.instance.PlayAudio(ReferencePointSetClip, true);
                        break;
                    case Warnings.ReferencePointRemoved:
                        SoundManager.instance.PlayAudio(ReferencePointRemovedClip, true);
                        break;
                    case Warnings.AutoFlyStart:
                        SoundManager.instance.PlayAudio(AutoFlyStartClip, true);
                        break;
                    case Warnings.AutoFlyStop:
                        SoundManager.instance.PlayAudio(AutoFlyStopClip, true);
                        break;
                    case Warnings.AutoFlyDestReached:
                        SoundManager.instance.PlayAudio(DestinationReachedClip, true);
                        break;
                    case Warnings.CapturePhotoError:
                        SoundManager.instance.PlayAudio(CaptureImageErrorClip, true);
                        break;
                    case Warnings.NoMediaCard:
                        SoundManager.instance.PlayAudio(MediaStorageOptionFailedClip, true);
                        break;
                    case Warnings.RecardingVideoStartError:
                        SoundManager.instance.PlayAudio(StartVideoRecordingErrorClip, true);
                        break;
                    case Warnings.RecardingVideoStopError:
                        SoundManager.instance.PlayAudio(StopVideoRecordingErrorClip, true);
                        break;

                    case Warnings.MissionLoading:
                        SoundManager.instance.PlayAudio(missionLoadingClip, true);
                        break;
                    case Warnings.MissionLoaded:
                        SoundManager.instance.PlayAudio(missionLoadedClip, true);
                        break;
                    case Warnings.MissionLoadError:
                        SoundManager.instance.PlayAudio(missionLoadErrorClip, true);
                        // Tags with no case here, PASSING among them, are shown without audio.
                        break;
                }
            }
        }

        if (_currentWarningMessage != null)
        {
            // Duration is counted down on the shared message object, so it is used up once it has
            // been displayed.
            _currentWarningMessage.Duration -= Time.deltaTime;
            // Expiry sends null to the UI and frees the slot; the next message is taken on the
            // following frame, so a 3-second message stays up about 3 seconds plus one frame.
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
/// Plain data carrier for one queued message; Duration is in seconds and is reduced in place while
/// the message is shown.
/// </summary>
public class WarningMessage
{
    public string Text;
    public MessageType MessageType;
    public float Duration;
    /// <summary>
    /// Used for duplicate checks, for replacing PASSING messages and for choosing the audio clip.
    /// </summary>
    public Warnings Tag;
}
