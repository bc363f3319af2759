/*
 * Runs the control-room view: centers a Mapbox map on the sector, lists ground cameras from
 * CameraListInfo and drone rooms announced by the server, and keeps each room's list row, 2D map
 * marker and 3D marker current as telemetry events arrive. Every row gets a serial number from
 * buttonSN; _listItems maps that serial to its row, _roomMarkers maps a room id to its
 * ControlRoomMarker, and _missionMarkers maps a camera's serial to its info. Clicking a row raises
 * the static selection events. Telemetry for unknown rooms is dropped, and each update to the
 * selected drone raises updatedroneInfoEvent.
 */
using Mapbox.Unity.Map;
using Mapbox.Utils;
using Sfs2X;
using Sfs2X.Entities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;


/// <summary>
/// State for one drone room: values from its announcement message, the latest telemetry, and the
/// list row, map marker, mission line and 3D marker created for it.
/// </summary>
public class ControlRoomMarker
{
    /// <summary>
    /// Serial number of the room's list row, used as its key in _listItems and to tell whether its
    /// row is the selected one.
    /// </summary>
    public int num;
    public int roomId;
    public string fName;
    public string url;

    public int la;

    public int lo;
    public int userId;
    public float positionHeading;
    public ESType type;
    /// <summary>
    /// The kind of device the room's stream comes from (drone, gimbal or camera). The
    /// "droneconnect" message does not carry it, so rooms stay DRONE unless set elsewhere.
    /// </summary>
    public DeviceChannel componentType;
    /// <summary>
    /// The "s" tag from the announcement; a room is created only when it is 1.
    /// </summary>
    public int state;
    public bool isVisualNavigator = false;
    public int missionNumber;
    public int battery;
    /// <summary>
    /// Last "rssi" value reported for the room, in percent.
    /// </summary>
    public int SignalStrength;
    public float altitude;
    /// <summary>
    /// Starts at 100 when the room is created and is replaced by each speed event.
    /// </summary>
    public int speed;
    public float heading;
    public ControlListItem listItem;
    /// <summary>
    /// Placed at the sector center and hidden when created, then shown by the first position
    /// update.
    /// </summary>
    public DroneMarker mapMarker;
    /// <summary>
    /// Line through the current scan mission's points, or null when none has loaded.
    /// </summary>
    public MapLine missionMarker;
    public JSONObject missionInfo;
    /// <summary>
    /// 3D marker, hidden while this room is the selected drone and shown again when another row is
    /// picked.
    /// </summary>
    public DroneMarker3D vps;
}

/// <summary>
/// Carries one camera entry from CameraListInfo to listeners of selectMissionEvent.
/// </summary>
public class MissionInfo
{
    public JSONObject info;
}


public class ControlRoomManager : MonoBehaviour
{
    public static ControlRoomManager instance;

    /// <summary>
    /// Sector name, map center and zoom used by Start and cud.
    /// </summary>
    public static string sectorName;
    public static double centerLat;
    public static double centerLon;
    public static int zoomLevel;

    public static double topleftLat;
    public static double topleftLon;
    public static double bottomrightLat;
    public static double bottomrightLon;

    /// <summary>
    /// Array of camera entries whose name, latitude, longitude, heading and type fields are read as
    /// strings; LoadCameras reads it during Start.
    /// </summary>
    public static JSONObject CameraListInfo;

    [SerializeField]
    private AbstractMap _mapManager;
    [SerializeField]
    private Transform controlListRoot;
    [SerializeField]
    GameObject listItemPrefab;

    [SerializeField]
    private MapMarkersMapbox markerManager;

    [SerializeField]
    private Sprite droneInFlight, droneInWaiting, droneOnGround, flag,takeOver, cameraIcon2d, cameraIcon360;

    /// <summary>
    /// Each event starts with an empty handler, so Invoke works with no subscribers.
    /// </summary>
    public static event Action<ControlRoomMarker> selectDroneEvent = delegate { };
    public static event Action<ControlRoomMarker> updatedroneInfoEvent = delegate { };
    public static event Action<MissionInfo> selectMissionEvent = delegate { };
    public static event Action missionUpdatedEvent = delegate { };

    [SerializeField]
    TMP_Text sectorNameText;

    /// <summary>
    /// Incremented before each new row, so the first row is 1; serials of removed rooms are not
    /// reused.
    /// </summary>
    private int buttonSN = 0;

    /// <summary>
    /// Serial of the highlighted row, or -1 when none is.
    /// </summary>
    private int currentSelectedButton = -1;
    /// <summary>
    /// Room id of the selected drone; -1 when nothing or a camera is selected.
    /// </summary>
    public static int selectedDrone = -1;

    private Dictionary<int, ControlRoomMarker> _roomMarkers = new Dictionary<int, ControlRoomMarker>();
    private Dictionary<int, MissionInfo> _missionMarkers = new Dictionary<int, MissionInfo>();
    public Dictionary<int, ControlRoomMarker> roomMarkers { get { return _roomMarkers ; }
       set { _roomMarkers = value; }
    }

    private Dictionary<int, ControlListItem> _listItems = new Dictionary<int, ControlListItem>();

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The RoomInfo built here becomes GameManager.masterPilotRoom, snapped to the sector center;
    /// the map takes (latitude, longitude), the Vector2d order used throughout this class.
    /// </summary>
    void Start()
    {
        RoomInfo mapInfo = new RoomInfo();
        GameManager.masterPilotRoom = mapInfo;
        mapInfo.SnapToLongLatDegree = centerLon;
        mapInfo.SnapToLatDegree = centerLat;
        Vector2d location = new Vector2d(centerLat, centerLon);
        _mapManager.InitializeWithRetainConfig(location, zoomLevel);
       
        TSfsManager.OnStreamAdd += DroneRoomUpdate;
        SmartfoxManager.instance.onBasestationLocal += VehiclePositionUpdate;
        TSfsManager.OnStreamStartStatus += VehicleStatusUpdateOK;
        TSfsManager.OnMultiMissionStatus += VehicleStatusUpdateMission;
        TSfsManager.OnMultiAutopilotStatus += VehicleStatusUpdateAutoMode;
        SmartfoxManager.droneBattery += VehicleBatteryUpdate;
        SmartfoxManager.rssiBattery += VehicleSignalUpdate;
        SmartfoxManager.speedUpdateEvent += VehicleStatusTelemetry;
        SmartfoxManager.altitudeUpdateEvent += VehicleAltitudeUpdate;
        SmartfoxManager.onBasestationRotation += cup;
        TSfsManager.OnStartScanMission += cuq;
        LoadCameras();
        sectorNameText.text = sectorName;

    }

    /// <summary>
    /// Removes exactly the handlers Start added; left in place, the static events would keep
    /// calling this destroyed manager.
    /// </summary>
    void OnDestroy()
    {
        TSfsManager.OnStreamAdd -= DroneRoomUpdate;
        SmartfoxManager.instance.onBasestationLocal -= VehiclePositionUpdate;
        TSfsManager.OnStreamStartStatus -= VehicleStatusUpdateOK;
        TSfsManager.OnMultiMissionStatus -= VehicleStatusUpdateMission;
        TSfsManager.OnMultiAutopilotStatus -= VehicleStatusUpdateAutoMode;
        SmartfoxManager.droneBattery -= VehicleBatteryUpdate;
        SmartfoxManager.rssiBattery -= VehicleSignalUpdate;
        SmartfoxManager.speedUpdateEvent -= VehicleStatusTelemetry;
        SmartfoxManager.altitudeUpdateEvent -= VehicleAltitudeUpdate;
        SmartfoxManager.onBasestationRotation -= cup;
        TSfsManager.OnStartScanMission -= cuq;

    }

    /// <summary>
    /// Recenters the map on the stored sector center and zoom level.
    /// </summary>
    public void cud()
    {
        Vector2d location = new Vector2d(centerLat, centerLon);
        _mapManager.InitializeWithRetainConfig(location, zoomLevel);
    }

    /// <summary>
    /// Downloads the room's scan missions and looks under info[url] for entries whose missionId
    /// string equals missionNum, e.g. "12" for 12. For each match it draws a line through the
    /// sequence points, stores the entry as missionInfo and, if the room is selected, raises
    /// missionUpdatedEvent. A network or HTTP error is only logged, leaving the room without a
    /// mission line.
    /// </summary>
    private IEnumerator getMission(string url, int missionNum, int roomId)
    {
        string base_url = "ScanMissions";
        string urlWithSid = GameManager.GetApiUrl(base_url, roomId.ToString());

        using (UnityWebRequest webRequest = UnityWebRequest.Get(urlWithSid))
        {
            yield return webRequest.SendWebRequest();

            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.Log("load mission Error");


            }
            else
            {
                JSONObject cameraObject = new JSONObject(webRequest.downloadHandler.text, -2, false, false);
                // Any reply whose success number is not 1 is ignored.
                if ((int)cameraObject["success"].n == 1)
                {
                    for (int i = 0; i < cameraObject["info"][url].Count; i++)
                    {
                        string a = cameraObject["info"][url][i]["missionId"].str;
                        string b = missionNum.ToString();
                        if (a == b)
                        {

                            JSONObject missionData = cameraObject["info"][url][i];
                            if (cameraObject["info"][url][i]["sequence_points"].Count >0)
                            {
                                Vector2d[] points = new Vector2d[missionData["sequence_points"].Count];
                                for (int j = 0; j < missionData["sequence_points"].Count; j++)
                                {
                                    // Latitude goes in x and longitude in y; a value that fails to
                                    // parse becomes 0.
                                    double.TryParse(missionData["sequence_points"][j]["latitude"].str, out points[j].x);
                                    double.TryParse(missionData["sequence_points"][j]["longitude"].str, out points[j].y);
                                }
                                _roomMarkers[roomId].missionMarker = markerManager.CreateLine(points);
                            }
                            _roomMarkers[roomId].missionInfo = missionData;
                            if (roomId == selectedDrone)
                            {
                                missionUpdatedEvent?.Invoke();
                            }

                        }
                    }
                }

            }
        }

    }

    /// <summary>
    /// Cameras get rows and serials first, so drone rooms replayed afterwards number on from the
    /// last camera; e.g. three cameras make the first drone row 4.
    /// </summary>
    void LoadCameras()
    {
        Debug.Log("load list " + CameraListInfo.Count);
        for (int i = 0; i < CameraListInfo.Count; i++)
        {
            ControlListItem item =null;
            GameObject button = Instantiate(listItemPrefab, controlListRoot);
            item = button.GetComponent<ControlListItem>();
            item.itemName.text = CameraListInfo[i]["camerea_name"].str;

            buttonSN++;
            item.snText.text = buttonSN.ToString();
            item.sn = buttonSN;
            item.type = ESType.CAMERA;
            item.id.text = "";
            _listItems.Add(buttonSN, item);

            // A field that fails to parse stays 0, so such a camera sits at 0,0 with heading 0 and
            // the 2D icon.
            double lat = 0;
            double lon = 0;
            int degree = 0;
            int type = 0;
            double.TryParse(CameraListInfo[i]["camera_lat"].str, out lat);
            double.TryParse(CameraListInfo[i]["camera_lng"].str, out lon);
            int.TryParse(CameraListInfo[i]["camera_degrees"].str, out degree);
            int.TryParse(CameraListInfo[i]["camera_type"].str, out type);
            item.status1.sprite =type ==0? cameraIcon2d : cameraIcon360;
            item.status1.SetNativeSize();
            

            // The lambda captures this per-row copy; capturing buttonSN itself would make every
            // button select the latest row.
            int bnSN = buttonSN;

            button.GetComponent<Button>().onClick.AddListener(() =>
            {
                ListItemSelected(bnSN);
            });
            CameraMarker mapCameraMarker = markerManager.createCameraMarker(lat, lon);
            mapCameraMarker.markerName.text = CameraListInfo[i]["camerea_name"].str;
            mapCameraMarker.markerSN.text = buttonSN.ToString();
            mapCameraMarker.ctg(degree,type);

            // Camera rows have no room id, so _missionMarkers is how selection finds their info.
            _missionMarkers.Add(bnSN, new MissionInfo { info = CameraListInfo[i] });
        }


        // Rooms already in the sector object go through the same handler as live announcements.
        if (SmartfoxManager.sectorSFSO != null)
        {
            Debug.Log("sector objects " + SmartfoxManager.sectorSFSO.ToJson());
            ISFSArray droneRooms = SmartfoxManager.sectorSFSO.GetSFSArray("list");

            if (droneRooms != null)
            {
                for (int j = 0; j < droneRooms.Size(); j++)
                {
                    ISFSObject data = droneRooms.GetSFSObject(j);
                    DroneRoomUpdate(data);
                }
            }
        }
    }

    /// <summary>
    /// Clears the previous highlight and highlights the new row. Either branch re-shows the
    /// previously selected drone's 3D marker; the drone branch then hides the new one's, so
    /// clicking the selected drone again leaves its marker hidden.
    /// </summary>
    private void ListItemSelected(int selectedButton)
    {
        if (currentSelectedButton != -1)
        {
            _listItems[currentSelectedButton].cth(false);
        }

        _listItems[selectedButton].cth(true);

        if(_listItems[selectedButton].type == ESType.CAMERA)
        {
            selectMissionEvent.Invoke(_missionMarkers[selectedButton]);
            if (selectedDrone != -1)
            {
                _roomMarkers[selectedDrone].vps.gameObject.SetActive(true);
            }

            selectedDrone = -1;
        }
        else
        {
            //for the 3d object
            selectDroneEvent.Invoke(_roomMarkers[_listItems[selectedButton].roomId]);
            if (selectedDrone != -1)
            {
                _roomMarkers[selectedDrone].vps.gameObject.SetActive(true);
            }

            selectedDrone = _listItems[selectedButton].roomId;

            // Raised after selectedDrone changes so listeners read the new drone's mission.
            missionUpdatedEvent.Invoke();

            _roomMarkers[selectedDrone].vps.gameObject.SetActive(false);

        }

        currentSelectedButton = selectedButton;
    }

    /// <summary>
    /// Handles a room announcement: tag "s" defaults to 1, a new room with tag 1 gets a row, map
    /// marker and 3D marker, and a known room with tag 0 is removed. Other combinations, such as a
    /// repeated tag 1 or a tag 0 for an unknown room, change nothing.
    /// </summary>
    private void DroneRoomUpdate(ISFSObject a)
    {

        int roomid = a.GetInt("roomId");

        Debug.Log("droneconnect roomid " + roomid);

        int tagvalue = 1;
        if(a.ContainsKey("s"))
        {
            tagvalue = a.GetInt("s");
        }


        if (!_roomMarkers.ContainsKey(roomid) && tagvalue == 1)
        {
            string roomName = a.GetUtfString("roomName");
            string url = a.GetUtfString("streamurl");
            int longcode = a.GetInt("lcode");
            int ololcode = a.GetInt("ocode");
            int uId = a.GetInt("uId");
            int t = a.GetInt("t");


            GameObject button = Instantiate(listItemPrefab, controlListRoot);
            ControlListItem item = button.GetComponent<ControlListItem>();
            item.itemName.text = roomName;

            buttonSN++;
            item.snText.text = buttonSN.ToString();
            item.sn = buttonSN;
            // Field "t" equal to 1 marks a multi-drone room; any other value gives DRONE.
            item.type = t == 1? ESType.MULTI_DRONE : ESType.DRONE;
            item.id.text = "";
            item.roomId = roomid;
            _listItems.Add(buttonSN, item);

            int bnSN = buttonSN;

            button.GetComponent<Button>().onClick.AddListener(() =>
            {
                ListItemSelected(bnSN);
            });

            ControlRoomMarker roomMarker = new ControlRoomMarker();

            roomMarker.num = buttonSN;
            roomMarker.roomId = roomid;
            roomMarker.fName = roomName;
            roomMarker.la = longcode;
            roomMarker.lo = ololcode;
            roomMarker.userId = uId;
            roomMarker.state = tagvalue;
            roomMarker.url = url;
            roomMarker.listItem = item;
            roomMarker.speed = 100;
            roomMarker.type = t == 1 ? ESType.MULTI_DRONE : ESType.DRONE;

            _roomMarkers.Add(roomid, roomMarker);       //for location

            //map marker
            DroneMarker mapDroneMarker =  markerManager.createDroneMarker(centerLat, centerLon);
            mapDroneMarker.markerName.text = roomName;
            mapDroneMarker.markerSN.text = buttonSN.ToString();
            mapDroneMarker.batteryText.text = "";
            mapDroneMarker.heightText.text = "";
            mapDroneMarker.speedText.text = "";
            roomMarker.mapMarker = mapDroneMarker;
            mapDroneMarker.gameObject.SetActive(false);

            //3d marker
            DroneMarker3D marker3D = ARSystem.instance.Create3DDroneMarker();

            marker3D.droneNameText.text = roomName;
            marker3D.dronePosText.text = buttonSN.ToString();
            roomMarker.vps = marker3D;

        }
        else
        {
            if(_roomMarkers.ContainsKey(roomid) && tagvalue ==0)
            {
                //remove sn etc
                if(currentSelectedButton == _roomMarkers[roomid].num)
                {
                    // Listeners learn the selected drone is gone through a null selection, and
                    // both selection fields reset.
                    selectDroneEvent.Invoke(null);
                    currentSelectedButton = -1;
                    selectedDrone = -1;
                }

                _listItems.Remove(_roomMarkers[roomid].num);    //sn

                Destroy(_roomMarkers[roomid].listItem.gameObject);
                markerManager.RemoveMarker(_roomMarkers[roomid].mapMarker);
                if(_roomMarkers[roomid].missionMarker!= null)
                {
                    markerManager.RemoveLine(_roomMarkers[roomid].missionMarker);
                }
                Destroy(_roomMarkers[roomid].vps.gameObject);
                // Removed last, since every step above reads this entry.
                _roomMarkers.Remove(roomid);    //for location
            }
        }

    }

    /// <summary>
    /// The second coordinate is passed first into Vector2d and UpdatePosition, so y is taken as
    /// latitude and x as longitude, the (lat, lon) order used elsewhere here.
    /// </summary>
    private void VehiclePositionUpdate(double x, double y,double heading, int roomid)
    {
        if (!_roomMarkers.ContainsKey(roomid))
        {
            return;
        }

        _roomMarkers[roomid].mapMarker.geoLoaction = new Vector2d(y, x);
        _roomMarkers[roomid].vps.UpdatePosition(y, x, heading);
        _roomMarkers[roomid].positionHeading = (float)heading;

        // Showing the marker on every update is what reveals it after creation.
        _roomMarkers[roomid].mapMarker.gameObject.SetActive(true);

        if (selectedDrone == roomid)
        {
            updatedroneInfoEvent.Invoke(_roomMarkers[roomid]);
        }

    }

    void VehicleStatusUpdateOK(int status, int roomid)
    {
       Debug.Log("Multi drone Status " + status);

        if (!_roomMarkers.ContainsKey(roomid))
        {
            return;
        }
        // Status 0, 1 and 2 pick the in-flight, waiting and on-ground sprites; any other status
        // keeps the old sprite.
        switch (status)
        {
            case 0:
                _roomMarkers[roomid].listItem.status1.sprite = droneInFlight;
                break;
            case 1:
                _roomMarkers[roomid].listItem.status1.sprite = droneInWaiting;
                break;
            case 2:
                _roomMarkers[roomid].listItem.status1.sprite = droneOnGround;
                break;
        }

        _roomMarkers[roomid].listItem.status1.SetNativeSize();
    }

    void VehicleStatusUpdateMission(int status, int roomid)
    {
       Debug.Log("Multi mission Status " + status);

        if (!_roomMarkers.ContainsKey(roomid))
        {
            return;
        }
        // Status 0, 1 and 2 show the mission image tinted light blue, yellow and green; -2 hides
        // it; other values leave it unchanged.
        switch (status)
        {
            case 0:
                _roomMarkers[roomid].listItem.status2.gameObject.SetActive(true);
                _roomMarkers[roomid].listItem.status2.color = new Color(170f / 255f, 242f / 255f, 249f / 255f);
                break;
            case 1:
                _roomMarkers[roomid].listItem.status2.gameObject.SetActive(true);
                _roomMarkers[roomid].listItem.status2.color = Color.yellow;
                break;
            case 2:
                _roomMarkers[roomid].listItem.status2.gameObject.SetActive(true);
                _roomMarkers[roomid].listItem.status2.color = Color.green;
                break;
            case -2:
                _roomMarkers[roomid].listItem.status2.gameObject.SetActive(false);
                break;
        }

        }

    void VehicleStatusUpdateAutoMode(int status, int roomId)
    {
        Debug.Log("Multi auto Status " + status);

        if (!_roomMarkers.ContainsKey(roomId))
        {
            return;
        }

        // The auto-mode image is visible only for status 0.
        _roomMarkers[roomId].listItem.status4.gameObject.SetActive(status==0);
    }

    void VehicleBatteryUpdate(int level, int roomid)
    {
        if (!_roomMarkers.ContainsKey(roomid))
        {
            return;
        }
        _roomMarkers[roomid].battery = level;
        _roomMarkers[roomid].listItem.status3.gameObject.SetActive(true);
        // Levels above 70 are green, 31 to 70 yellow, and 30 or below red; e.g. 70 gives yellow
        // and 30 red. The map marker below uses the same bands.
        if (level > 70)
        {
            _roomMarkers[roomid].listItem.status3.color = Color.green;
        }
        else if (level > 30)
        {
            _roomMarkers[roomid].listItem.status3.color = Color.yellow;
        }
        else
        {
            _roomMarkers[roomid].listItem.status3.color = Color.red;
        }
        if (_roomMarkers[roomid].mapMarker != null)
        {
            // Shows the level as a percentage, e.g. "45%".
            _roomMarkers[roomid].mapMarker.batteryText.text = level + "%";
            if (level > 70)
            {
                _roomMarkers[roomid].mapMarker.batteryImage.color = Color.green;
            }
            else if (level > 30)
            {
                _roomMarkers[roomid].mapMarker.batteryImage.color = Color.yellow;
            }
            else
            {
                _roomMarkers[roomid].mapMarker.batteryImage.color = Color.red;
            }

        }

        if (selectedDrone == roomid)
        {
            updatedroneInfoEvent.Invoke(_roomMarkers[roomid]);
        }

    }

    void VehicleSignalUpdate(int level, int roomid)
    {
        if (!_roomMarkers.ContainsKey(roomid))
        {
            return;
        }
        // Only stored; no list or map element changes with signal strength.
        _roomMarkers[roomid].SignalStrength = level;

        if (selectedDrone == roomid)
        {
            updatedroneInfoEvent.Invoke(_roomMarkers[roomid]);
        }

    }

    void VehicleStatusTelemetry(int level, int roomid)
    {
        if (!_roomMarkers.ContainsKey(roomid))
        {
            return;
        }
        // Speed is only stored; the map marker's speed text is not touched here.
        _roomMarkers[roomid].speed = level;

        if (selectedDrone == roomid)
        {
            updatedroneInfoEvent.Invoke(_roomMarkers[roomid]);
        }

    }

    void VehicleAltitudeUpdate(float level, int roomid)
    {
        if (!_roomMarkers.ContainsKey(roomid))
        {
            return;
        }
        _roomMarkers[roomid].altitude = level;

        if (selectedDrone == roomid)
        {
            updatedroneInfoEvent.Invoke(_roomMarkers[roomid]);
        }

    }

    /// <summary>
    /// Only the second value is used, as the heading. The map icon turns by its negative, so
    /// heading 90 gives a z rotation of -90; the 3D marker gets the heading unchanged.
    /// </summary>
    public void cup(float level, float level2, float level3, int roomid)
    {
        if (!_roomMarkers.ContainsKey(roomid))
        {
            return;
        }
        _roomMarkers[roomid].heading = level2;
        _roomMarkers[roomid].mapMarker.droneTrans.localRotation = Quaternion.Euler(0,0,-level2);
        _roomMarkers[roomid].vps.UpdateOrientation(level2);

        if (selectedDrone == roomid)
        {
            updatedroneInfoEvent.Invoke(_roomMarkers[roomid]);
        }

    }

    /// <summary>
    /// Starts a new scan mission for a room: its old line is removed at once, the mission status
    /// image is hidden, the number is shown in the row, and getMission downloads the points in the
    /// background.
    /// </summary>
    public void cuq(string missionUrl, int missionNumber, int roomId)
    {
        if (!_roomMarkers.ContainsKey(roomId))
        {
            return;
        }

        if (_roomMarkers[roomId].missionMarker != null)
        {
            markerManager.RemoveLine(_roomMarkers[roomId].missionMarker);
            _roomMarkers[roomId].missionMarker = null;
        }

        _roomMarkers[roomId].listItem.status2.gameObject.SetActive(false);

        _roomMarkers[roomId].missionNumber = missionNumber;
        _roomMarkers[roomId].listItem.id.text = missionNumber.ToString();
        //load the mission 
        StartCoroutine(getMission(missionUrl, missionNumber, roomId));

    }




    /// <summary>
    /// Application.Quit ends the player; in the Unity editor it has no effect.
    /// </summary>
    public void OnExitClicked()
    {
        Application.Quit();
    }
}
