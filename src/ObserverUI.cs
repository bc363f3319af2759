/*
 * Drives the observer screen: it shows the running mission time, fills the end-of-mission results
 * panel when time stops, turns the map's drone arrow from headset events, and toggles the map and
 * chat panels. Start subscribes three SmartfoxManager handlers and OnDestroy removes them, so both
 * need that manager to be present.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;

public class ObserverUI : MonoBehaviour
{
    public GameObject twitchChatObject;
    public GameObject mapObject;

    [SerializeField]
    private Text missiontimeText;

    [SerializeField]
    private Text timeText;

    [SerializeField]
    private RaceEndResults raceEndResults;

    [SerializeField]
    private Transform droneArrow;

    [SerializeField]
    private GameObject oilTankIconPrefab;

    [SerializeField]
    private GameObject bunkerIconPrefab;

    [SerializeField]
    private GameObject portalIconPrefab;

    [SerializeField]
    private GameObject defenseIconPrefab;

    [SerializeField]
    private GameObject diskIconPrefab;

    [SerializeField]
    private GameObject ringIconPrefab;

    [SerializeField]
    private GameObject oilTankPrefab;

    [SerializeField]
    private GameObject bunkerPrefab;

    [SerializeField]
    private GameObject portalPrefab;

    [SerializeField]
    private GameObject defensePrefab;

    [SerializeField]
    private GameObject cubePrefab;

    [SerializeField]
    private Sprite ringCollectedSprite;

    [SerializeField]
    private Sprite diskCollectedSprite;

    [SerializeField]
    private Sprite defenseDestroyedSprite;

    [SerializeField]
    private MapParticlePool mapDotPool;

    double cLongitude = 440; //click object longitude
    double cLatitude = 246; //click object latitude
    public RawImage mapImage;

    private double cPosx;
    private double cPosy;
    private float posX;
    private float posY;

    void Start()
    {
        SmartfoxManager.instance.onTimerUpdation += UpdateMissionTime;
        SmartfoxManager.instance.onStopTime += OnStopTimeCallback;
        SmartfoxManager.onBasestationCommand += OnHeadsetTrackingEvent;
    }

    public void OnMapClicked()
    {
        // Each click flips the panel's active state.
        mapObject.SetActive(!mapObject.activeSelf);
    }

    public void OnTwitchClicked()
    {
        twitchChatObject.SetActive(!twitchChatObject.activeSelf);
    }

    private void OnDestroy()
    {
        // It needs the SmartfoxManager instance to exist.
        SmartfoxManager.instance.onTimerUpdation -= UpdateMissionTime;
        SmartfoxManager.instance.onStopTime -= OnStopTimeCallback;
        SmartfoxManager.onBasestationCommand -= OnHeadsetTrackingEvent;
    }

    public void OnStopTimeCallback(ISFSObject data)
    {
        int missionStatus = (int)data.GetInt("status");
        int missionTime = (int)data.GetInt("missionTime");
        int shieldScore = (int)data.GetInt("shieldScore");
        int defenceDestroy = (int)data.GetInt("defenceDes");
        int defenceCount = (int)data.GetInt("defenceCount");

        // Any status other than Completed is shown as a timeout failure.
        raceEndResults.status.text = missionStatus == (int)GameStatus.Completed ? "COMPLETED" : "FAILED - TIMEOUT";
        // 125 seconds gives 2 minutes and 5 seconds, shown as 2:05, because the seconds format
        // pads to two digits.
        int minutes = missionTime / 60;
        int seconds = missionTime % 60;
        raceEndResults.time.text = string.Format("{0:0}:{1:00}", minutes, seconds);
        raceEndResults.shieldScore.text = shieldScore.ToString() + "";
        // The attack score reads destroyed over total, for example 3/5.
        raceEndResults.attackScore.text = defenceDestroy.ToString() + "/" + defenceCount.ToString();

        // The panel is shown only after all its fields are filled.
        raceEndResults.gameObject.SetActive(true);
    }

    public void UpdateMissionTime(int missionTime)
    {
        int minutes = missionTime / 60;
        int seconds = missionTime % 60;
        timeText.text = string.Format("{0:0}:{1:00}",minutes,seconds);
    }

    public void OnHeadsetTrackingEvent(float pitch, float yaw, float roll)
    {
        // Unlike the pilot map, no user id is checked here: every event turns the arrow, laid flat
        // with the same 90° yaw offset.
        droneArrow.localRotation = Quaternion.Euler(90, yaw - 90, 0);
    }

}
