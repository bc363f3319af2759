/*
 * Places drone and camera markers and geographic polylines as children of this object over a
 * Mapbox map. Every frame, Update re-projects each tracked marker's coordinate and each line's
 * points to world positions, so they follow map panning and zooming. The create methods add items
 * to the tracking lists, and the remove methods take them out and destroy their objects.
 * ChangeMapType switches the imagery between satellite and streets.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Mapbox.Unity.Map;
using Mapbox.Unity.MeshGeneration.Data;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using UnityEngine.UI;

public class MapMarkersMapbox : MonoBehaviour
{
    [SerializeField] private AbstractMap map;
    [SerializeField] private GameObject droneMarkerPrefab;
    [SerializeField] private GameObject cameraMarkerPrefab;
    [SerializeField] private GameObject mapLinePrefab;

    private List<MapMarker> allMarkers;
    private Vector2d[] waypoints;

    private List<MapLine> allLines = new List<MapLine>();

    private float lineWidth = 0.1f;

    // Start is called before the first frame update
    void Start()
    {
        // The marker list is created here, so the create methods must not run before Start.
        allMarkers = new List<MapMarker>();
    }

    // Update is called once per frame
    void Update()
    {
        
        for (int i = 0, l = allMarkers.Count; i < l; i++)
        {
            allMarkers[i].markerTrans.localPosition = map.GeoToWorldPosition(allMarkers[i].geoLoaction, false);
        }
        
        foreach (MapLine line in allLines)
        {
            for (int i = 0; i < line.positions.Length; i++)
            {
                Vector3 temPos = map.GeoToWorldPosition(line.positions[i], false);
                // Line points are lifted to a height of 0.01 in Update only, so a line built in
                // CreateLine keeps its projected height until the next frame.
                temPos.y = 0.01f;
                line.line.SetPosition(i, temPos);
            }
            // The width follows the map scale, so a scale of 2 gives 0.1 × 2 = 0.2.
            line.line.widthMultiplier = lineWidth * map.WorldRelativeScale;
        }
    }


    public DroneMarker createDroneMarker(double lat, double lon)
    {
        // The prefab needs a DroneMarker component, or the next lines fail on null.
        GameObject marker = Instantiate(droneMarkerPrefab, this.transform);
        marker.transform.localPosition = map.GeoToWorldPosition((new Vector2d(lat, lon)), false);
        DroneMarker droneObj = marker.GetComponent<DroneMarker>();
        allMarkers.Add(droneObj);
        // Update repositions the marker from this coordinate every frame after this.
        droneObj.geoLoaction = new Vector2d(lat, lon);
        return droneObj;
    }

    public CameraMarker createCameraMarker(double lat, double lon)
    {
        GameObject marker = Instantiate(cameraMarkerPrefab, this.transform);
        marker.transform.localPosition = map.GeoToWorldPosition((new Vector2d(lat, lon)), false);
        // CameraMarker is stored in the MapMarker list, so it must derive from MapMarker.
        CameraMarker cameraObj = marker.GetComponent<CameraMarker>();
        allMarkers.Add(cameraObj);
        cameraObj.geoLoaction = new Vector2d(lat, lon);
        return cameraObj;
    }

    /// <summary>
    /// Removing it from the list first means Update stops touching the marker before it is
    /// destroyed.
    /// </summary>
    public void RemoveMarker(MapMarker marker)
    {
        allMarkers.Remove(marker);
        Destroy(marker.gameObject);
    }


    public MapLine CreateLine(Vector2d[] _GeoPoints)
    {
        GameObject lineObj = Instantiate(mapLinePrefab, this.transform);
        MapLine mLine = new MapLine();
        // The caller's array is kept, not copied, so later edits to its elements move the line on
        // the next Update.
        mLine.positions = _GeoPoints;
        mLine.line = lineObj.GetComponent<LineRenderer>();
        Vector3[] wPoints = new Vector3[_GeoPoints.Length];
        // The position count is fixed here from the array length, and Update writes one point per
        // element.
        mLine.line.positionCount = _GeoPoints.Length;
        for (int i = 0; i < _GeoPoints.Length; i++)
        {
            wPoints[i] = map.GeoToWorldPosition(_GeoPoints[i], false);
        }
        mLine.line.SetPositions(wPoints);
        allLines.Add(mLine);
        return mLine;
    }

    public void RemoveLine(MapLine mapLine)
    {
        allLines.Remove(mapLine);
        Destroy(mapLine.line.gameObject);
    }

    public void ChangeMapType(bool showSatellite)
    {
        if (showSatellite)
            map.ImageLayer.SetLayerSource(ImagerySourceType.MapboxSatellite);
        else
            map.ImageLayer.SetLayerSource(ImagerySourceType.MapboxStreets);
    }
}

/// <summary>
/// Pairs geographic points with the renderer that draws them, index for index.
/// </summary>
public class MapLine
{
    public Vector2d[] positions;
    public LineRenderer line;
}
