/*
 * Lets the user tune the video lag and the AR altitude offset, and toggle units, location sharing
 * and push-to-talk, by writing GameManager statics. After each lag, altitude or unit change it
 * sends compass_correction, video_lag and arAltitude through
 * SmartfoxManager.instance.ReportObserverServers. Each adjustment has two modes. In hold mode,
 * Pressed sets a step and a flag, Update repeats the step while the flag stays set, and Release
 * clears both. In tap mode, the step is set, applied once and reset to zero. The displayed values
 * refresh whenever SmartfoxManager.observerServerCount fires, and that subscription is removed in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompassVideoCalibration : MonoBehaviour {
    [SerializeField] private Text compassCorrectionText;
    [SerializeField] private Text videoLagText;
    [SerializeField] private Text altitudeText;
    [SerializeField] private Text shareLocationText;
    [SerializeField] private GameObject shareLocationObject;
    [SerializeField] private Text pushToTalkText;
    [SerializeField] private GameObject pushToTalkObject;
    [SerializeField] private Text unitsText;
    private bool needToSend = false;
    private int altitideAdjust = 0;
    /// <summary>
    /// Video lag step applied per VideoLagButton call: +0.1, -0.1, or 0 when idle.
    /// </summary>
    private float videoLagAdjust = 0;
    /// <summary>
    /// Altitude step in feet applied per AltitudeButton call: +1, -1, or 0 when idle.
    /// </summary>
    private int altitudeAdjustConst = 0;

    private bool altitudeButtonPressed = false;
    private bool videoLagButtonPressed = false;
    /// <summary>
    /// Time.time of the last lag step, which Update uses to space out repeats while a button is
    /// held.
    /// </summary>
    private float lasttimeVideoLag;
    private float lasttimeAltitude;
    void Start() {
        UpdateText();
        // UpdateText now runs each time this event fires, so the labels follow values changed
        // elsewhere, not just on this screen.
        SmartfoxManager.observerServerCount += UpdateText;
        if (shareLocationObject != null) {
            shareLocationObject.SetActive(false);
        }
        if (pushToTalkText != null) {
            pushToTalkObject.SetActive(true);
            pushToTalkText.text = GameManager.fcPushToTalk ? "ON" : "OFF";
            Debug.Log("push to talk " + GameManager.fcPushToTalk);
        }
    }

    private void OnDestroy() {
        SmartfoxManager.observerServerCount -= UpdateText;
    }

    /// <summary>
    /// Flips location sharing and stores it under the "location" key as 1 or 0; Save writes it out
    /// at once instead of waiting for application exit.
    /// </summary>
    public void OnShareLocation() {
        GameManager.fcLocationShared = !GameManager.fcLocationShared;
        shareLocationText.text = GameManager.fcLocationShared ? "ON" : "OFF";
        PlayerPrefs.SetInt("location", GameManager.fcLocationShared ? 1 : 0);
        PlayerPrefs.Save();
    }

    private void UpdateUnitsText() {
        if (GameManager.isMetric) {
            unitsText.text = "metric";
        }
        else {
            unitsText.text = "english";
        }
    }

    /// <summary>
    /// Does nothing while GameManager.fcSoEnabled is set. Otherwise it switches only the display
    /// unit, since arAltitude itself stays in feet, and still reports the current values.
    /// </summary>
    public void OnUnitsChange() {
        if (GameManager.fcSoEnabled) {
            return;
        }
        GameManager.isMetric = !GameManager.isMetric;
        UpdateUnitsText();
        SmartfoxManager.instance.ReportObserverServers(GameManager.compass_correction, GameManager.video_lag, GameManager.arAltitude);
        if (altitudeText != null) {
            // arAltitude is kept in feet; metric shows feet × 0.3048, e.g. 100 ft → 30.48m.
            altitudeText.text = (GameManager.isMetric ? ((GameManager.arAltitude * 0.3048f) + "m") : (GameManager.arAltitude + " ft")).ToString();
        }
    }

    /// <summary>
    /// Flips push-to-talk and stores it under the "pushtotalk" key as 1 or 0.
    /// </summary>
    public void OnPushToTalk() {
        GameManager.fcPushToTalk = !GameManager.fcPushToTalk;
        pushToTalkText.text = GameManager.fcPushToTalk ? "ON" : "OFF";
        PlayerPrefs.SetInt("pushtotalk", GameManager.fcPushToTalk ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Refreshes the lag, altitude and unit labels from GameManager; the compass correction label
    /// is not written here.
    /// </summary>
    public void UpdateText() {
        videoLagText.text = GameManager.video_lag.ToString() ?? "";
        if (altitudeText != null) {
            altitudeText.text = (GameManager.isMetric ? ((GameManager.arAltitude * 0.3048f) + "m") : (GameManager.arAltitude + " ft")).ToString();
        }
        if (unitsText != null) {
            UpdateUnitsText();
        }
    }

    /// <summary>
    /// Starts a held increase: Update then adds 1 ft roughly every 0.2 s until the matching Release
    /// runs.
    /// </summary>
    public void AltitudeIncresePressed() {
        if (GameManager.fcSoEnabled) {
            return;
        }
        altitudeButtonPressed = true;
        altitudeAdjustConst   = 1;
    }

    public void AltitudeIncreseRelease() {
        if (GameManager.fcSoEnabled) {
            return;
        }
        altitudeButtonPressed  = false;
        altitudeAdjustConst    = 0;
    }

    public void AltitudeDecreasePressed() {
        if (GameManager.fcSoEnabled) {
            return;
        }
        altitudeButtonPressed  = true;
        altitudeAdjustConst    = -1;
    }

    public void AltitudeDecreaseRelease() {
        if (GameManager.fcSoEnabled) {
            return;
        }
        altitudeButtonPressed = false;
        altitudeAdjustConst   = 0;
    }

    /// <summary>
    /// Tap mode: applies exactly one +1 ft step, then resets the step so a later Update cannot
    /// repeat it.
    /// </summary>
    public void AltitudeIncrease() {
        if (GameManager.fcSoEnabled) {
            return;
        }
        altitudeAdjustConst    = 1;
        AltitudeButton();
        altitudeAdjustConst    = 0;
    }

    public void AltitudeDecrease() {
        if (GameManager.fcSoEnabled) {
            return;
        }
        altitudeAdjustConst  = -1;
        AltitudeButton();
        altitudeAdjustConst  = 0;
    }

    /// <summary>
    /// Stamps the time first so the Update throttle measures from this step. For example, at 60 fps
    /// with the button held, a step lands about every 0.2 s, so about 5 ft per second.
    /// </summary>
    private void AltitudeButton() {
        lasttimeAltitude  = Time.time;
        GameManager.arAltitude += altitudeAdjustConst;
        altitudeText.text = (GameManager.isMetric ? ((GameManager.arAltitude * 0.3048f) + "m") : (GameManager.arAltitude + " ft")).ToString();
        // Both the flag set here and the report below run on every step, so a held button sends a
        // report about five times a second.
        needToSend        = true;
        SmartfoxManager.instance.ReportObserverServers(GameManager.compass_correction, GameManager.video_lag, GameManager.arAltitude);
    }
    /// <summary>
    /// Starts a held lag increase of 0.1 per repeat; like the other held handlers, it returns early
    /// while fcSoEnabled is set.
    /// </summary>
    public void VideoLagIncresePressed() {
        if (GameManager.fcSoEnabled) {
            return;
        }
        videoLagButtonPressed    = true;
        videoLagAdjust           = 0.1f;
    }

    public void VideoLagIncreseRelease() {
        if (GameManager.fcSoEnabled) {
            return;
        }
        videoLagButtonPressed = false;
        videoLagAdjust        = 0;
    }

    public void VideoLagnDecreasePressed() {
        if (GameManager.fcSoEnabled) {
            return;
        }
        videoLagButtonPressed     = true;
        videoLagAdjust            = -0.1f;
    }

    public void VideoLagnDecreaseRelease() {
        if (GameManager.fcSoEnabled) {
            return;
        }
        videoLagButtonPressed = false;
        videoLagAdjust        = 0;
    }

    /// <summary>
    /// Tap-mode single 0.1 step. Unlike the altitude taps, it does not check fcSoEnabled.
    /// </summary>
    public void VideoLagIncrease() {
        videoLagAdjust     = 0.1f;
        VideoLagButton();
        videoLagAdjust     = 0;
    }

    public void VideoLagDecrease() {
        videoLagAdjust  = -0.1f;
        VideoLagButton();
        videoLagAdjust  = 0;
    }

    private void VideoLagButton() {
        needToSend        = true;
        lasttimeVideoLag  = Time.time;
        GameManager.video_lag += videoLagAdjust;
        // Lag has a floor of 0.2 and no ceiling. For example, 0.25 - 0.1 = 0.15 is raised to 0.2.
        if (GameManager.video_lag < 0.2f) {
            GameManager.video_lag = 0.2f;
        }
        videoLagText.text          = GameManager.video_lag.ToString() ?? "";
        SmartfoxManager.instance.ReportObserverServers(GameManager.compass_correction, GameManager.video_lag, GameManager.arAltitude);
    }

    /// <summary>
    /// Drives hold mode. Each step resets its own timestamp, so repeats come on the first frame
    /// more than 0.2 s after the previous step. The first step after a press comes on the next
    /// frame if the last step was long ago.
    /// </summary>
    void Update() {
        if (videoLagButtonPressed && Time.time - lasttimeVideoLag > 0.2f) {
            VideoLagButton();
        }

        if (altitudeButtonPressed && Time.time - lasttimeAltitude > 0.2f) {
            AltitudeButton();
        }

    }
}
