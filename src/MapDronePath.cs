/*
 * Moves one remote drone's icon across the minimap between the start and target map positions held
 * in its RemoteDroneData, and leaves colored dots behind. SetColor creates the template that later
 * dots are cloned from, so no trail appears until it has been called. Update also hides the icon's
 * visible graphics while the data is stale.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapDronePath : MonoBehaviour
{
    RectTransform rectTransform;

    public GameObject pathDot;
    
    [HideInInspector]
    public RemoteDroneData droneData;
    [HideInInspector]
    public Transform dotParent;

    [HideInInspector]
    public Color color;

    GameObject pathDotInstance;

    float lastX;
    float lastZ;
    float xGlobal_diff;
    float zGlobal_diff;

    // Start is called before the first frame update
    void Start()
    {
        rectTransform = GetComponent<RectTransform>();

        xScale = (float)(-(MissionData.mapWidth / (GameManager.curMission.bottomRightLon - GameManager.curMission.topLeftLon)));
        zScale = (float)(MissionData.mapHeight / (GameManager.curMission.bottomRightLat - GameManager.curMission.topLeftLat));
    }

    public void SetColor(Color color)
    {
        // The template dot is created without a parent, and each trail dot is cloned from it, so
        // they all share its color.
        pathDotInstance = Instantiate(pathDot);
        pathDotInstance.GetComponent<Image>().color = color;
    }

    float xScale = 1;
    float zScale = 1;

    bool iconHidden;
    readonly List<Graphic> hiddenGraphics = new List<Graphic>();

    // Update is called once per frame
    void Update()
    {
        // Hides the icon after 7 seconds without an update; Update keeps running and shows it
        // again once updates resume.
        bool stale = Time.time - droneData.timeStamp > 7;
        if (stale != iconHidden)
        {
            iconHidden = stale;
            if (stale)
            {
                foreach (var g in GetComponentsInChildren<Graphic>())
                {
                    if (g.enabled)
                    {
                        g.enabled = false;
                        hiddenGraphics.Add(g);
                    }
                }
            }
            else
            {
                foreach (var g in hiddenGraphics)
                {
                    if (g != null)
                        g.enabled = true;
                }
                hiddenGraphics.Clear();
            }
        }

        // The blend factor is the seconds since the last update. Vector2.Lerp clamps it at 1, so
        // the icon reaches the target one second after an update and then stays there.
        rectTransform.anchoredPosition = Vector2.Lerp(droneData.StartMapPos, droneData.TargetMapPos, Time.time - droneData.timeStamp);
        xGlobal_diff = rectTransform.anchoredPosition.x;
        zGlobal_diff = rectTransform.anchoredPosition.y;

        var xdiff = xGlobal_diff - lastX;
        var zdiff = zGlobal_diff - lastZ;

        // Squared distance above 200, so a dot is placed each time the icon moves about 14.1 map
        // units from the last dot.
        if (xdiff * xdiff + zdiff * zdiff > 200)
        {
            lastX = xGlobal_diff;
            lastZ = zGlobal_diff;
            if (pathDotInstance != null)
            {
                Instantiate(pathDotInstance, dotParent, false).GetComponent<RectTransform>().anchoredPosition = new Vector2(xGlobal_diff, zGlobal_diff);
            }
        }
        
        // Maps the angle to 90 minus the angle, the same rotation MapControl gives its arrow.
        transform.localRotation = Quaternion.Euler(0, 0, 180 - (droneData.TargetRotAngle + 90));

    }
}
