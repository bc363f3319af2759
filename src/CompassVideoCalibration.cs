using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings panel for video lag, altitude offset, units, location sharing and push-to-talk; lag,
/// altitude and unit changes go to the ground side.
/// </summary>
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
    private float videoLagAdjust = 0;
    private int altitudeAdjustConst = 0;

    private bool altitudeButtonPressed = false;
    private bool videoLagButtonPressed = false;
    private float lasttimeVideoLag;
    private float lasttimeAltitude;
    void Start() {
        UpdateText();
        // Keeps the labels current when the server pushes new calibration; unsubscribed in
        // OnDestroy so the static event holds no dead panel.
        SmartfoxManager.observerServerCount += UpdateText;
        if (shareLocationObject != null) {
            shareLocationObject.SetActive(false);
        }
        if (pushToTalkText != null) {
            pushToTalkObject.SetActive(true);
            pushToTalkText.text = hq.fcPushToTalk ? "ON" : "OFF";
            Debug.Log("push to talk " + hq.fcPushToTalk);
        }
    }

    private void OnDestroy() {
        SmartfoxManager.observerServerCount -= UpdateText;
    }

    public void OnShareLocation() {
        hq.fcLocationShared = !hq.fcLocationShared;
        shareLocationText.text = hq.fcLocationShared ? "ON" : "OFF";
        // Stored as 1 or 0 under "location"; Save writes it at once rather than at quit.
        PlayerPrefs.SetInt("location", hq.fcLocationShared ? 1 : 0);
        PlayerPrefs.Save();
    }

    private void UpdateUnitsText() {
        if (hq.fcUnitsMetric) {
            unitsText.text = "metric";
        }
        else {
            unitsText.text = "english";
        }
    }

    public void OnUnitsChange() {
        // While fcSoEnabled is set, units, altitude and held video-lag buttons are locked.
        if (hq.fcSoEnabled) {
            return;
        }
        hq.fcUnitsMetric = !hq.fcUnitsMetric;
        UpdateUnitsText();
        SmartfoxManager.instance.ReportObserverServers(hq.fcCompassCorrection, hq.fcVideoLag, hq.fcAltitude);
        if (altitudeText != null) {
            // fcAltitude is kept in feet; metric shows feet × 0.3048, e.g. 100 ft → 30.48m.
            altitudeText.text = (hq.fcUnitsMetric ? ((hq.fcAltitude * 0.3048f) + "m") : (hq.fcAltitude + " ft")).ToString();
        }
    }

    public void OnPushToTalk() {
        hq.fcPushToTalk = !hq.fcPushToTalk;
        pushToTalkText.text = hq.fcPushToTalk ? "ON" : "OFF";
        PlayerPrefs.SetInt("pushtotalk", hq.fcPushToTalk ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void UpdateText() {
        videoLagText.text = hq.fcVideoLag.ToString() ?? "";
        if (altitudeText != null) {
            altitudeText.text = (hq.fcUnitsMetric ? ((hq.fcAltitude * 0.3048f) + "m") : (hq.fcAltitude + " ft")).ToString();
        }
        if (unitsText != null) {
            UpdateUnitsText();
        }
    }

    /// <summary>
    /// Press and release pairs drive auto-repeat through Update; single clicks use AltitudeIncrease
    /// and AltitudeDecrease.
    /// </summary>
    public void AltitudeIncresePressed() {
        if (hq.fcSoEnabled) {
            return;
        }
        altitudeButtonPressed = true;
        altitudeAdjustConst   = 1;
    }

    public void AltitudeIncreseRelease() {
        if (hq.fcSoEnabled) {
            return;
        }
        altitudeButtonPressed  = false;
        altitudeAdjustConst    = 0;
    }

    public void AltitudeDecreasePressed() {
        if (hq.fcSoEnabled) {
            return;
        }
        altitudeButtonPressed  = true;
        altitudeAdjustConst    = -1;
    }

    public void AltitudeDecreaseRelease() {
        if (hq.fcSoEnabled) {
            return;
        }
        altitudeButtonPressed = false;
        altitudeAdjustConst   = 0;
    }

    public void AltitudeIncrease() {
        if (hq.fcSoEnabled) {
            return;
        }
        altitudeAdjustConst    = 1;
        // The step is set only for this one call and reset so Update cannot keep applying it.
        AltitudeButton();
        altitudeAdjustConst    = 0;
    }

    public void AltitudeDecrease() {
        if (hq.fcSoEnabled) {
            return;
        }
        altitudeAdjustConst  = -1;
        AltitudeButton();
        altitudeAdjustConst  = 0;
    }

    private void AltitudeButton() {
        // The time stamp paces auto-repeat: while held, one more step about every 0.2 seconds.
        lasttimeAltitude  = Time.time;
        hq.fcAltitude += altitudeAdjustConst;
        altitudeText.text = (hq.fcUnitsMetric ? ((hq.fcAltitude * 0.3048f) + "m") : (hq.fcAltitude + " ft")).ToString();
        needToSend        = true;
        // Every step is sent at once, so a held button sends about five messages per second.
        SmartfoxManager.instance.ReportObserverServers(hq.fcCompassCorrection, hq.fcVideoLag, hq.fcAltitude);
    }
    public void VideoLagIncresePressed() {
        if (hq.fcSoEnabled) {
            return;
        }
        videoLagButtonPressed    = true;
        videoLagAdjust           = 0.1f;
    }

    public void VideoLagIncreseRelease() {
        if (hq.fcSoEnabled) {
            return;
        }
        videoLagButtonPressed = false;
        videoLagAdjust        = 0;
    }

    public void VideoLagnDecreasePressed() {
        if (hq.fcSoEnabled) {
            return;
        }
        videoLagButtonPressed     = true;
        videoLagAdjust            = -0.1f;
    }

    public void VideoLagnDecreaseRelease() {
        if (hq.fcSoEnabled) {
            return;
        }
        videoLagButtonPressed = false;
        videoLagAdjust        = 0;
    }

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
        hq.fcVideoLag += videoLagAdjust;
        // Video lag never drops below 0.2; repeated decreases stop there.
        if (hq.fcVideoLag < 0.2f) {
            hq.fcVideoLag = 0.2f;
        }
        videoLagText.text          = hq.fcVideoLag.ToString() ?? "";
        SmartfoxManager.instance.ReportObserverServers(hq.fcCompassCorrection, hq.fcVideoLag, hq.fcAltitude);
    }

    void Update() {
        // Repeats fire only after the first step stamps lasttimeVideoLag, so pressing without a
        // click first may start repeating at once.
        if (videoLagButtonPressed && Time.time - lasttimeVideoLag > 0.2f) {
            VideoLagButton();
        }

        if (altitudeButtonPressed && Time.time - lasttimeAltitude > 0.2f) {
            AltitudeButton();
        }

    }
}
