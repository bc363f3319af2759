/*
 * Keeps the shared set of map markers for a session. It converts latitude/longitude to local scene
 * positions around the reference point in MapLocationOptions, and back. Markers from the web API
 * go only to fixedMarkers. The other paths (GPS network messages, local placement calls and
 * markers relayed over SmartFox) build a MarkerInfo and file it in markerList under a local ID;
 * non-normal types are also filed in uIdToMarker under their sfsId. Those paths then raise
 * markerEvent, and local additions are broadcast. While disconnected, local adds and removals are
 * handed to sfsPublicMessages to pend instead. Update prunes tracked users that stop reporting,
 * and the static events tell views what to create, move, select or remove.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Plain record shared by reference between the dictionaries and event handlers, so a field updated
/// in place is seen by every holder. ID is the local key in markerList, sfsId keys uIdToMarker, and
/// refreshTime is the Time.time of the last position report.
/// </summary>
public class MarkerInfo
{
    public int ID;
    public int sfsId;
    public int type;
    public Vector3 pos;
    public double long_italuge;
    public double lat_itatuge;
    public string placeName;
    public string image;
    public string markerName;
    public float refreshTime;
}

public class ARMarkerManager : MonoBehaviour
{
    /// <summary>
    /// In AddMarker, GetMarkSfsEvent and the removal methods, TYPE_NORMAL markers are tracked only
    /// by ID and any other type is also indexed by sfsId; the two static types are assigned to
    /// markers loaded from the web API.
    /// </summary>
    public const int TYPE_NORMAL = 2;
    public const int TYPE_STATIC = 3;
    public const int TYPE_STATIC_IMAGE = 4;
    private static ARMarkerManager instance;
    public static ARMarkerManager Instance
    {
        get { return instance; }
    }
    /// <summary>
    /// Last local ID handed out. IDs start at 1 because the counter is incremented before use, and
    /// GetMarkSfsEvent raises it so new local IDs stay above any received ID.
    /// </summary>
    private int markerId = 0;
    private int selectId;
    public bool isAddActive;
    /// <summary>
    /// Markers from the web API, keyed by their server id. They are kept apart from markerList and
    /// are not touched by ResetMarkers.
    /// </summary>
    public Dictionary<int, MarkerInfo> fixedMarkers = new Dictionary<int, MarkerInfo>();
    #region callback
    /// <summary>
    /// Each event starts with an empty delegate, so raising it needs no null check even when
    /// nothing has subscribed.
    /// </summary>
    public static event Action<MarkerInfo> markerEvent = delegate { };
    public static event Action<int> removeMarkerEvent = delegate { };
    public static event Action<int, bool> selectEvent = delegate { };
    public static event Action markerListLoaded = delegate { };
    public static event Action<MarkerInfo> markerMovedEvent = delegate { };
    #endregion

    #region marker Manager    
    void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Both GPS message names feed the same handler, and OnDestroy removes the same pair.
        Network.MessageDispatcher.Instance.AddMessageListener("gps_lla", AddPlayerMarker);
        Network.MessageDispatcher.Instance.AddMessageListener("gps_lla_hh", AddPlayerMarker);
    }

    private void OnDestroy()
    {
        Network.MessageDispatcher.Instance.RemoveMessageListener("gps_lla", AddPlayerMarker);
        Network.MessageDispatcher.Instance.RemoveMessageListener("gps_lla_hh", AddPlayerMarker);
    }

    private void Update()
    {
        //remove unresponsive sfs users
        if (SmartfoxManager.instance.IsConneted)
        {
            // A marker is stale when its last report is more than 5 seconds old, e.g. refreshed at
            // 10.0 s and checked at 15.2 s. At most one is removed per frame: the loop breaks
            // before removing because changing uIdToMarker while enumerating it would throw, so
            // several silent users are cleared over consecutive frames.
            int removeUnResponseMarkid = -1;
            foreach (var item in uIdToMarker.Values)
            {
                if (Time.time - item.refreshTime > 5)
                {
                    removeUnResponseMarkid = item.sfsId;
                    break;
                }
            }
            if (removeUnResponseMarkid != -1)
            {
                RemoveMarkerBySfsId(removeUnResponseMarkid);
            }
        }

    }

    public void RemoveMarkerBySfsId(int sfsId)
    {
        // Handlers of removeMarkerEvent run while the marker is still in both dictionaries; the
        // removal is then broadcast by its local ID.
        if (SmartfoxManager.instance.IsConneted && uIdToMarker.ContainsKey(sfsId))
        {
            int removeId = uIdToMarker[sfsId].ID;
            removeMarkerEvent(removeId);
            uIdToMarker.Remove(sfsId);
            markerList.Remove(removeId);
            SmartfoxManager.instance.sfsPublicMessages.removeMarker(removeId);
        }
    }
    #endregion

    /// <summary>
    /// markerList holds every active marker by local ID; uIdToMarker holds the same MarkerInfo
    /// objects for tracked users, keyed by sfsId.
    /// </summary>
    Dictionary<int, MarkerInfo> markerList = new Dictionary<int, MarkerInfo>();
    Dictionary<int, MarkerInfo> uIdToMarker = new Dictionary<int, MarkerInfo>();
    /// <summary>
    /// Returns the live dictionary, so callers see and can change the manager's own state.
    /// </summary>
    public Dictionary<int, MarkerInfo> GetGPSMarkers
    {
        get { return markerList; }
    }
    /// <summary>
    /// Handles a GPS message by reading the position from the data payload, converting it to scene
    /// space, and either moving the user's existing marker or creating one. The user id may arrive
    /// under uId or uid, and the message is dropped while MapLocationOptions is absent.
    /// </summary>
    public void AddPlayerMarker(BaseEvent evt)
    {
        if (MapLocationOptions.Instance == null)
        {
            return;
        }
        var sfso = (SFSObject)evt.Params["data"];
        double playerLat = sfso.GetDouble("lat");
        double playerLong = sfso.GetDouble("lng");
        double playerAlt = sfso.GetDouble("alt");
        int sfsId = 0;
        if (sfso.ContainsKey("uId"))
        {
            sfsId = sfso.GetInt("uId");
        }
        else
            sfsId = sfso.GetInt("uid");
        int type = sfso.GetInt("type");
        string name = sfso.GetUtfString("name");
        // Longitude offsets shrink by the cosine of the reference latitude, and both axes use the
        // fixed scale 364173. Example: at reference latitude 0, a longitude offset of 0.001 gives
        // posX = 0.001 × 1 × 364173 ≈ 364.2. Altitude from the message is used directly as y.
        float cosLatitude = Mathf.Cos((float)MapLocationOptions.Instance.latitude * Mathf.Deg2Rad);

        float posX = (float)((playerLong - MapLocationOptions.Instance.longitude) * cosLatitude) * 364173f;
        float posZ = (float)(playerLat - MapLocationOptions.Instance.latitude) * 364173f;
        Vector3 pos = new Vector3(posX, (float)playerAlt, posZ);

        if (uIdToMarker.ContainsKey(sfsId))
        {
            var marker = uIdToMarker[sfsId];
            marker.pos = pos;
            marker.long_italuge = playerLong;
            marker.lat_itatuge = playerLat;
            // Refreshing the time keeps Update from pruning this user.
            marker.refreshTime = Time.time;

            markerMovedEvent(marker);
        }
        else
        {
            // New users are added only while connected; otherwise the message is ignored rather
            // than pended.
            if (SmartfoxManager.instance.IsConneted)
            {
                if (name == "Admin")
                {
                    name = "Onsite";
                }
                AddUserMarker(pos, playerLong, playerLat, type, sfsId, name);
            }
        }
    }

    /// <summary>
    /// Fetches fixed markers for GameManager.activeMarkerMissionId, rebuilds fixedMarkers, and
    /// raises markerListLoaded once after the whole list is added. Nothing is raised when the
    /// request fails or success is not 1.
    /// </summary>
    private System.Collections.IEnumerator LoadMarkersFromAPI()
    {
        // These markers come from the web service keyed by the mission the room names.
        using (UnityWebRequest req = UnityWebRequest.Get(GameManager.GetApiUrl("MissionMarkers", GameManager.activeMarkerMissionId.ToString())))
        {
            yield return req.SendWebRequest();
            if (req.result == UnityWebRequest.Result.Success)
            {
                var d = new JSONObject(req.downloadHandler.text);
                if (d["success"].n == 1)
                {
                    fixedMarkers.Clear();
                    var mksArray = d["info"]["objects"];
                    // Positions need the reference point, so the coroutine polls once a second
                    // until MapLocationOptions exists; fixedMarkers has already been cleared by
                    // then.
                    while (MapLocationOptions.Instance == null)
                    {
                        yield return new WaitForSeconds(1);
                    }

                    for (int i = 0; i < mksArray.Count; i++)
                    {
                        var placeName = mksArray[i]["place_name"].str;
                        var ID = (int)mksArray[i]["id"].n;
                        double longitude, latitude;
                        // A coordinate string that fails to parse leaves that value at 0.
                        double.TryParse(mksArray[i]["longitude"].str, out longitude);
                        double.TryParse(mksArray[i]["latitude"].str, out latitude);
                        var markerName = "";
                        var imageUrl = "";
                        var typeStr = mksArray[i]["type"].str;
                        // Type "1" makes an image marker whose name and image URL both come from
                        // place_image. Any other value stays TYPE_STATIC with an empty name and
                        // URL.
                        var type = TYPE_STATIC;
                        if (typeStr == "1")
                        {
                            type = TYPE_STATIC_IMAGE;
                            markerName = mksArray[i]["place_image"].str;
                            imageUrl = mksArray[i]["place_image"].str;
                        }
                        Debug.Log("id " + ID);
                        AddFixedMarker(ID, longitude, latitude, type, placeName, markerName, imageUrl);
                    }
                    markerListLoaded();
                    mksArray = null;
                }
            }
        }
    }

    /// <summary>
    /// Builds a fixed marker at the reference altitude with the same projection as the other paths.
    /// It is only stored in fixedMarkers: no event is raised and nothing is broadcast. A repeated
    /// id makes Dictionary.Add throw, which ends the loading coroutine.
    /// </summary>
    private void AddFixedMarker(int id, double longtiude, double latitude, int type, string placeName, string markerName, string imageUrl)
    {
        float cosLatitude = Mathf.Cos((float)MapLocationOptions.Instance.latitude * Mathf.Deg2Rad);
        float posX = (float)((longtiude - MapLocationOptions.Instance.longitude) * cosLatitude) * 364173f;
        float posZ = (float)(latitude - MapLocationOptions.Instance.latitude) * 364173f;
        Vector3 pos = new Vector3(posX, MapLocationOptions.Instance.altitude, posZ);

        MarkerInfo marker = new MarkerInfo();
        marker.pos = pos;
        marker.long_italuge = longtiude;
        marker.lat_itatuge = latitude;
        marker.type = type;
        marker.ID = id;
        marker.placeName = placeName;
        marker.markerName = markerName;
        marker.image = imageUrl;
        marker.sfsId = 0;
        fixedMarkers.Add(id, marker);
    }

    /// <summary>
    /// Loads saved markers for the current course and room and places each through
    /// AddMarkerLocalPostion, so each becomes a normal marker with a new local ID, or is pended
    /// while offline.
    /// </summary>
    IEnumerator LoadMarkers()
    {
        using (UnityWebRequest req = UnityWebRequest.Get(GameManager.GetApiUrl("MarkersLoad", MapLocationOptions.Instance.courseId + "&sfsRoomId=" + MapLocationOptions.Instance.sfsRoomId)))
        {
            yield return req.SendWebRequest();
            if (req.result == UnityWebRequest.Result.Success)
            {
                var data = req.downloadHandler.text;
                Debug.Log("data" + data);
                var json = new JSONObject(data);
                if (json["status"].n == 1)
                {
                    for (int i = 0; i < json["info"].Count; i++)
                    {
                        var markerName = json["info"][i]["markerName"].str;
                        var latitude = json["info"][i]["markerLatitude"].n;
                        var longitude = json["info"][i]["markerLongitude"].n;
                        var alt = json["info"][i]["markerAltitude"].n;
                        AddMarkerLocalPostion(longitude, latitude);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Starts only the mission-marker load.
    /// </summary>
    public void Load()
    {
        StartCoroutine(LoadMarkersFromAPI());
    }

    /// <summary>
    /// The remove event is raised for each marker first so views can drop them. The ID counter then
    /// returns to 0 and both dictionaries are cleared without any broadcast; fixedMarkers is left
    /// as is.
    /// </summary>
    public void ResetMarkers()
    {
        foreach (var item in markerList.Values)
        {
            removeMarkerEvent(item.ID);
        }
        markerId = 0;
        markerList.Clear();
        uIdToMarker.Clear();
    }

    /// <summary>
    /// Places or moves a marker for screenId. In ratio mode the offset is reference minus
    /// coordinate, times the configured ratio; AddMarker(Vector3) inverts it in the same order, so
    /// the two stay consistent.
    /// </summary>
    public void AddMarkerScreenPosition(int screenId, int markType, double long_italuge, double lat_itatuge)
    {
        if (MapLocationOptions.Instance != null)
        {
            float posX;
            float posZ;
            if (MapLocationOptions.Instance.isUsingRatio)
            {
                posX = (float)((MapLocationOptions.Instance.longitude - long_italuge) * MapLocationOptions.Instance.longitudeRatio);
                posZ = (float)((MapLocationOptions.Instance.latitude - lat_itatuge) * MapLocationOptions.Instance.latitudeRatio);
            }
            else
            {
                float cosLatitude = Mathf.Cos((float)MapLocationOptions.Instance.latitude * Mathf.Deg2Rad);
                posX = (float)((long_italuge - MapLocationOptions.Instance.longitude) * cosLatitude) * 364173f;
                posZ = (float)(lat_itatuge - MapLocationOptions.Instance.latitude) * 364173f;
            }
            Vector3 pos = new Vector3(posX, MapLocationOptions.Instance.altitude, posZ);
            // screenId is looked up among the sfsId keys, so a known id only moves its marker and
            // refreshes its time.
            if (uIdToMarker.ContainsKey(screenId))
            {
                var marker = uIdToMarker[screenId];
                marker.pos = pos;
                marker.long_italuge = long_italuge;
                marker.lat_itatuge = lat_itatuge;
                marker.refreshTime = Time.time;

                markerMovedEvent(marker);
            }
            else
            {
                // Unknown ids are added only while connected, with the room name as placeName.
                if (SmartfoxManager.instance.IsConneted)
                    AddMarker(pos, long_italuge, lat_itatuge, markType, screenId);
            }
        }
    }

    /// <summary>
    /// Add marker in Local Coord (latitude && longitude)
    /// </summary>
    /// <param name="pos"></param>
    public static void AddMarker(Vector3 pos)
    {
        // Does nothing until Awake has set instance.
        if (instance == null)
            return;

        // Inverse of the projection. y is forced to the reference altitude, and latitude is
        // recovered first; its own cosine, not the reference one, then divides the x offset.
        // Example with reference (0, 0): pos.z 364.173 gives latitude 0.001, and pos.x 364.173
        // gives longitude ≈ 0.001.
        pos.y = MapLocationOptions.Instance.altitude;
        double longtuitude, latitude;
        if (MapLocationOptions.Instance.isUsingRatio)
        {
            longtuitude = MapLocationOptions.Instance.longitude - (pos.x / MapLocationOptions.Instance.longitudeRatio);
            latitude = MapLocationOptions.Instance.latitude - (pos.z / MapLocationOptions.Instance.latitudeRatio);
        }
        else
        {
            latitude = pos.z / 364173f + MapLocationOptions.Instance.latitude;
            longtuitude = pos.x / (364173f * Mathf.Cos((float)latitude * Mathf.Deg2Rad)) + MapLocationOptions.Instance.longitude;
        }
        instance.AddMarker(pos, longtuitude, latitude, TYPE_NORMAL, 0);
    }

    public static void AddMarkerLocalPostion(double longtuitude, double latitude)
    {
        if (instance == null)
            return;

        float posX;
        float posZ;
        if (MapLocationOptions.Instance.isUsingRatio)
        {
            posX = (float)((MapLocationOptions.Instance.longitude - longtuitude) * MapLocationOptions.Instance.longitudeRatio);
            posZ = (float)((MapLocationOptions.Instance.latitude - latitude) * MapLocationOptions.Instance.latitudeRatio);
        }
        else
        {
            float cosLatitude = Mathf.Cos((float)MapLocationOptions.Instance.latitude * Mathf.Deg2Rad);
            posX = (float)((longtuitude - MapLocationOptions.Instance.longitude) * cosLatitude) * 364173f;
            posZ = (float)(latitude - MapLocationOptions.Instance.latitude) * 364173f;
        }

        Vector3 pos = new Vector3(posX, MapLocationOptions.Instance.altitude, posZ);
        instance.AddMarker(pos, longtuitude, latitude, TYPE_NORMAL, 0);
    }

    /// <summary>
    /// Returns the new local ID, or -1 when no manager exists.
    /// </summary>
    public static int AddMarkerWorldPosition(double longtuitude, double latitude, string markerName)
    {
        if (instance == null)
            return -1;

        float posX;
        float posZ;
        if (MapLocationOptions.Instance.isUsingRatio)
        {
            posX = (float)((MapLocationOptions.Instance.longitude - longtuitude) * MapLocationOptions.Instance.longitudeRatio);
            posZ = (float)((MapLocationOptions.Instance.latitude - latitude) * MapLocationOptions.Instance.latitudeRatio);
        }
        else
        {
            float cosLatitude = Mathf.Cos((float)MapLocationOptions.Instance.latitude * Mathf.Deg2Rad);
            posX = (float)((longtuitude - MapLocationOptions.Instance.longitude) * cosLatitude) * 364173f;
            posZ = (float)(latitude - MapLocationOptions.Instance.latitude) * 364173f;
        }

        Vector3 pos = new Vector3(posX, MapLocationOptions.Instance.altitude, posZ);
        return instance.AddMarker(pos, longtuitude, latitude, TYPE_NORMAL, 0, markerName);
    }

    /// <summary>
    /// Shared add path for local placements. While connected it assigns the next ID, indexes the
    /// marker, raises markerEvent and broadcasts it. Non-normal markers take the SmartFox user name
    /// and go into uIdToMarker, where a repeated sfsId throws. Offline, the marker is handed to
    /// LocalPendMarker with ID 0 and is not stored here.
    /// </summary>
    private int AddMarker(Vector3 pos, double longtiude, double latitude, int type, int sfsId, string makererName)
    {
        MarkerInfo marker = new MarkerInfo();
        marker.pos = pos;
        marker.long_italuge = longtiude;
        marker.lat_itatuge = latitude;
        marker.type = type;
        marker.sfsId = sfsId;
        marker.placeName = makererName;

        if (SmartfoxManager.instance.IsConneted)
        {
            markerId++;
            marker.ID = markerId;
            markerList.Add(markerId, marker);
            if (type != TYPE_NORMAL)
            {
                marker.placeName = SmartfoxManager.instance.getUserName(sfsId);
                marker.refreshTime = Time.time;
                uIdToMarker.Add(sfsId, marker);
            }
            markerEvent(marker);
            SmartfoxManager.instance.sfsPublicMessages.addMarker(marker);
        }
        else
        {
            SmartfoxManager.instance.sfsPublicMessages.LocalPendMarker(marker);
        }
        Debug.Log("add marker " + marker.ID + "  " + marker.placeName);
        // Offline the counter is not advanced, so this is the last issued ID rather than one
        // belonging to the pended marker.
        return markerId;
    }

    /// <summary>
    /// Like AddMarker, but the marker always goes into uIdToMarker whatever its type, and it keeps
    /// the name passed in.
    /// </summary>
    private void AddUserMarker(Vector3 pos, double longtiude, double latitude, int type, int sfsId, string userName)
    {
        MarkerInfo marker = new MarkerInfo();
        marker.pos = pos;
        marker.long_italuge = longtiude;
        marker.lat_itatuge = latitude;
        marker.type = type;
        marker.sfsId = sfsId;
        marker.placeName = userName;

        if (SmartfoxManager.instance.IsConneted)
        {
            markerId++;
            marker.ID = markerId;
            markerList.Add(markerId, marker);
            marker.refreshTime = Time.time;
            uIdToMarker.Add(sfsId, marker);
            markerEvent(marker);
            SmartfoxManager.instance.sfsPublicMessages.addMarker(marker);
        }
        else
        {
            SmartfoxManager.instance.sfsPublicMessages.LocalPendMarker(marker);
        }
    }

    /// <summary>
    /// Variant without a name: placeName defaults to the room name and nothing is returned.
    /// </summary>
    private void AddMarker(Vector3 pos, double longtiude, double latitude, int type, int sfsId)
    {
        MarkerInfo marker = new MarkerInfo();
        marker.pos = pos;
        marker.long_italuge = longtiude;
        marker.lat_itatuge = latitude;
        marker.type = type;
        marker.sfsId = sfsId;
        marker.placeName = MapLocationOptions.Instance.roomName;

        if (SmartfoxManager.instance.IsConneted)
        {
            markerId++;
            marker.ID = markerId;
            markerList.Add(markerId, marker);
            if (type != TYPE_NORMAL)
            {
                marker.placeName = SmartfoxManager.instance.getUserName(sfsId);
                marker.refreshTime = Time.time;
                uIdToMarker.Add(sfsId, marker);
            }
            markerEvent(marker);
            SmartfoxManager.instance.sfsPublicMessages.addMarker(marker);
        }
        else
        {
            SmartfoxManager.instance.sfsPublicMessages.LocalPendMarker(marker);
        }
    }

    /// <summary>
    /// Takes a marker received from the network under its sender's ID. Known IDs are ignored, so a
    /// repeated message adds nothing, and nothing is rebroadcast. Raising markerId to the largest
    /// ID seen keeps later local IDs from clashing: receiving ID 7 while the counter is at 3 makes
    /// the next local ID 8.
    /// </summary>
    public void GetMarkSfsEvent(MarkerInfo marker)
    {
        if (!markerList.ContainsKey(marker.ID))
        {
            markerList.Add(marker.ID, marker);
            if (marker.ID > markerId)
                markerId = marker.ID;
            if (marker.type != TYPE_NORMAL)
            {
                marker.refreshTime = Time.time;
                uIdToMarker.Add(marker.sfsId, marker);
            }
            markerEvent(marker);
        }
    }

    /// <summary>
    /// Registers a marker under a fresh local ID and broadcasts it, but only while connected;
    /// otherwise nothing happens. It is never added to uIdToMarker.
    /// </summary>
    public void AddLocalMakerUdp(MarkerInfo markerInfo)
    {
        if (SmartfoxManager.instance.IsConneted)
        {
            markerId++;
            markerInfo.ID = markerId;
            markerList.Add(markerId, markerInfo);
            markerEvent(markerInfo);
            SmartfoxManager.instance.sfsPublicMessages.addMarker(markerInfo);
        }
    }

    /// <summary>
    /// Removes a marker from local state and raises the event without broadcasting; unknown IDs are
    /// ignored.
    /// </summary>
    public void RemoveMarkerLocal(int removeId)
    {
        if (markerList.ContainsKey(removeId))
        {
            removeMarkerEvent(removeId);
            if (markerList[removeId].type != TYPE_NORMAL)
            {
                uIdToMarker.Remove(markerList[removeId].sfsId);
            }
            markerList.Remove(removeId);
        }
    }

    /// <summary>
    /// When connected, the marker is removed locally and the removal is broadcast. When offline,
    /// the removal is only queued with LocalPendRemoveMarker, and the marker stays in markerList
    /// here.
    /// </summary>
    public void RemoveMarker(int removeId)
    {
        if (markerList.ContainsKey(removeId))
        {
            Debug.Log("remove marker " + removeId);
            if (SmartfoxManager.instance.IsConneted)
            {
                removeMarkerEvent(removeId);
                if (markerList[removeId].type != TYPE_NORMAL)
                {
                    uIdToMarker.Remove(markerList[removeId].sfsId);
                }
                markerList.Remove(removeId);
                SmartfoxManager.instance.sfsPublicMessages.removeMarker(removeId);
            }
            else
                SmartfoxManager.instance.sfsPublicMessages.LocalPendRemoveMarker(removeId);
        }
    }

    /// <summary>
    /// In point-and-remove mode, selecting a normal marker removes it and other types are ignored;
    /// otherwise the selection is recorded, raised and broadcast.
    /// </summary>
    public void SelectMarker(int id, bool isSelected)
    {
        if (MouseFuntionSelection.isPointAndRemovePartEnabled())
        {
            if (markerList.ContainsKey(id) && markerList[id].type == TYPE_NORMAL)
            {
                RemoveMarker(id);
            }
        }
        else
        {
            selectId = id;
            selectEvent(id, isSelected);
            SmartfoxManager.instance.sfsPublicMessages.destSelect(selectId, isSelected);
        }
    }

    /// <summary>
    /// Applies a selection without broadcasting it.
    /// </summary>
    public void SlectMarkerLocal(int id, bool isSelected)
    {
        selectId = id;
        selectEvent(id, isSelected);
    }
}
