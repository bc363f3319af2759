/*
 * Start subscribes to SmartfoxManager's rotation, speed and altitude events when an instance
 * exists, and to the unit-change event in any case. Rotation sets a target that Update eases the
 * dial toward. Speed and altitude are converted according to GameManager.isMetric as they are
 * shown, and display as truncated whole numbers. Start also hands the panel's object to
 * PerformenceTest.leftPanel.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Heading dial, speed and altitude readouts with unit labels that follow GameManager.isMetric.
/// </summary>
public class UILeftPanel : MonoBehaviour
{
    [SerializeField] Transform yawCircle;
    [SerializeField] Text speedText;
    [SerializeField] Text AltitudeText;

    [SerializeField] Text speedUnits;
    [SerializeField] Text AltitudeUnits;

    /// <summary>
    /// Update slerps 20% of the remaining way toward this each frame, so the dial settles over
    /// several frames instead of jumping.
    /// </summary>
    private Quaternion targetYaw = Quaternion.identity;

    // Start is called before the first frame update
    void Start()
    {
        if (SmartfoxManager.instance != null)
        {
            SmartfoxManager.onBasestationRotation += OnTelemetryUpdated;
            SmartfoxManager.onDroneCommandLocal += OnSpeedUpdated;
            SmartfoxManager.instance.onDroneAltitude += OnDroneAltitude;
        }
        SmartfoxManager.unitChangeCompleteEvent += OnUnitAction;
        PerformenceTest.leftPanel = gameObject;
    }

    private void OnDestroy()
    {
        // The guard matters because onDroneAltitude is reached through the instance and would
        // throw without one.
        if (SmartfoxManager.instance != null)
        {
            SmartfoxManager.onBasestationRotation -= OnTelemetryUpdated;
            SmartfoxManager.onDroneCommandLocal -= OnSpeedUpdated;
            SmartfoxManager.instance.onDroneAltitude -= OnDroneAltitude;
        }
        SmartfoxManager.unitChangeCompleteEvent -= OnUnitAction;
    }

    void OnUnitAction()
    {
        if(GameManager.isMetric)
        {
            speedUnits.text = "km/hr";
            AltitudeUnits.text = "meters";
        }
        else
        {
            speedUnits.text = "miles/hr";
            AltitudeUnits.text = "feet";
        }
    }

    void OnEnable()
    {
        // Sets the labels on each enable, so they are right even before Start subscribes to unit
        // changes.
        OnUnitAction();
    }

    // Update is called once per frame
    void Update()
    {
        yawCircle.localRotation = Quaternion.Slerp(yawCircle.localRotation, targetYaw, 0.2f);
    }

    public void OnTelemetryUpdated(float heading, float yaw, float pitch, int statusCode)
    {
        targetYaw = Quaternion.Euler(0, 0, yaw);
    } 
    
    public void OnSpeedUpdated(float speed, int statusCode)
    {
        if(GameManager.isMetric)
        {
            // Speed arrives in miles per hour and becomes km/h, e.g. 50 gives 80.467, shown as 80.
            speed *= 1.60934f;
        }
        speedText.text = ((int)speed).ToString();
    }

    public void OnDroneAltitude(float altitude) 
    {
        if (GameManager.isMetric)
        {
            // Altitude arrives in feet, e.g. 100 gives 30.48, shown as 30; the int cast truncates
            // toward zero for negative values too.
            altitude *= 0.3048f;
        }
        AltitudeText.text = ((int)altitude).ToString();
    }
}
