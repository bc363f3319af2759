using UnityEngine;

/// <summary>
/// The map of the current mission (GameManager.curMission), built by GameStateManager from the
/// REST "Map" reply: its corners and centre, the take-off point, the scale from degrees to map
/// units and the downloaded sky and ground images.
/// </summary>
public class MissionData
{
    /// <summary>
    /// The fixed size of the map in map units that the *_BR exchange rates and the drone path are
    /// scaled to; the *_TL rates use the size measured from the corners instead.
    /// </summary>
    public static float mapWidth;
    public static float mapHeight;

    public JSONObject mapData;

    public float center_lon;
    public float center_lat;

    public double topLeftLon;
    public double topLeftLat;
    public double bottomRightLon;
    public double bottomRightLat;

    public double takeoff_lat;
    public double takeoff_lon;

    // Map units per degree; X is negative because the map's longitude axis is flipped.
    public float exchangeRate_X_TL;
    public float exchangeRate_Y_TL;
    public float exchangeRate_X_BR;
    public float exchangeRate_Y_BR;

    public Texture img_sky;
    public Texture img_ground;
}
