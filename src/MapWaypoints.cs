/*
 * Rebuilds a UI overlay of the selected mission's route each time MissionSelection raises
 * MissionIndexChanged. It destroys the previous Root container and creates a new one sized like
 * this RectTransform. It reads the points from MissionSelection.missionData, not from the event's
 * arguments. Each point becomes a waypoint prefab at a pixel offset from GameManager's south-west
 * corner. Consecutive points are joined by stretched, rotated line prefabs, and the first point is
 * colored green.
 */
using System;
using System.Collections.Generic;
using Mapbox.Json;
using Mapbox.Utils;
using UnityEngine;

public class MapWaypoints : MonoBehaviour
{
    [SerializeField]
    private GameObject wayPointPrefab;
    [SerializeField]
    private GameObject LinePrefab;

    private List<GameObject> waypointsObjectList = new List<GameObject>();
    private RectTransform _root;


    // Start is called before the first frame update
    private void Start()
    {
        MissionSelection.MissionIndexChanged += loadMission;
    }

    private void OnDestroy()
    {
        MissionSelection.MissionIndexChanged -= loadMission;
    }

    public void loadMission(int _missionSno, int _segmentSno)
    {
        // Destroy takes effect at the end of the frame, so the old root still exists briefly
        // beside the new one.
        if (_root != null)
            Destroy(_root.gameObject);
       
        _root = new GameObject("Root").AddComponent<RectTransform>();
        _root.SetParent(transform);
        _root.localScale = Vector3.one;
        _root.GetComponent<RectTransform>().localPosition = Vector3.zero;
        _root.GetComponent<RectTransform>().localRotation = Quaternion.identity;
        // The new root copies this object's size, so this object must have a RectTransform.
        _root.GetComponent<RectTransform>().sizeDelta = gameObject.GetComponent<RectTransform>().sizeDelta;
        
        
        if (MissionSelection.missionData["sequence_points"].Count > 0)
        {
            float topX = 0;
            float topY = 0;
            Vector3 offset = Vector3.zero;
            for (int i = 0; i < MissionSelection.missionData["sequence_points"].Count; i++)
            {
                Double lat = 0.0f;
                Double lon = 0.0f;
                // A failed parse, using the current culture, leaves the value at 0.
                double.TryParse(MissionSelection.missionData["sequence_points"][i]["latitude"].str, out lat);
                double.TryParse(MissionSelection.missionData["sequence_points"][i]["longitude"].str, out lon);
                GameObject wayPoint = Instantiate(wayPointPrefab, _root);
                // Pixel offset from the south-west corner scaled by the loaded map's per-degree
                // factor.
                float x = (float)((GameManager.southWestLongitude - lon) * GameManager.longitudeToPixel);
                // For example, with a south-west latitude of 40.0, a latitude of 40.1 and a scale
                // of 1000, y = (40.0 − 40.1) × 1000 = −100.
                float y = (float)((GameManager.southWestLatitude - lat) * GameManager.latitudeToPixel);
                wayPoint.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
                Vector3 _position = wayPoint.GetComponent<RectTransform>().localPosition;
                
                // Every point after the first gets a line from the previous point (topX, topY) to
                // this one.
                if (i != 0)
                {
                    float _directionX = topX - x;
                    float _directionY = topY - y;
                    // This is the Euclidean distance, so a previous point at (0,0) and this one at
                    // (30,40) give 50.
                    float _length = Mathf.Sqrt(_directionX * _directionX + _directionY * _directionY);
                    RectTransform line = Instantiate(LinePrefab, _root).GetComponent<RectTransform>();
                    line.sizeDelta = new Vector2(3, _length);
                    // Adding 90 turns the line's local up axis, which carries its length, toward
                    // angle + 180 degrees, pointing back at the previous point; for example,
                    // atan2(40,30) ≈ 53.13 gives a rotation of 143.13.
                    float _angle = Mathf.Atan2((y - topY), (x - topX)) * Mathf.Rad2Deg;
                    line.localRotation = Quaternion.Euler(0,0,_angle+90);
                    line.anchoredPosition = new Vector2(x, y);
                    // UI draws earlier siblings first, so the lines appear under the waypoints.
                    line.transform.SetAsFirstSibling();
                }
                else
                {
                    wayPoint.GetComponent<UnityEngine.UI.Image>().color = Color.green;
                }
                
                // The current point becomes the previous point for the next segment.
                topX = x;
                topY = y;
            }
        }
    }
}
