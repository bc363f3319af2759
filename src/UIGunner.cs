/*
 * Updates a drone gunner's heads-up panel from SmartfoxManager events: heading dial, speed and
 * altitude readouts, battery fill and Wi-Fi strength icon. Start subscribes only if
 * SmartfoxManager.instance exists. OnDestroy unsubscribes the static events in any case, and it
 * guards only the altitude event, which belongs to the instance. OnEnable sets the unit labels
 * from GameManager.isMetric each time the panel is enabled, and the incoming numbers are shown as
 * received, without conversion.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGunner : MonoBehaviour
{
    [Header("Left panel")]
    [SerializeField]
    private Transform yawCircle;
    [SerializeField]
    private Text speedText;
    [SerializeField]
    private Text AltitudeText;

    [SerializeField]
    private Text speedUnits;
    [SerializeField]
    private Text AltitudeUnits;

    [Header("Left Lower")]

    [SerializeField]
    private Image battery;
    [SerializeField]
    private Image wifiSignal;
    /// <summary>
    /// Ordered from strongest to weakest signal, matching the indexes used in UpdateWifi.
    /// </summary>
    [SerializeField]
    private Sprite[] wifiSprites;
    void Start()
    {
        if (SmartfoxManager.instance != null)
        {
            SmartfoxManager.onBasestationRotation += UpdatePosition;
            SmartfoxManager.onDroneCommandLocal += UpdateSpeed;
            SmartfoxManager.instance.onDroneAltitude += UpdateAltitude;
            SmartfoxManager.droneBattery += UpdateBattery;
            SmartfoxManager.rssiBattery += UpdateWifi;
        }
    }

    void OnDestroy()
    {
        SmartfoxManager.onBasestationRotation -= UpdatePosition;
        SmartfoxManager.onDroneCommandLocal -= UpdateSpeed;
        if (SmartfoxManager.instance != null)
            SmartfoxManager.instance.onDroneAltitude -= UpdateAltitude;
        SmartfoxManager.droneBattery -= UpdateBattery;
        SmartfoxManager.rssiBattery -= UpdateWifi;
    }

    private void OnEnable()
    {
        if (GameManager.isMetric)
        {
            speedUnits.text = "km/hr";
            AltitudeUnits.text = "meters";
        }
        else{
            speedUnits.text = "miles/hr";
            AltitudeUnits.text = "feet";
        }
    }

    public void UpdatePosition(float tilt, float heading, float roll, int ID)
    {
        // The dial turns on its Z axis by the heading.
        yawCircle.localRotation = Quaternion.Euler(0, 0, heading);
    }

    public void UpdateSpeed(float speed, int ID)
    {
        // Two decimals: 7.5 shows as "7.50".
        speedText.text = string.Format("{0:0.00}", speed);
    }

    public void UpdateAltitude(float alt)
    {
        AltitudeText.text = string.Format("{0:0.00}", alt);
    }

    public void UpdateBattery(int battery, int ID)
    {
        // Battery arrives as a percent: 75 gives a fill of 0.75.
        this.battery.fillAmount = battery*0.01f;
    }

    public void UpdateWifi(int signal, int ID)
    {
        // Signal is a percent, with the tiers BatteryWifi uses: above 80 uses sprite 0, above 40
        // sprite 1, above 10 sprite 2, else sprite 3. wifiSprites needs at least four entries.
        if(signal > 80)
        {
            wifiSignal.sprite = wifiSprites[0];
        }else if(signal > 40)
        {
            wifiSignal.sprite = wifiSprites[1];
        }
        else if (signal > 10)
        {
            wifiSignal.sprite = wifiSprites[2];
        }
        else
        {
            wifiSignal.sprite = wifiSprites[3];
        }
    }
}
