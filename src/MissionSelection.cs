/*
 * Fetches the scan missions for the current room from a web API into missionESObj, then either
 * applies a mission given in selectedObject or builds one clickable item per mission under four
 * scan-mode tabs. Clicking an item highlights it and sends a scanSyn message. SelectMission then
 * commits the choice: it sends scanRequest, sets the static missionData, and raises
 * MissionIndexChanged and a MissionSelectedEvent. It can also show AR markers and ground-camera
 * items. TSfsManager events mirror selections made elsewhere, and the static fields share the
 * chosen mission and camera with other components.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class MissionSelection : MonoBehaviour
{
    /// <summary>
    /// Mission id that LoadMissions preselects while building the lists.
    /// </summary>
    public static int selectedMissionId = 0;

    [SerializeField] GameObject missionItemPrefab;
    [SerializeField] GameObject missionItemNonePrefab;
    [SerializeField] private Button selectButton;

        
    public Transform circleParent;
    public Transform panoParent;
    public Transform waypointParent;
    public Transform areaParent;
    public Transform groundCamerasParent;


    public GameObject groundCameraTab;
    public TabControl tabControlScanMode;
    /// <summary>
    /// Per scan mode, the position of the highlighted item within that mode's mission array,
    /// indexed like scanModes.
    /// </summary>
    int[] selectedIndex = new int[4];
    /// <summary>
    /// Positions here are the tab indices used throughout, and parents is built in the same order.
    /// </summary>
    public string[] scanModes = { "CIRCLE", "PANORAMA", "WAYPOINT", "AREA" };

    JSONObject missionESObj;
    public static JSONObject missionData;
    public static JSONObject groundCameraData;
    Transform[] parents;
    /// <summary>
    /// Keyed by mode name, then by the item's position in that mode's JSON array, not by mission
    /// id.
    /// </summary>
    Dictionary<string, Dictionary<int, MissionItem>> missionItemDictionary = new Dictionary<string, Dictionary<int, MissionItem>>{
        {"CIRCLE", new Dictionary<int, MissionItem>()},
        {"PANORAMA", new Dictionary<int, MissionItem>()},
        {"WAYPOINT", new Dictionary<int, MissionItem>()},
        {"AREA", new Dictionary<int, MissionItem>()}
    };

    MissionItem[] groundCameraMissions;

    /// <summary>
    /// The empty default delegates let Invoke run without a null check when nothing is subscribed.
    /// </summary>
    public static event Action<int, int> MissionIndexChanged = delegate { };
    public static event Action GroundCameraChanged = delegate { };

    public static ISFSObject selectedObject;

    void Start()
    {
        selectedIndex = new int[4];
        // This order must match scanModes so that items of mode i are parented under parents[i].
        parents = new Transform[] { circleParent, panoParent, waypointParent, areaParent };

        StartCoroutine(LoadMissions());

        // Stays disabled until an item click in OnSelectMission(int, int) enables it.
        selectButton.interactable = false;
        tabControlScanMode.tabChanged += OnTabChanged;


        TSfsManager.OnStartScanMission += OnSelectMission;
        TSfsManager.OnStartScanSynk += OnSelectMissionWithParams;

    }

    private void OnDestroy()
    {
        tabControlScanMode.tabChanged -= OnTabChanged;


        TSfsManager.OnStartScanMission -= OnSelectMission;
        TSfsManager.OnStartScanSynk -= OnSelectMissionWithParams;
    }

    public void OnTabChanged(int tabIndex)
    {
        Debug.Log("Tab changed " + tabIndex);
        // When the flag is set, changing tab sends no sync message.
        if (!GameManager.useJalneliaVideo)
        {
            SmartfoxManager.instance.sfsPublicMessages.scanSyn(tabIndex, selectedIndex[tabIndex]);
        }
    }

    /// <summary>
    /// Applies a selection received from a peer. The previous item is cleared before the new one is
    /// set, so when selected equals the stored index the item still ends up selected.
    /// </summary>
    private void OnSelectMissionWithParams(int scanMode, int selected)
    {
        Debug.Log("scan mission " + scanMode + " " + selected);
        tabControlScanMode.NormalSwitchTo(scanMode);
        Selectable selectable = missionItemDictionary[scanModes[scanMode]][selected].gameObject.GetComponent<Button>();
        selectable.Select();
        missionItemDictionary[scanModes[scanMode]][selectedIndex[scanMode]].SetSelected(false);
        missionItemDictionary[scanModes[scanMode]][selected].SetSelected(true);
        selectedIndex[scanMode] = selected;
    }

    private void OnSelectMission(string scanMode, int missionId, int scanIndex)
    {
        // Events that arrive before the mission list has loaded are ignored.
        if (missionESObj == null)
        {
            return;
        }
        // An unknown mission id resolves to index 0, so the first mission of that mode is used.
        int myescanIndex = GetMissionESIndexOfId(scanMode, missionId.ToString());
        int targetScanIndex = GetScanModeIndexOf(scanMode);
        missionData = missionESObj["info"][scanMode][myescanIndex];
        MissionIndexChanged.Invoke(targetScanIndex, myescanIndex);
        EventBus.Instance.Publish(new MissionSelectedEvent { missionName = missionData["mission_name"].str });
    }

    /// <summary>
    /// Linear search comparing ids as strings. Returning 0 when nothing matches makes "not found"
    /// look the same as the first entry.
    /// </summary>
    int GetMissionESIndexOfId(string scanMode, string missionId)
    {
        for (int m = 0; m < missionESObj["info"][scanMode].Count; m++)
        {
            if (missionId == missionESObj["info"][scanMode][m]["missionId"].str)
            {
                return m;
            }
        }
        return 0;
    }

    /// <summary>
    /// Maps a mode name to its tab index, or to 0 (CIRCLE) when the name is not listed.
    /// </summary>
    int GetScanModeIndexOf(string scanMode)
    {
        for (int s = 0; s < scanModes.Length; s++)
        {
            if (scanMode == scanModes[s])
            {
                return s;
            }
        }
        return 0;
    }

    IEnumerator LoadMissions()
    {
        string url = GameManager.GetApiUrl("ScanMissions", GameManager.GS_room_Id.ToString());
        Debug.Log("selected mission id " +
        MissionSelection.selectedMissionId);
        using (UnityWebRequest missionRequest = UnityWebRequest.Get(url))
        {
            yield return missionRequest.SendWebRequest();
            // On failure the error is only logged. missionESObj then stays as it was, null on
            // first load, so remote OnSelectMission calls keep returning early.
            if (missionRequest.isNetworkError || missionRequest.isHttpError)
            {
                Debug.Log("load mission Error");
            }
            else
            {
                missionESObj = new JSONObject(missionRequest.downloadHandler.text);
                // The API marks success with a numeric field, which is truncated to an int and
                // compared with 1.
                if ((int)missionESObj["success"].n == 1)
                {
                    string selectedMissionScanMode = "";
                    int selectedScanIndex = 0;
                    int selectedMissionIndex = 0;
                    bool selected = false;
                    // This branch applies the given mission directly and builds no list items.
                    if (selectedObject != null)
                    {
                        selectedMissionScanMode = selectedObject.GetUtfString("scanMode");
                        // This local shadows the static selectedMissionId, which is left
                        // unchanged.
                        int selectedMissionId = selectedObject.GetInt("mId");
                        int scanModeIndex = GetScanModeIndexOf(selectedMissionScanMode);
                        int missionESIndex = GetMissionESIndexOfId(selectedMissionScanMode, selectedMissionId + "");
                        missionData = missionESObj["info"][selectedMissionScanMode][missionESIndex];
                        MissionIndexChanged.Invoke(scanModeIndex, missionESIndex);
                        ShowMarkers(selectedMissionScanMode, missionESIndex);
                        EventBus.Instance.Publish(new MissionSelectedEvent { missionName = missionData["mission_name"].str });
                    }
                    else
                    {
                        for (int i = 0; i < scanModes.Length; i++)
                        {

                            string scanMode = scanModes[i];
                            for (int j = 0; j < missionESObj["info"][scanMode].Count; j++)
                            {
                                {
                                    MissionItem missionItem;
                                    missionItem = Instantiate(missionItemPrefab, parents[i]).GetComponent<MissionItem>();
                                    string missionIdString = missionESObj["info"][scanMode][j]["missionId"].str;
                                    // int.TryParse writes its out value whatever the outcome, so
                                    // the initial value does not survive the call.
                                    int missionId = -2;
                                    int.TryParse(missionIdString, out missionId);
                                    missionItem.missionIdText.text = missionESObj["info"][scanMode][j]["missionId"].str;
                                    missionItem.missionNameText.text = missionESObj["info"][scanMode][j]["mission_name"].str;
                                    missionItemDictionary[scanMode].Add(j, missionItem);

                                    // Copies of the loop variables, so each click listener
                                    // captures its own mode and item index instead of the shared
                                    // loop variable's final value.
                                    int modeIndex = i;
                                    int itemIndex = j;
                                    missionItem.GetComponent<Button>().onClick.AddListener(delegate () { OnSelectMission(itemIndex, modeIndex); });
                                    // A match breaks out of this mode's loop, and the check after
                                    // the loop stops the remaining modes, so items after the
                                    // matched one are not instantiated.
                                    if (MissionSelection.selectedMissionId == missionId)
                                    {
                                        selectedScanIndex = j;
                                        selectedMissionScanMode = scanMode;
                                        selectedMissionIndex = i;
                                        missionData = missionESObj["info"][selectedMissionScanMode][selectedScanIndex];

                                        MissionIndexChanged.Invoke(selectedMissionIndex, selectedScanIndex);
                                        ShowMarkers(selectedMissionScanMode, selectedScanIndex);
                                        EventBus.Instance.Publish(new MissionSelectedEvent { missionName = missionData["mission_name"].str });
                                        selected = true;
                                        break;
                                    }
                                }
                            }
                            if (selected)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

    }
    /// <summary>
    /// Replaces the ground-camera items with one per cameraInfo entry of the given mission. Each
    /// item is labelled with its position and the entry's "camerea_name", and clicking it calls
    /// SelectGroundCamera with that position. With no cameras, the tab is hidden and
    /// groundCameraData is cleared instead.
    /// </summary>
    void LoadCameras(string scanMode, int scanModeIndex)
    {
        int numCameras = missionESObj["info"][scanMode][scanModeIndex]["cameraInfo"].Count;
        if (numCameras > 0)
        {
            if (groundCameraMissions != null)
            {
                for (int i = 0; i < groundCameraMissions.Length; i++)
                {
                    Destroy(groundCameraMissions[i].gameObject);
                }
            }

            groundCameraMissions = new MissionItem[numCameras];

            for (int i = 0; i < numCameras; i++)
            {
                MissionItem missionItem;
                missionItem = Instantiate(missionItemPrefab, groundCamerasParent).GetComponent<MissionItem>();
                missionItem.missionIdText.text = i.ToString();
                missionItem.missionNameText.text = missionESObj["info"][scanMode][scanModeIndex]["cameraInfo"][i]["camerea_name"].str;

                int id = i; //To prevent capture of varibale i
                missionItem.GetComponent<Button>().onClick.AddListener(delegate () { SelectGroundCamera(id); });
                groundCameraMissions[i] = missionItem;



            }
            groundCameraTab.SetActive(true);
            // Resetting the index keeps SelectGroundCamera from clearing the highlight on an
            // element of the old, destroyed array.
            currentCameraIndex = 0;
            CockpitLoader.instance.ReleaseGroundCameraPlayer();
        }
        else
        {
            groundCameraTab.SetActive(false);
            CockpitLoader.instance.ReleaseGroundCameraPlayer();
            groundCameraData = null;
        }

    }
    /// <summary>
    /// Swaps the AR markers to those of the given mission when mission markers are enabled.
    /// </summary>
    private void ShowMarkers(string scanMode, int scanModeIndex)
    {

        if (!GameManager.showMissionMarkers) { return; }
        // Redraws only when the scan mode or the index differs from the last one shown.
        if (scanModeIndex == selectedOldScanModeDataIndex && scanMode == selectedOldScanMode) { return; }
        selectedOldScanModeDataIndex = scanModeIndex;
        selectedOldScanMode = scanMode;
        // Stopping the running loader first keeps it from adding markers to loadedMarkers after
        // the list has been cleared.
        if (markersLoading != null) StopCoroutine(markersLoading);
        foreach (int id in loadedMarkers)
        {
            ARMarkerManager.Instance.RemoveMarker(id);
        }
        loadedMarkers.Clear();
        if (missionESObj["info"][scanMode][scanModeIndex]["markers"].Count > 0)
        {
            markersLoading = StartCoroutine(LoadMarkers(scanMode, scanModeIndex));
        }
    }


    /// <summary>
    /// Adds markers one at a time, half a second apart. Marker i appears after about 0.5 × i
    /// seconds, so four markers finish after 1.5 s. A coordinate that fails to parse becomes 0.
    /// Longitude is passed before latitude.
    /// </summary>
    IEnumerator LoadMarkers(string scanMode, int scanModeIndex)
    {
        for (int i = 0; i < missionESObj["info"][scanMode][scanModeIndex]["markers"].Count; i++)
        {
            double latitude = 0;
            double longitude = 0;
            double.TryParse(missionESObj["info"][scanMode][scanModeIndex]["markers"][i]["latitude"].str, out latitude);
            double.TryParse(missionESObj["info"][scanMode][scanModeIndex]["markers"][i]["longitude"].str, out longitude);

            string markerLabel = missionESObj["info"][scanMode][scanModeIndex]["markers"][i]["short_name"].str;
            int id = ARMarkerManager.AddMarkerWorldPosition(longitude, latitude, markerLabel);

            loadedMarkers.Add(id);
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Plays the chosen camera of missionData, so SelectMission must have set missionData first.
    /// For example, hfov "90" with no vfov gives 90 × 42. The old highlight is cleared before
    /// currentCameraIndex is moved to id.
    /// </summary>
    public void SelectGroundCamera(int id)
    {
        CockpitLoader.instance.PlayGroundCamera(missionData["cameraInfo"][id]["publish_url"].str);
        groundCameraData = missionData["cameraInfo"][id];

        var horizontalFOV = 75;
        var verticalFOV = 42;
        // A missing or non-integer value keeps the default.
        if (int.TryParse(groundCameraData["hfov"]?.str, out int hfov)) horizontalFOV = hfov;
        if (int.TryParse(groundCameraData["vfov"]?.str, out int vfov)) verticalFOV = vfov;
        GameManager.groundCameraHFOV = horizontalFOV;
        GameManager.groundCameraVFOV = verticalFOV;
        groundCameraMissions[currentCameraIndex].SetSelected(false);
        groundCameraMissions[id].SetSelected(true);

        GroundCameraChanged.Invoke();

        currentCameraIndex = id;
    }

    /// <summary>
    /// Click handler with the item index first and the mode second. The sync message reports the
    /// current tab rather than the scanMode argument.
    /// </summary>
    void OnSelectMission(int mId, int scanMode)
    {
        missionItemDictionary[scanModes[scanMode]][selectedIndex[scanMode]].SetSelected(false);
        missionItemDictionary[scanModes[scanMode]][mId].SetSelected(true);
        selectButton.interactable = true;
        selectedIndex[scanMode] = mId;
        SmartfoxManager.instance.sfsPublicMessages.scanSyn(tabControlScanMode.selectedTab, selectedIndex[scanMode]);
    }

    /// <summary>
    /// Commits the highlighted mission of the current tab and does nothing when that mode has no
    /// missions. Markers and cameras are loaded only when showMissionMarkers is set.
    /// </summary>
    public void SelectMission()
    {
        int missionId = 0;
        string currentScanMode = scanModes[tabControlScanMode.selectedTab];
        if (missionESObj["info"][currentScanMode].Count > 0)
        {
            // An id that fails to parse is sent as 0.
            int.TryParse(missionESObj["info"][currentScanMode][selectedIndex[tabControlScanMode.selectedTab]]["missionId"].str, out missionId);
            SmartfoxManager.instance.sfsPublicMessages.scanRequest(scanModes[tabControlScanMode.selectedTab], missionId);
            missionData = missionESObj["info"][currentScanMode][selectedIndex[tabControlScanMode.selectedTab]];
            MissionIndexChanged.Invoke(tabControlScanMode.selectedTab, selectedIndex[tabControlScanMode.selectedTab]);
            EventBus.Instance.Publish(new MissionSelectedEvent { missionName = missionData["mission_name"].str });
            if (GameManager.showMissionMarkers)
            {
                int myIndex = selectedIndex[tabControlScanMode.selectedTab];
                ShowMarkers(currentScanMode, myIndex);
                LoadCameras(currentScanMode, myIndex);
            }
        }
    }

    int currentCameraIndex = 0;
    Coroutine markersLoading;
    /// <summary>
    /// These are static, so the marker list and the last-shown mission are shared by all instances
    /// and outlive this component.
    /// </summary>
    static List<int> loadedMarkers = new List<int>();
    static int selectedOldScanModeDataIndex = -1;
    static string selectedOldScanMode;

}
