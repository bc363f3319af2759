using UnityEngine;

/// <summary>
/// The flight zone of the scene, set on the scene's object: its centre and the factors that turn
/// an offset in degrees from the centre into scene units (xFactor/yFactor) and into mini-map units
/// (xMapFactor/yMapFactor). instance is null when the scene has no flight zone.
/// </summary>
public class FlightzoneManager : MonoBehaviour
{
    public static FlightzoneManager instance;

    public FlightzoneData flightzoneData = new FlightzoneData();

    void Awake()
    {
        instance = this;
    }
}

[System.Serializable]
public class FlightzoneData
{
    public double centerLongitude;
    public double centerLatitude;
    public double xFactor;
    public double yFactor;
    public double xMapFactor;
    public double yMapFactor;
}
