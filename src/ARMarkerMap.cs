/*
 * Shows markers as UI icons on a 2D map and keeps them in step with marker-manager events. Items
 * are kept in two dictionaries keyed by marker ID: types 3 and 4 go into ARWaypointsDict and all
 * other types into ARMarkersDict. Each icon is placed with x = (CenterLongitude − longitude) ×
 * CenterScaleX, and likewise for y. A click in add-marker mode inverts that formula to send a new
 * coordinate. Selection is tracked by selectMarkerKey across both dictionaries and by
 * lastSelectedKey for the waypoint detail panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Mapbox.Unity;
using Mapbox.Utils;
using Sfs2X.Entities.Data;
using UnityEngine.EventSystems;

public class ARMarkerMap : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private GameObject ARMakerMapItemLPrefab;
    [SerializeField]
    private RectTransform referencePoint;

    [SerializeField]
    private GameObject displayObject;

    [SerializeField]
    private RawImage displayImage;
    [SerializeField]
    private Text displayText;
    [SerializeField]
    private Text displayNumText;
    [SerializeField]
    private Text displayHeaderText;

    
    /// <summary>
    /// Holds the non-waypoint icons, which are the only ones that markerMovedEvent moves,
    /// RemoveMarker removes and OnScaleChanged rescales.
    /// </summary>
    private Dictionary<int, ARMarkerMapItem> ARMarkersDict = new Dictionary<int, ARMarkerMapItem>();
    private Dictionary<int, ARMarkerMapItem> ARWaypointsDict = new Dictionary<int, ARMarkerMapItem>();

    [SerializeField]
    private Transform objectsParent;

    /// <summary>
    /// Holds the key last passed to OnMarkerSelected and starts at 0. It is looked up in both
    /// dictionaries because the marker's type is not stored with it.
    /// </summary>
    private int selectMarkerKey;

    /// <summary>
    /// Tracks the waypoint last shown in the detail panel, separately from selectMarkerKey.
    /// </summary>
    int lastSelectedKey = 1;
    // Start is called before the first frame update
    void Start()
    {
        // Fixed markers are added first, then the GPS markers the manager already holds, and only
        // after that are the handlers attached.
        OnMissionListUpdated();
        foreach(MarkerInfo marker in ARMarkerManager.Instance.GetGPSMarkers.Values)
        {
            AddMarker(marker);
        }
        ARMarkerManager.markerListLoaded += OnMissionListUpdated;  
        ARMarkerManager.markerEvent += AddMarker; 
        ARMarkerManager.removeMarkerEvent += RemoveMarker; 
        ARMarkerManager.selectEvent += OnMarkerSelected;
        TSfsManager.OnRefPointChange += SetReferencePoint;
        MapSizeController.OnMapSizeChange += OnScaleChanged;
        GameStateManager.GeoCoordinateUpdated += GeoCoordinateUpdated;
        // Both markerMovedEvent and selectEvent bind to OnMarkerSelected; the compiler picks the
        // overload whose parameters match each event's delegate type.
        ARMarkerManager.markerMovedEvent += OnMarkerSelected;

        // Shows the reference point that SmartfoxManager already holds. The arguments are passed
        // as longitude, then latitude.
        SetReferencePoint(SmartfoxManager.instance.isRefPointSet,SmartfoxManager.instance.refLongitude,SmartfoxManager.instance.refLatitude);

    }

    /// <summary>
    /// Removes each of the eight handlers added in Start, so the static events stop calling a
    /// destroyed map.
    /// </summary>
    private void OnDestroy() {
        ARMarkerManager.markerEvent -= AddMarker;
        ARMarkerManager.removeMarkerEvent -= RemoveMarker;
        ARMarkerManager.selectEvent -= OnMarkerSelected;
        TSfsManager.OnRefPointChange -= SetReferencePoint;
        ARMarkerManager.markerMovedEvent -= OnMarkerSelected;
        MapSizeController.OnMapSizeChange -= OnScaleChanged;
        ARMarkerManager.markerListLoaded -= OnMissionListUpdated;
        GameStateManager.GeoCoordinateUpdated -= GeoCoordinateUpdated;
    }
    /// <summary>
    /// Only the waypoint icons are destroyed and rebuilt here. The fixed markers are then re-added
    /// through AddMarker, which sorts them by type.
    /// </summary>
    void OnMissionListUpdated()
    {
        

        foreach(ARMarkerMapItem item in ARWaypointsDict.Values){
            Destroy(item.gameObject);
        }
        ARWaypointsDict.Clear();
        foreach(MarkerInfo marker in ARMarkerManager.Instance.fixedMarkers.Values)
        {
            AddMarker(marker);
        }
    }
    
    /// <summary>
    /// Repositions a moved marker. An ID found only in ARWaypointsDict, or in neither dictionary,
    /// is ignored.
    /// </summary>
    private void OnMarkerSelected(MarkerInfo target)
    {
        if(ARMarkersDict.ContainsKey(target.ID)){
            int key = target.ID;
            
                // Scale the waypoint according to the zoom level
                float x = (float)((GameManager.CenterLongitude - target.long_italuge) * GameManager.CenterScaleX);
                float y = (float)((GameManager.CenterLatitude - target.lat_itatuge) * GameManager.CenterScaleY);
                ARMarkersDict[key].GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        }
    }
    /// <summary>
    /// Re-applies the position formula to every icon in both dictionaries so that all icons follow
    /// a new GameManager centre.
    /// </summary>
    private void GeoCoordinateUpdated()
    {
        foreach(ARMarkerMapItem item in ARMarkersDict.Values){
            float x = (float)((GameManager.CenterLongitude - item.marker.long_italuge) * GameManager.CenterScaleX);
            float y = (float)((GameManager.CenterLatitude - item.marker.lat_itatuge) * GameManager.CenterScaleY);
            item.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        }
        foreach(ARMarkerMapItem wayItme in ARWaypointsDict.Values){
            float x = (float)((GameManager.CenterLongitude - wayItme.marker.long_italuge) * GameManager.CenterScaleX);
            float y = (float)((GameManager.CenterLatitude - wayItme.marker.lat_itatuge) * GameManager.CenterScaleY);
            wayItme.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        }
    }
    private void AddMarker(MarkerInfo marker) {
        bool isWaypoint = marker.type == 3 || marker.type == 4;

        GameObject markerObject = Instantiate(ARMakerMapItemLPrefab, objectsParent, false);
        // Scale the waypoint according to the zoom level
        float x = (float)((GameManager.CenterLongitude - marker.long_italuge) * GameManager.CenterScaleX);
        float y = (float)((GameManager.CenterLatitude - marker.lat_itatuge) * GameManager.CenterScaleY);
        markerObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);

        ARMarkerMapItem item = markerObject.GetComponent<ARMarkerMapItem>();
        // Instantiate runs the item's Awake on an active prefab, so its Image is already fetched
        // when Load sets the sprite.
        item.Load( marker.ID.ToString(), marker.type);

        // Icons are clickable only outside pilot view. A click sends the marker's ID and waypoint
        // flag back through ARMarkerManager.SelectMarker.
        if(!GameManager.isPilotView)
        {
            markerObject.GetComponent<Button>().onClick.AddListener(() => ARMarkerManager.Instance.SelectMarker(marker.ID,isWaypoint));
        }

        if(isWaypoint){
            // Dictionary.Add throws if the ID is already in the target dictionary.
            ARWaypointsDict.Add(marker.ID, item);
        }else{
            ARMarkersDict.Add(marker.ID, item);
        }

        item.marker = marker;
        // Type 4 items get their image URL here, before Unity calls the item's Start, which begins
        // the download.
        if(marker.type == 4)
        {
            item.imageUrl = marker.image;
            item.description = marker.placeName;
        }

    }
    /// <summary>
    /// Only non-waypoint icons are handled here. The indexer throws KeyNotFoundException for a key
    /// that is not in ARMarkersDict.
    /// </summary>
    private void RemoveMarker(int key){
        Destroy(ARMarkersDict[key].gameObject);
        ARMarkersDict.Remove(key);
    }
    /// <summary>
    /// Clears the previous selection in both dictionaries first. A key of -1 stops there, leaving
    /// nothing selected while selectMarkerKey keeps the old key.
    /// </summary>
    private void OnMarkerSelected(int key,bool isWaypoint){
        Debug.Log("Marker selected");
        if(ARMarkersDict.ContainsKey(selectMarkerKey)){
            ARMarkersDict[selectMarkerKey].SetSelect(false);
        }
        if(ARWaypointsDict.ContainsKey(selectMarkerKey)){
            ARWaypointsDict[selectMarkerKey].SetSelect(false);
        }

        if(key == -1) return;

        if(isWaypoint){
            ARWaypointsDict[key].SetSelect(true);
            // Only ground camera icon has photo
            if(ARWaypointsDict[key].imageTexture != null){
                DisplayMarkerDisplay(key);
            }
        }else{
            ARMarkersDict[key].SetSelect(true);
        }
        
        selectMarkerKey = key;

    }
    /// <summary>
    /// Fills the detail panel from a waypoint item. A key that is not in ARWaypointsDict throws at
    /// its first lookup.
    /// </summary>
    public void DisplayMarkerDisplay(int key){
        Debug.Log(" marker selected disaplay" + key);
        if(displayObject != null) displayObject.SetActive(true);

        if(displayImage != null){
            displayImage.gameObject.SetActive(true);
            displayImage.texture = ARWaypointsDict[key].imageTexture;
            displayText.text = ARWaypointsDict[key].description;
        }
        if(displayNumText != null){
            displayNumText.text = key.ToString();
        }
        if(displayHeaderText != null){
            displayHeaderText.text = ARWaypointsDict[key].placeName;
        }

        if(ARWaypointsDict.ContainsKey(lastSelectedKey)){
            ARWaypointsDict[lastSelectedKey].SetSelect(false);
        }

        ARWaypointsDict[key].SetSelect(true);
        lastSelectedKey = key;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log("pointer click 0");
        // Clicks count only in flight preview or during a mission.
        if(!GameStateManager.isFlightPreview && !GameStateManager.IsMission) return;

        Debug.Log("pointer click ");
        if(MouseFuntionSelection.isAddNewMarkerEnabled() && !GameManager.isPilotView)
        {
            Debug.Log("pointer click 1");
            
            // Select the marker you have clicked (or tapped) and create a new marker on the next click.

            Vector2 localCursor;
            // Converts the screen click into this rect's local space and gives up if the click
            // cannot be mapped onto the rect's plane.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(this.GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out localCursor)) return;
            Debug.Log("LocalCursor:" + localCursor);

            // This inverts the icon formula: a local x of 50 with CenterScaleX 1000 gives
            // CenterLongitude − 0.05, which is where an icon at x 50 would sit.
            var lon = (GameManager.CenterLongitude - localCursor.x / GameManager.CenterScaleX);
            var lat = (GameManager.CenterLatitude - localCursor.y / GameManager.CenterScaleY);

            ARMarkerManager.AddMarkerLocalPostion(lon, lat);
        }

    }  
    public void SetReferencePoint(bool isSet, double longitude, double latitude)
    {
        if(referencePoint == null) return;

        if(isSet)
        {
            referencePoint.gameObject.SetActive(true);
            float x = (float)((GameManager.CenterLongitude - longitude) * GameManager.CenterScaleX);
            float y = (float)((GameManager.CenterLatitude - latitude) * GameManager.CenterScaleY);
            referencePoint.anchoredPosition = new Vector2(x, y);
        }
        else 
        {
            referencePoint.gameObject.SetActive(false);
        
        }
    }
    /// <summary>
    /// On the big map the icons are halved in size. Only ARMarkersDict items are rescaled, so
    /// waypoint icons keep their scale.
    /// </summary>
    private void OnScaleChanged(bool isBigMap)
    {
        Vector3 iconSize = Vector3.one;
        if(isBigMap)
        {
            iconSize = new Vector3(0.5f,0.5f,0.5f);
        }

        foreach(ARMarkerMapItem item in ARMarkersDict.Values){
            item.transform.localScale = iconSize;
        }
    }
}
