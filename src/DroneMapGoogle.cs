/*
 * Draws a top-down mission map: it downloads the room's map bounds and its satellite and terrain
 * images, places icons for mission objects, and moves up to three drone arrows from position
 * events, leaving a dot trail for the pilot's own drone. Start computes the degree-to-map scales
 * first, then subscribes to SmartfoxManager events and starts the download chain.
 * GetNotCollectedObjects sets the shared static center, then starts GetFlightPath, which replays
 * past positions through MoveObject. MoveObject only stores target positions, and Update eases the
 * arrows toward them each frame. Icons are kept by object id, so later collect or destroy calls
 * can swap their sprites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;

/// <summary>
/// Start registers this component with ButtonManager under the OnToggleMap id, and map-texture
/// choices sent through ButtonManager reach it via OnRemoteClick.
/// </summary>
public class DroneMapGoogle : MonoBehaviour, IRemoteButton
{
    [SerializeField]
    private Transform droneArrow;

    [SerializeField]
    private Transform droneArrow2;

    [SerializeField]
    private Transform droneArrow3;

    [SerializeField]
    private Transform iconParent;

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
    private Toggle mapToggle;

    private Material baseMapMaterial;

    [SerializeField]
    private MapParticlePool mapDotPool;

    [SerializeField]
    private MapParticlePool mapDotPool2;

    private float xIntercept;
    private float latitudeHeight = 100f;
    private float yIntercept;
    private float longitudeWidth = 100f;

    private double longOrigin = 2.47F;
    private double latOrigin = 1.68487F;

    private float xOffset;
    private float yOffset;
    /// <summary>
    /// Map units per degree, set in Start. xScale carries a minus sign, so with the
    /// center-minus-position form used below, points east of center get a positive x and points
    /// north get a negative y or z.
    /// </summary>
    private double xScale;
    private double yScale;
    public float scale = 1f;	//scale up or down the displayed map size (easy way to calibrate the map)

    private double cLongitude;
    private double cLatitude;

    private bool isRingDisplay = false;

    /// <summary>
    /// Midpoint of the downloaded map corners, filled in by GetNotCollectedObjects. Both stay 0
    /// until that request succeeds, so positions converted earlier are measured from latitude and
    /// longitude 0.
    /// </summary>
    public static float centerLatitude;
    public static float centerLongitude;

    private Vector3 point2 = Vector3.zero;
    /// <summary>
    /// -1 marks a free slot. MoveObject gives the first two other user ids it sees to the second
    /// and third arrows.
    /// </summary>
    private int point2UserID = -1;
    private Vector3 point3 = Vector3.zero;
    private int point3UserID = -1;

    /// <summary>
    /// Last own-drone fix that produced a dot. Because both start at 0, any first fix away from 0,0
    /// adds a dot.
    /// </summary>
    private double lastLatitude = 0;
    private double lastLongitude = 0;
    private int dotCount = 0;

    private Texture2D satellite;
    private Texture2D terrain;

    /// <summary>
    /// Icon renderers keyed by the mission object's id field, so the collect and destroy handlers
    /// can swap sprites.
    /// </summary>
    private Dictionary<int, SpriteRenderer> iconDict = new Dictionary<int, SpriteRenderer>();

    // Start is called before the first frame update
    void Start()
    {
        xOffset = longitudeWidth - xIntercept;
        yOffset = latitudeHeight - yIntercept;

        baseMapMaterial = GetComponent<MeshRenderer>().material;

        // Events are hooked only when a SmartfoxManager instance exists. Without one, the map
        // still loads and replays the stored path but gets no live positions or rotations.
        if (SmartfoxManager.instance != null)
        {
            SmartfoxManager.onBasestationRotation += TrackHeadset;
            SmartfoxManager.instance.onBasestationLocal += MoveObject;
            SmartfoxManager.instance.onTakeOff += OnTakeOff;
        }

        // The scales must be set before the coroutine and UpdateFromFlightObjects below, which
        // convert coordinates with them. With a 0.01-degree longitude span and scale 1, xScale =
        // -2.47 / 0.01 = -247, so a point 0.001 degree east of center lands at x = -0.001 × -247 =
        // 0.247. The min and max bounds must differ, or the division gives an infinite scale.
        xScale = (-longOrigin / (GameManager.maxLongitude - GameManager.minLongitude)) * scale;
        yScale = (latOrigin / (GameManager.maxLatitude - GameManager.minLatitude)) * scale;

        StartCoroutine(GetNotCollectedObjects());
        UpdateFromFlightObjects();

        ButtonManager.instance.RegisterButton((int)ButtonManager.ButtonId.OnToggleMap, this);
    }

    private void OnDisable()
    {
        SmartfoxManager.onBasestationRotation -= TrackHeadset;
        SmartfoxManager.instance.onBasestationLocal -= MoveObject;
        SmartfoxManager.instance.onTakeOff -= OnTakeOff;
    }

    IEnumerator GetNotCollectedObjects()
    {
        // Polls once a second until a room id is known, because the request URL needs it.
        while (GameManager.GS_room_Id == 0)
        {
            yield return new WaitForSeconds(1f);
        }

        // The appended timestamp makes each request URL distinct.
        string url = GameManager.GetApiUrl("Map", GameManager.GS_room_Id + "&t=" + System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
        WWW www = new WWW(url);
        yield return www;
        if (String.IsNullOrEmpty(www.error))
        {
            string jsonResult = www.text;
            JSONObject result = new JSONObject(jsonResult, -2, false, false);
            Debug.Log(jsonResult);
            Debug.Log("result  " + result["success"].n);

            // Only the first info entry is read.
            if ((int)result["success"].n == 1)
            {
                StartCoroutine(GetSatelliteImage(result["info"][0]["map_satellite_download_link"].str));
                StartCoroutine(GetMapImage(result["info"][0]["map_download_link"].str));

                // TryParse leaves 0 on a missing or malformed value, which would pull the center
                // toward 0.
                double.TryParse(result["info"][0]["top_left"]["longitude"].str, out cLongitude);
                double.TryParse(result["info"][0]["top_left"]["latitude"].str, out cLatitude);
                double rightLongitude = 0;
                double.TryParse(result["info"][0]["bottom_right"]["longitude"].str, out rightLongitude);
                double bottomLatitude = 0;
                double.TryParse(result["info"][0]["bottom_right"]["latitude"].str, out bottomLatitude);

                // The center is the midpoint of the top-left and bottom-right corners; for
                // example, longitudes 10.0 and 10.2 give 10.1.
                centerLongitude = (float)((rightLongitude + cLongitude) / 2);
                centerLatitude = (float)((bottomLatitude + cLatitude) / 2);

                // Started only after the center is set, because MoveObject measures the replayed
                // points from it.
                StartCoroutine(GetFlightPath());
            }
        }

    }

    /// <summary>
    /// Places icons for the selected mission's objects straight from GameManager data. Positions
    /// are measured from GameManager's center values, not from the downloaded center.
    /// </summary>
    private void UpdateFromFlightObjects()
    {
        JSONObject objectsJson = GameManager.selectedMission.missionObjects;
        if(objectsJson == null)
        {
            return;
        }

        for (int i = 0; i < objectsJson.Count; i++)
        {
            // Entries with objectID 0 get no icon.
            int objectID = (int)objectsJson[i]["objectID"].i;
            if (objectID == 0)
            {
                continue;
            }

            double lat = 0;
            double lon = 0;
            double alt = 0;
            double rot = 0;
            double.TryParse(objectsJson[i]["latitude"].str, out lat);
            double.TryParse(objectsJson[i]["longitude"].str, out lon);
            double.TryParse(objectsJson[i]["altitude"].str, out alt);
            double.TryParse(objectsJson[i]["rotation"].str, out rot);

            Debug.Log("lat " + lat.ToString() + " lon" + lon.ToString() + " alt" + alt.ToString());

            float posX = (float)((GameManager.CenterLongitude - lon) * xScale);
            float posY = (float)((GameManager.CenterLatitude - lat) * yScale);

            GameObject icon = null;
            // An oil tank matches none of the following chain, so it keeps this icon. Object types
            // not listed get no icon.
            if(objectID == (int)GameStateManager.ObjectTypes.OilTank)
            {
                icon = Instantiate(oilTankIconPrefab, iconParent, false);
            }
            if (objectID == (int)GameStateManager.ObjectTypes.Portal)
            {
                icon = Instantiate(portalIconPrefab, iconParent, false);
            }
            else if(objectID == (int)GameStateManager.ObjectTypes.FlameThrower || objectID == (int)GameStateManager.ObjectTypes.MissileLauncher)
            {
                icon = Instantiate(defenseIconPrefab, iconParent, false);
            }
            else if(objectID == (int)GameStateManager.ObjectTypes.chakram)
            {
                icon = Instantiate(diskIconPrefab, iconParent, false);
            }
            else if(objectID == (int)GameStateManager.ObjectTypes.Ring)
            {
                icon = Instantiate(ringIconPrefab, iconParent, false);
            }

            if(icon != null)
            {
                icon.transform.localPosition = new Vector3(posX, posY, 0);
                // Dictionary.Add throws on a repeated id, which would stop the loop before the
                // remaining objects.
                iconDict.Add((int)objectsJson[i]["id"].i, icon.GetComponent<SpriteRenderer>());
            }

        }
    }

    public void RingCollected(int id)
    {
        // An id that never got an icon is skipped.
        if(iconDict.ContainsKey(id) && iconDict[id] != null)
        {
            iconDict[id].sprite = ringCollectedSprite;
        }
    }

    public void DiskCollected(int id)
    {
        if(iconDict.ContainsKey(id) && iconDict[id] != null)
        {
            iconDict[id].sprite = diskCollectedSprite;
        }
    }

    public int defenceObjectsDestroyed = 0;
    public void DefenceObjectDestroyed(int id)
    {
        // The count rises on every call, even when the id has no icon.
        defenceObjectsDestroyed += 1;
        if (iconDict.ContainsKey(id) && iconDict[id] != null)
        {
            iconDict[id].sprite = defenseDestroyedSprite;
        }
    }

    /// <summary>
    /// Downloads an object list and, for each entry, places both a map icon and a world object
    /// under the cockpit's virtual origin. objectID 4, 3 and 5 select the oil-tank, portal and
    /// defense prefabs, and any other nonzero id gets the bunker prefabs.
    /// </summary>
    private IEnumerator GetMissions(string requestURL)
    {
        WWW www = new WWW(requestURL);
        yield return www;
        Debug.Log("mission " + requestURL);
        if (String.IsNullOrEmpty(www.error))
        {
            double lat = 0;
            double lon = 0;
            double alt = 0;
            double rot = 0;

            JSONObject result = new JSONObject(www.text, -2, false, false);

            for (int i = 0; i < result["objects"].Count; i++)
            {
                int objectID = (int)result["objects"][i]["objectID"].i;
                if (objectID == 0)
                {
                    continue;
                }

                double.TryParse(result["objects"][i]["latitude"].str, out lat);
                double.TryParse(result["objects"][i]["longitude"].str, out lon);
                double.TryParse(result["objects"][i]["altitude"].str, out alt);
                double.TryParse(result["objects"][i]["rotation"].str, out rot);

                Debug.Log("lat " + lat.ToString() + " lon" + lon.ToString() + " alt" + alt.ToString());

                double OriginalLong = centerLongitude - lon;
                float posX = (float)(OriginalLong * xScale);

                double originalLat = centerLatitude - lat;
                float posY = (float)(originalLat * yScale);

                GameObject icon = null;
                GameObject game = null;
                if (objectID == 4)
                {
                    icon = Instantiate(oilTankIconPrefab, iconParent, false);
                    game = Instantiate(oilTankPrefab, CockpitLoader.instance.virtualOrigin.transform, false);
                }
                else if (objectID == 3)
                {
                    icon = Instantiate(portalIconPrefab, iconParent, false);
                    game = Instantiate(portalPrefab, CockpitLoader.instance.virtualOrigin.transform, false);
                }
                else if (objectID == 5)
                {
                    icon = Instantiate(defenseIconPrefab, iconParent, false);
                    game = Instantiate(defensePrefab, CockpitLoader.instance.virtualOrigin.transform, false);
                }
                else
                {
                    icon = Instantiate(bunkerIconPrefab, iconParent, false);
                    game = Instantiate(bunkerPrefab, CockpitLoader.instance.virtualOrigin.transform, false);
                }

                icon.transform.localPosition = new Vector3(posX, posY, 0);

                // Longitude degrees shrink with latitude: at a center latitude of 60°, the cosine
                // is 0.5, so an east offset counts half as much as the same north offset. The same
                // constant then scales both axes. World x grows eastward like the icon x, while
                // world z grows northward, the reverse of the icon y.
                float longitudeMeterScale = Mathf.Cos(centerLatitude * Mathf.PI / 180);

                float objX = (float)((lon - centerLongitude) * longitudeMeterScale * 364173);
                float objY = (float)((lat - centerLatitude) * 364173);

                game.transform.localPosition = new Vector3(objX, (float)alt, objY);
                // Rotation is read as degrees about the vertical axis.
                game.transform.localEulerAngles = new Vector3(0, (float)rot, 0);

            }

        }
    }

    /// <summary>
    /// Replays the room's stored track through MoveObject under the pilot's own id. Each distinct
    /// point adds a dot, and the arrow ends at the last one.
    /// </summary>
    private IEnumerator GetFlightPath()
    {
        string requestURL = GameManager.GetApiUrl("FlightPath", "" + GameManager.GS_room_Id);
        WWW www = new WWW(requestURL);
        yield return www;
        if (String.IsNullOrEmpty(www.error))
        {
            string jsonResult = www.text;
            JSONObject result = new JSONObject(jsonResult, -2, false, false);
            Debug.Log(jsonResult);
            Debug.Log("result  " + result["success"].n);

            if ((int)result["success"].n == 1)
            {
                Debug.Log("data count" + result["data"].Count);

                for (int i = 0; i < result["data"].Count; i += 1)
                {
                    double longitude = 0;
                    double latitude = 0;
                    double.TryParse(result["data"][i]["longitude"].str, out longitude);
                    double.TryParse(result["data"][i]["latitude"].str, out latitude);

                    MoveObject(longitude, latitude, 0, GameManager.GS_room_Id);
                }
            }
        }
    }

    private IEnumerator GetMapImage(string requestURL)
    {
        WWW www = new WWW(requestURL);
        yield return www;
        if (String.IsNullOrEmpty(www.error))
        {
            // The terrain texture is only stored; ChangeMap applies it when the toggle is off.
            terrain = www.texture;

        }

    }

    private IEnumerator GetSatelliteImage(string requestURL)
    {

        WWW www = new WWW(requestURL);
        yield return www;
        if (String.IsNullOrEmpty(www.error))
        {
            // Satellite imagery becomes the texture as soon as it arrives and is also kept for
            // toggling. baseMapMaterial is set in Start before this coroutine begins.
            baseMapMaterial.mainTexture = www.texture;
            satellite = www.texture;
        }

    }

    /// <summary>
    /// Places one object the same way GetMissions does, but from float inputs. Id 2 gets the
    /// oil-tank icon with the cube prefab, and any other id gets the bunker icon and prefab.
    /// </summary>
    private void CreateObject(int id, float longitude, float latitude, float altitude, float rotation)
    {
        float posX = (float)((centerLongitude - longitude) * xScale);
        float posY = (float)((centerLatitude - latitude) * yScale);

        GameObject icon = null;
        GameObject game = null;
        if (id == 2)
        {
            icon = Instantiate(oilTankIconPrefab, iconParent, false);
            game = Instantiate(cubePrefab, CockpitLoader.instance.virtualOrigin.transform, false);
        }
        else
        {
            icon = Instantiate(bunkerIconPrefab, iconParent, false);
            game = Instantiate(bunkerPrefab, CockpitLoader.instance.virtualOrigin.transform, false);
        }

        icon.transform.localPosition = new Vector3(posX, posY, 0);

        float longitudeMeterScale = Mathf.Cos(centerLatitude * Mathf.PI / 180);

        float objX = (float)((longitude - centerLongitude) * longitudeMeterScale * 364173);
        float objY = (float)((latitude - centerLatitude) * 364173);

        game.transform.localPosition = new Vector3(objX, altitude, objY);
        game.transform.localEulerAngles = new Vector3(0, rotation, 0);
    }

    // Update is called once per frame
    private Vector3 DronePosition = Vector3.zero;
    void Update()
    {
        // Each frame the arrow covers 20% of the remaining distance, so it eases in and its speed
        // depends on frame rate; moving from 0 toward 10 it reads 2, then 3.6, then 4.88. Its
        // height is held at 0.
        droneArrow.localPosition = Vector3.Lerp(droneArrow.localPosition, new Vector3(DronePosition.x, 0, DronePosition.z), 0.2f);

        // The other arrows move only once a user id has claimed their slot.
        if (point2UserID != -1)
        {
            droneArrow2.localPosition = Vector3.Lerp(droneArrow2.localPosition, point2, 0.2f);
        }
        if (point3UserID != -1)
        {
            droneArrow3.localPosition = Vector3.Lerp(droneArrow3.localPosition, point3, 0.2f);
        }
    }

    public void MoveObject(double longitude, double latitude, double altitude, int userID)
    {
        // The pilot's own drone is identified by the room id.
        if (userID == GameManager.GS_room_Id)
        {
            DronePosition.x = (float)((centerLongitude - longitude) * xScale);
            DronePosition.z = (float)((centerLatitude - latitude) * yScale);

            // Only a changed fix adds a dot, so repeated identical positions do not use up the
            // pool.
            if (lastLatitude != latitude || lastLongitude != longitude )
            {
                lastLatitude = latitude;
                lastLongitude = longitude;
                mapDotPool.AddPos(new Vector3(DronePosition.x, 0, DronePosition.z));

                dotCount += 1;

            }
        }
        else if (userID == point2UserID)
        {
            point2.x = (float)((centerLongitude - longitude) * xScale);
            point2.z = (float)((centerLatitude - latitude) * yScale);
        }
        else if (userID == point3UserID)
        {
            point3.x = (float)((centerLongitude - longitude) * xScale);
            point3.z = (float)((centerLatitude - latitude) * yScale);
        }
        else if (point2UserID == -1)
        {
            point2UserID = userID;
        }
        else if(point3UserID == -1)
        {
            point3UserID = userID;
        }
    }

    public void TrackHeadset(float pitch, float yaw, float roll, int userID)
    {
        // Only the pilot's own drone (the arena id, as in MoveObject) turns the arrow. It lies flat
        // on the map, and the 90° yaw offset lines it up with the map's axes.
        if (userID == GameManager.GS_room_Id)
        {
            droneArrow.localRotation = Quaternion.Euler(90 , yaw - 90 , 0);
        }
    }

    public void OnTakeOff()
    {
        // Clears the dot trail at takeoff.
        mapDotPool.Refresh();
    }

    public void OnToggleMapClicked()
    {
        // A toggle that is on shows the satellite texture and is sent as MapOnTerrain.
        // OnRemoteClick maps that value back to on, so sender and receiver show the same texture.
        ChangeMap(mapToggle.isOn);
        

        ButtonManager.instance.SendButtonClicked((int)ButtonManager.ButtonId.OnToggleMap,
            mapToggle.isOn ? (int)ButtonManager.ButtonParamter.MapOnTerrain : (int)ButtonManager.ButtonParamter.MapOnSatelite);
    }

    /// <summary>
    /// If the chosen texture has not downloaded yet, the current one stays.
    /// </summary>
    private void ChangeMap(bool value)
    {
        if(value)
        {
            if(satellite != null)
            {
                baseMapMaterial.mainTexture = satellite;
            }
        }
        else
        {
            if (terrain != null)
            {
                baseMapMaterial.mainTexture = terrain;
            }
        }
    }

    public void OnRemoteClick(int paramter)
    {
        ChangeMap(paramter == (int)ButtonManager.ButtonParamter.MapOnTerrain);
        mapToggle.isOn = paramter == (int)ButtonManager.ButtonParamter.MapOnTerrain;
    }
}
