using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Declares the GPS location event with a no-op default, so raising it needs no null check.
/// </summary>
public class MobileGroundUnits : MonoBehaviour
{
    
    public static event Action<double, double,float> GpsLocationChanged = delegate {};

    [SerializeField]
    private Image gpsImage;

    private bool showGps;
    

}
