using UnityEngine;

/// <summary>
/// The map origin of the scene and how geo positions become scene units, set on the scene's
/// object: with isUsingRatio a position is (origin - point) * ratio per axis, otherwise the
/// equirectangular 364173 units per degree around the origin. Also names the course and room whose
/// markers are loaded. Instance is null until the object has woken.
/// </summary>
public class MapLocationOptions : MonoBehaviour
{
    public static MapLocationOptions Instance;

    public double latitude;
    public double longitude;
    public float altitude;

    public bool isUsingRatio;
    public double latitudeRatio;
    public double longitudeRatio;

    public int courseId;
    public int sfsRoomId;
    public string roomName;

    void Awake()
    {
        Instance = this;
    }
}
