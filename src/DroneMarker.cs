/*
 * A MapMarker subclass that holds UI references for the name, markerSN, speed, height, battery,
 * button and transform, with no behavior.
 */
using System.Net.NetworkInformation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DroneMarker : MapMarker
{
    public TMP_Text markerName;
    public TMP_Text markerSN;
    public TMP_Text speedText;
    public TMP_Text heightText;
    public TMP_Text batteryText;
    public Image    batteryImage;

    public Button button;
     public RectTransform droneTrans;
   
}
