using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reads this device's GPS and raises the GPS location event on each new fix, with the compass heading.
/// The event has a no-op default, so raising it needs no null check.
/// </summary>
public class MobileGroundUnits : MonoBehaviour
{
    
    public static event Action<double, double,float> GpsLocationChanged = delegate {};

    [SerializeField]
    private Image gpsImage;

    private bool showGps;
    
    private double lastTimestamp;

    void Start()
    {
        Input.location.Start();
        Input.compass.enabled = true;
    }

    void Update()
    {
        LocationInfo fix = Input.location.lastData;
        if (Input.location.status == LocationServiceStatus.Running && fix.timestamp != lastTimestamp)
        {
            lastTimestamp = fix.timestamp;
            GpsLocationChanged(fix.longitude, fix.latitude, Input.compass.trueHeading);
        }
    }
}
