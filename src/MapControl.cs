/*
 * Draws the mission minimap: a ground or sky background, icons for mission objects or tourism
 * places, an arrow for the local drone, and a trail of dots. Each icon is placed by turning
 * longitude and latitude into map units. Start runs Load and then subscribes to network and game
 * events, which move the arrow, restyle icons, switch maps and open the place panel. Load builds a
 * new "Root" container under objectsParent each time, so icons and dots all live under objectsRoot
 * and are thrown away together. Two dictionaries keyed by object id let later events find and
 * restyle the icons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MapControl : MonoBehaviour
{
    

    /// <summary>
    /// Icon Image for each mission object, keyed by the object's "id" field rather than its type.
    /// LoadMissionObjects fills it, Load clears it, and onCollect and OnDestroyEvent swap sprites
    /// through it.
    /// </summary>
    Dictionary<int, Image> mapMissionObjects = new Dictionary<int, Image>();
    /// <summary>
    /// Tourism place buttons keyed by place "id". It is emptied at the start of LoadTourismMap, not
    /// in Load.
    /// </summary>
    Dictionary<int, MapTourishItem> mapTourishItems = new Dictionary<int, MapTourishItem>();

    [SerializeField] RawImage mapImage;
    [SerializeField] GameObject displayObject;
    [SerializeField] RawImage displayImage;
    [SerializeField] Text displayText;
    [SerializeField] Text displayNumText;
    [SerializeField] Text displayHeaderText;
    [SerializeField] GameObject mapDotPrefab;
    [SerializeField] GameObject portalIconPrefab;
    [SerializeField] GameObject defenseIconPrefab;
    [SerializeField] GameObject diskIconPrefab;
    [SerializeField] GameObject ringIconPrefab;
    [SerializeField] RectTransform droneArrow;
    [SerializeField] Transform objectsParent;
    [SerializeField] GameObject tourismButtonPrefab;
    [SerializeField] Texture[] icons;
    [SerializeField] bool showPreviousFlightpath;

    [SerializeField] Sprite ringCollectedSprite;
    [SerializeField] Sprite diskCollectedSprite;
    [SerializeField] Sprite defenseDestroyedSprite;
    [SerializeField] GameObject takeoffIcon;
    [SerializeField] Transform objectsRoot;

    /// <summary>
    /// Target anchored position of the drone arrow in map units. Update eases the arrow toward it.
    /// </summary>
    float tmapPosX = 0;
    float tmapPosY = 0;

    /// <summary>
    /// Map position of the last trail dot. A new dot is placed only once the drone has moved far
    /// enough from this point.
    /// </summary>
    float mapDotLastTmapPosX=0;
    float mapDotLastTmapPosY=0;

    double lastLat;
    double lastLon;

    /// <summary>
    /// Set by the first OnMapPositionLoad call so that call seeds the last-dot position instead of
    /// drawing a line from (0,0).
    /// </summary>
    bool mapDotStarted;
    public static MapControl instance;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        

        // Load runs before the subscriptions below, whether or not SmartfoxManager exists.
        Load();

        
        // Every subscription, including those to Collectable, ARObject, GameStateManager and
        // MapSizeController, is made only when a SmartfoxManager instance exists.
        if (SmartfoxManager.instance != null)
        {
            SmartfoxManager.onBasestationRotation += onTmapPositionChange;
            SmartfoxManager.instance.onBasestationLocal += OnMapPositionUpdate;

            SmartfoxManager.instance.onTimeMap += onDronePlayerChange;
            SmartfoxManager.instance.onChangeMap += MapChanged ;
            SmartfoxManager.instance.onPlaceClose += DecriptionDataClosed;
            Collectable.OnRingCollected += onCollect;
            ARObject.OnARObjectDestroyed += OnDestroyEvent;
            GameStateManager.loadMap += Restart;
            GameStateManager.missionCompleteReload += OnGameFinishedEvent;
            MapSizeController.OnMapSizeChange += OnMapSizeChange;
        }
    }

    private void OnDestroy()
    {
        SmartfoxManager.onBasestationRotation -= onTmapPositionChange;
        SmartfoxManager.instance.onBasestationLocal -= OnMapPositionUpdate;

        SmartfoxManager.instance.onTimeMap -= onDronePlayerChange;
        SmartfoxManager.instance.onChangeMap -= MapChanged;
        SmartfoxManager.instance.onPlaceClose -= DecriptionDataClosed;
        Collectable.OnRingCollected -= onCollect;
        ARObject.OnARObjectDestroyed -= OnDestroyEvent;
        GameStateManager.loadMap -= Restart;
        GameStateManager.missionCompleteReload -= OnGameFinishedEvent;
        MapSizeController.OnMapSizeChange -= OnMapSizeChange;
    }

    private void OnGameFinishedEvent()
    {
        // Puts the ground image back when the mission completes, without rebuilding any icons.
        mapImage.texture = GameManager.curMission.img_ground;
    }

    void Restart()
    {
        Load();
    }

    // Update is called once per frame
    void Update()
    {
        // Each frame the arrow covers 20% of the remaining gap, so the speed depends on frame
        // rate. After 10 frames it has covered about 89% (1 - 0.8^10).
        droneArrow.anchoredPosition = Vector2.Lerp(droneArrow.anchoredPosition, new Vector2(tmapPosX, tmapPosY), 0.2f);
    }

    public void onTmapPositionChange(float _x, float _y, float _z ,int id)
    {
        // Only the pilot's own drone (the arena id, as in OnMapPositionUpdate) turns the arrow.
        // Turns a heading into a UI rotation of 90 - heading degrees: heading 0 gives 90, heading
        // 90 gives 0.
        if (id == GameManager.GS_room_Id)
        {
            droneArrow.localRotation = Quaternion.Euler(0, 0, 180 - (_y + 90));
        }
    }

    public void OnMapPositionUpdate(double _lon, double _lat, double _z ,int pid)
    {
        if (pid == GameManager.GS_room_Id)
        {
            // Longitude and latitude are measured from the map's top-left corner and scaled to map
            // units by the mission's top-left exchange rates.
            tmapPosX = (float)((GameManager.curMission.topLeftLon - _lon) * GameManager.curMission.exchangeRate_X_TL);
            tmapPosY = (float)((GameManager.curMission.topLeftLat - _lat) * GameManager.curMission.exchangeRate_Y_TL);
            // Squared distance from the last dot. Above 100 means more than 10 map units. For
            // example, from (0,0) to (6,8) gives exactly 100 and no dot, while (6,9) gives 117 and
            // places one.
            var dist = (tmapPosX - mapDotLastTmapPosX) * (tmapPosX - mapDotLastTmapPosX)
                + (tmapPosY - mapDotLastTmapPosY) * (tmapPosY - mapDotLastTmapPosY);
            if (dist > 100)
            {
                mapDotLastTmapPosX = tmapPosX;
                mapDotLastTmapPosY = tmapPosY;
                var d = Instantiate(mapDotPrefab, objectsRoot, false);
                d.GetComponent<RectTransform>().anchoredPosition = new Vector2(tmapPosX, tmapPosY);
            }
        }
    }

    /// <summary>
    /// Unlike OnMapPositionUpdate, fills the whole gap from the last dot to the new position with
    /// dots spaced 10 map units apart.
    /// </summary>
    public void OnMapPositionLoad(double _lon, double _lat, double _z, int pid)
    {
        if (pid == GameManager.GS_room_Id)
        {
            tmapPosX = (float)((GameManager.curMission.topLeftLon - _lon) * GameManager.curMission.exchangeRate_X_TL);
            tmapPosY = (float)((GameManager.curMission.topLeftLat - _lat) * GameManager.curMission.exchangeRate_Y_TL);

            if (mapDotStarted==false)
            {
                mapDotStarted = true;
                mapDotLastTmapPosX = tmapPosX;
                mapDotLastTmapPosY = tmapPosY;
            }
            Vector2 pos = new Vector2(tmapPosX, tmapPosY);
            Vector2 mapDotLastPos = new Vector2(mapDotLastTmapPosX, mapDotLastTmapPosY);
            var posdiff = new Vector2(tmapPosX - mapDotLastTmapPosX, tmapPosY - mapDotLastTmapPosY);

            Vector2 mapDotPos = new Vector2(mapDotLastTmapPosX, mapDotLastTmapPosY);

            float mapDotTime = 0;
            var distDiff = (mapDotLastPos - pos).magnitude;

            Debug.Log("Distance  " + distDiff.ToString());
            // Worked example: distDiff 35 gives d ≈ 0.286, so dots land at t ≈ 0.286, 0.571 and
            // 0.857 (10, 20 and 30 units along). The next step reaches 1.14 and breaks, so no dot
            // is placed at the new position itself.
            if (distDiff > 10)
            {
                var d = 10 / distDiff;
                Debug.Log("Distance  fac "+d.ToString());

                while (mapDotTime < 1)
                {
                    mapDotTime += d;
                    if (mapDotTime > 1)
                    {
                        break;
                    }
                    var gameObject = Instantiate(mapDotPrefab, objectsRoot, false);
                    gameObject.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(mapDotPos, pos, mapDotTime);   
                }
                // The last-dot position moves to the new point even though no dot was drawn there.
                // For moves of 10 units or less it stays put, so small steps add up until the gap
                // exceeds 10.
                mapDotLastTmapPosX = tmapPosX;
                mapDotLastTmapPosY = tmapPosY;
            }
        }
    }    

    /// <summary>
    /// Handles a selection received over the network. It raises the static event and shows the
    /// panel but does not send the command again, unlike FindObject.
    /// </summary>
    public void onDronePlayerChange(int playerID)
    {
        onDronePlayerChangeEvent.Invoke(playerID);
        DecriptionDataChanged(playerID);
    }

    /// <summary>
    /// Shows the detail panel for a place id; the id must be a key of mapTourishItems, else the
    /// lookups throw. A previously selected id that is not a key is skipped.
    /// </summary>
    public void DecriptionDataChanged(int droneId)
    {
        if (displayObject != null)
        {
            displayObject.SetActive(true);
        }
        if (displayImage != null)
        {
            displayImage.gameObject.SetActive(true);
            displayImage.texture = mapTourishItems[droneId].imageTexture;
            displayText.text = mapTourishItems[droneId].description;
        }

        if (displayNumText != null)
        {
            displayNumText.text = droneId.ToString();
        }
        if (displayHeaderText != null)
        {
            displayHeaderText.text = mapTourishItems[droneId].placeName;
        }
        // The first selection tries to deselect id 1, because currentSelectedTouristId starts at
        // 1.
        if (mapTourishItems.TryGetValue(currentSelectedTouristId, out var previous)) previous.ClickButton(false);
        mapTourishItems[droneId].ClickButton(true);
        currentSelectedTouristId = droneId;
    }

    /// <summary>
    /// Reacts to a close received from the network, so it only hides the panel. CloseDiplayImage is
    /// the local close and also sends the close.
    /// </summary>
    public void DecriptionDataClosed()
    {
        if (displayObject != null)
        {
            displayObject.SetActive(false);
        }
    }

    public void CloseDiplayImage()
    {
        if (displayObject != null)
        {
            displayObject.SetActive(false);
        }
        SmartfoxManager.instance.sendPlaceClose();
    }

    public void FindObject(int droneId)
    {
        // Selection is ignored while the site is ignited. Otherwise the place is shown locally
        // first and then sent to the other clients.
        if(GameStateManager.iSSiteIgnited)
        {
            return;
        }
        onDronePlayerChangeEvent.Invoke(droneId);
        DecriptionDataChanged(droneId);
        SmartfoxManager.instance.SendTimeMapCommand(droneId);
    }

    public void Load()
    {
        if (GameManager.curMission.img_ground != null)
        {
            mapImage.texture = GameManager.curMission.img_ground;
        }
        
        // The old root is destroyed before the new one is made, so the loaders below place icons
        // only under the new root. Unity's Destroy takes effect at the end of the frame.
        if (objectsRoot != null)
        {
            Destroy(objectsRoot.gameObject);
        }
        // Cleared so ids can be added again, since Dictionary.Add throws on a duplicate key.
        mapMissionObjects.Clear();    
        // The new root copies the parent's size and gets an identity local transform, so anchored
        // positions line up with the map image.
        objectsRoot = new GameObject("Root").AddComponent<RectTransform>();
        objectsRoot.SetParent(objectsParent);
        objectsRoot.localScale = Vector3.one;
        objectsRoot.GetComponent<RectTransform>().localPosition = Vector3.zero;
        objectsRoot.GetComponent<RectTransform>().localRotation = Quaternion.identity;
        objectsRoot.GetComponent<RectTransform>().sizeDelta = objectsParent.GetComponent<RectTransform>().sizeDelta;
        // Mode "3" loads tourism places, "1" and "9" load no objects, and any other mode loads
        // mission objects.
        switch (GameStateManager.gameMode)
        {
            case "3":
                LoadTourismMap();
                break;
            case "1":
                break;
            case "9":
                break;
            default:
                LoadMissionObjects();
                break;
        }

        objectsRoot.gameObject.AddComponent<DisableInteractionObserver>();
        if (showPreviousFlightpath)
        {
            StartCoroutine(GetPreviousFlightLogs());
        }
        AddTakeOffLocation();
    }

    /// <summary>
    /// Places the takeoff icon with the same longitude and latitude conversion as the drone.
    /// Nothing is placed when takeoffIcon is unset.
    /// </summary>
    void AddTakeOffLocation()
    {
        if (takeoffIcon != null)
        {
            var g = Instantiate(takeoffIcon, objectsRoot, false);
            var startLat = GameManager.curMission.takeoff_lat;
            var startLon = GameManager.curMission.takeoff_lon;
            float tmapPosXs = (float)((GameManager.curMission.topLeftLon - startLon) * GameManager.curMission.exchangeRate_X_TL);
            float tmapPosYs = (float)((GameManager.curMission.topLeftLat - startLat) * GameManager.curMission.exchangeRate_Y_TL);
            g.GetComponent<RectTransform>().anchoredPosition = new Vector2(tmapPosXs, tmapPosYs);
        }
    }

    /// <summary>
    /// Creates an icon for each object whose objectID is nonzero and matches one of the handled
    /// types; other types get no icon and no dictionary entry. It reads droneMissionState so
    /// destroyed defenses and collected rings start with their spent sprites.
    /// </summary>
    public void LoadMissionObjects()
    {
        JSONObject jSONArray = GameManager.realMissionData["objects"];

        var ms = GameStateManager.instace.droneMissionState;

        if (DebugText.instance != null)
        {
            DebugText.instance.AddText("objects Loading");
        }

        for (int i = 0; i < jSONArray.Count; i++)
        {
            // "objectID" is the object's type, while "id" identifies this particular object and
            // keys the dictionary.
            int objectId = (int)jSONArray[i]["objectID"].n;
            if (DebugText.instance != null)
            {
                DebugText.instance.AddText("objectid:" + objectId.ToString());
            }
            if (objectId != 0)
            {
                double lattitude = 0;
                double longitude = 0;

                double alt = 0;
                double rotAngle = 0;

                // double.TryParse sets the value to 0 when a string fails to parse, so such an
                // object lands at longitude 0 or latitude 0.
                double.TryParse(jSONArray[i]["latitude"].str, out lattitude);
                double.TryParse(jSONArray[i]["longitude"].str, out longitude);
                double.TryParse(jSONArray[i]["altitude"].str, out alt);
                double.TryParse(jSONArray[i]["rotation"].str, out rotAngle);
                Debug.Log("lat " + lattitude.ToString() + " lon" + longitude.ToString() + " alt" + alt.ToString());
                GameObject gameObject = null;
                if (objectId == (int)GameStateManager.ObjectTypes.Portal)
                {
                    gameObject = Instantiate(portalIconPrefab, objectsRoot, false);
                }
                else if (objectId == (int)GameStateManager.ObjectTypes.FlameThrower || objectId == (int)GameStateManager.ObjectTypes.MissileLauncher)
                {
                    gameObject = Instantiate(defenseIconPrefab, objectsRoot, false);
                    if(ms.destroyedARObjectIds.Contains((int)jSONArray[i]["id"].n))
                    {
                        gameObject.GetComponent<Image>().sprite = defenseDestroyedSprite;
                    }

                }
                else if (objectId == (int)GameStateManager.ObjectTypes.chakram)
                {
                    // Disk icons always start in their uncollected look here; only onCollect
                    // changes them.
                    gameObject = Instantiate(diskIconPrefab, objectsRoot, false);
                    
                }
                else if (objectId == (int)GameStateManager.ObjectTypes.Ring)
                {
                    gameObject = Instantiate(ringIconPrefab, objectsRoot, false);
                    // If the sequence fails to parse it becomes 0, so the ring shows as collected
                    // whenever ringsCollected is 0 or more.
                    int sequence = -1;
                    int.TryParse(jSONArray[i]["sequence"].str, out sequence);
                    if (sequence <= ms.ringsCollected)
                    {
                        gameObject.GetComponent<Image>().sprite = ringCollectedSprite;
                    }    
                }

                if (gameObject != null)
                {
                    // These locals hide the arrow fields of the same name, so placing icons does
                    // not move the arrow.
                    float tmapPosX = (float)((GameManager.curMission.topLeftLon - longitude) * GameManager.curMission.exchangeRate_X_TL);
                    float tmapPosY = (float)((GameManager.curMission.topLeftLat - lattitude) * GameManager.curMission.exchangeRate_Y_TL);
                    gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(tmapPosX, tmapPosY);
                    // Add throws if two objects share the same "id".
                    mapMissionObjects.Add((int)jSONArray[i]["id"].n, gameObject.GetComponent<Image>()) ;
                }

                if (DebugText.instance != null)
                {
                    DebugText.instance.AddText("loaded :" + objectId.ToString());
                }
            }
        }
    }

    public void LoadTourismMap()
    {
        // The countdown is read before the null check on "objects", so it is set even when there
        // are no places.
        GameManager.audienceTimeCountDown = GameManager.realMissionData["audienceCountDown"].n;
        Debug.Log("audienceCountDown " + GameManager.audienceTimeCountDown.ToString());
        JSONObject jSONArray = GameManager.realMissionData["objects"];
        AddTakeOffLocation();
        if (jSONArray == null)
        {
            return;
        }
        mapTourishItems.Clear();
        for (int i = 0; i < jSONArray.Count; i++)
        {
            int objectId = (int)jSONArray[i]["objectID"].n;
            var placeId = (int)jSONArray[i]["id"].n;
            if (objectId != 0)
            {
                double lat = 0;
                double lon = 0;

                double alt = 0;
                double rotAngle = 0;

                double.TryParse(jSONArray[i]["latitude"].str, out lat);
                double.TryParse(jSONArray[i]["longitude"].str, out lon);
                double.TryParse(jSONArray[i]["altitude"].str, out alt);
                double.TryParse(jSONArray[i]["rotation"].str, out rotAngle);

                string pName = jSONArray[i]["place_name"].str;
                string desc = jSONArray[i]["place_description"].str;
                string imageUrl = jSONArray[i]["place_image"].str;

                Debug.Log("lat " + lat.ToString() + " lon" + lon.ToString() + " alt" + alt.ToString());
                var dotButton = Instantiate(tourismButtonPrefab, objectsRoot, false);
                var t = dotButton.GetComponent<MapTourishItem>();
                // Random.Range with ints excludes the maximum, so any icon can be picked. The
                // icons array must not be empty.
                t.locationImage.texture = icons[UnityEngine.Random.Range(0, icons.Length)];
                t.Load(placeId.ToString(), imageUrl);
                t.description = desc;
                t.placeName = pName;
                mapTourishItems.Add(placeId, t);
                // placeId is declared inside the loop, so each listener captures its own place id.
                t.mapButton.onClick.AddListener(delegate { FindObject(placeId); });
                float tmapPosX = (float)((GameManager.curMission.topLeftLon - lon) * GameManager.curMission.exchangeRate_X_TL);
                float tmapPosY = (float)((GameManager.curMission.topLeftLat - lat) * GameManager.curMission.exchangeRate_Y_TL);
                dotButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(tmapPosX, tmapPosY);
            }
        }
    }

    IEnumerator LoadImage(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        // If the download fails, the current map texture is kept.
        if (string.IsNullOrEmpty(www.error))
        {
            mapImage.texture = www.texture;
        }
    }

    /// <summary>
    /// Type 0 gets the disk sprite and any other type the ring sprite. The collectable's objectId
    /// must be a key of mapMissionObjects, or the indexer throws.
    /// </summary>
    public void onCollect(Collectable collectable)
    {
        if (collectable.type == 0 && mapMissionObjects[collectable.objectId]!=null)
        {
            mapMissionObjects[(collectable.objectId)].sprite = diskCollectedSprite;
        }
        else if (mapMissionObjects[(collectable.objectId)] != null)
        {
            mapMissionObjects[(collectable.objectId)].sprite = ringCollectedSprite;
        }
    }

    public void OnDestroyEvent(int objectId)
    {
        if (mapMissionObjects[(objectId)] != null)
        {
            mapMissionObjects[(objectId)].sprite = defenseDestroyedSprite;
        }
    }

    /// <summary>
    /// The map doubles in scale when enlarged, so icons are halved to about their usual on-screen
    /// size. Trail dots and the takeoff icon are not rescaled.
    /// </summary>
    void OnMapSizeChange(bool buttonOn)
    {
        var size = Vector3.one;
        if (buttonOn)
        {
            size = new Vector3(0.5f, 0.5f, 0.5f);
        }
        foreach (var o in mapMissionObjects.Values)
        {
            o.transform.localScale = size;
        }
        foreach (var o in mapTourishItems.Values)
        {
            o.transform.localScale = size;
        }
    }
    

    int currentSelectedTouristId = 1;

    /// <summary>
    /// Starts with an empty delegate so Invoke works even with no subscribers.
    /// </summary>
    public static event System.Action<int> onDronePlayerChangeEvent = delegate { };
    /// <summary>
    /// Starts true, matching the ground image that Load sets.
    /// </summary>
    bool isOnTourismMap = true;

    void MapChanged(Sfs2X.Entities.Data.ISFSObject _sFSObject)
    {
        // A "mapid" of 1 means the ground map with icons. The received value is applied as is and
        // not sent again.
        var islandMapIsOn = _sFSObject.GetInt("mapid") == 1;
        isOnTourismMap = islandMapIsOn;
        ChangeMapUI();
    }
    
    public void ChangeMap()
    {
        if(GameStateManager.iSSiteIgnited)
        {
            return;
        }
        SoundManager.instance.PlayButtonClick();
        // The absolute new value is sent, so receivers set it rather than toggle, and clients that
        // fall out of step are brought back in line.
        isOnTourismMap = !isOnTourismMap;
        var sendObj = new Sfs2X.Entities.Data.SFSObject();
        sendObj.PutInt("mapid", isOnTourismMap ? 1 : 0);
        SmartfoxManager.instance.sfs.Send(new Sfs2X.Requests.PublicMessageRequest("changeMap", sendObj));
        ChangeMapUI();
    }

    void ChangeMapUI()
    {
        // The ground map shows objectsRoot; the sky map hides all of it, dots included. A missing
        // texture keeps the current image.
        if (isOnTourismMap)
        {
            if (GameManager.curMission.img_ground != null)
            {
                mapImage.texture = GameManager.curMission.img_ground;
            }
            objectsRoot.gameObject.SetActive(true);
        }
        else
        {
            if (GameManager.curMission.img_sky != null)
            {
                mapImage.texture = GameManager.curMission.img_sky;
            }
            objectsRoot.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Fetches past positions for this room, passcode and mission, then replays each through
    /// OnMapPositionUpdate. The same 10-unit rule then draws the old trail and leaves the arrow
    /// target at the last point. Nothing happens on an error or when "success" is not 1.
    /// </summary>
    IEnumerator GetPreviousFlightLogs()
    {
        var url = GameManager.GetApiUrl("FlightPath", GameManager.GS_room_Id.ToString() 
            + "&code=" + GameManager.currentPasscode.ToString() 
            + "&missionId=" + GameManager.selectedMission.missionId.ToString() + "&levelId=1");

        var www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            var receivedData = new JSONObject(www.text);

            if ((int)receivedData["success"].i == 1)
            {
                Debug.Log("data count" + receivedData["data"].Count);
                for (int i = 0; i < receivedData["data"].Count; i++)
                {
                    double lon = 0;
                    
                    double lat = 0;

                    double.TryParse(receivedData["data"][i]["longitude"].str, out lon);
                    double.TryParse(receivedData["data"][i]["latitude"].str, out lat);
                    OnMapPositionUpdate(lon, lat, 0, GameManager.GS_room_Id);
                }
            }
        }
    }
}
