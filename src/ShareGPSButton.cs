/*
 * A toggle for sharing this device's location. The choice lives in GameManager.fcLocationShared,
 * is saved as 1 or 0 under the "location" preference, and gates SendLocation for each GPS fix. The
 * icon colour reflects both the sharing state and UI focus.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShareGPSButton : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    [SerializeField]
    private Image iconImage;

    [SerializeField]
    private Color normalColor = Color.white;
    [SerializeField]
    private Color selectedColor = Color.white;
    [SerializeField]
    private Color highlightColor = Color.white;
    [SerializeField]
    private Color highlightSelectColor = Color.white;

    private bool isSelect;

    void Start()
    {
        // Restores the saved choice. With no saved value, the default of 0 means sharing is off.
        GameManager.fcLocationShared = (PlayerPrefs.GetInt("location",0) == 1);
        UpdateColor();
        MobileGroundUnits.GpsLocationChanged += SendLocation;
    }

    void OnDestroy()
    {
        MobileGroundUnits.GpsLocationChanged -= SendLocation;
    }

    /// <summary>
    /// While sharing is on, each fix of this device's GPS goes to the room as "gps_lla".
    /// </summary>
    void SendLocation(double longitude, double latitude, float heading)
    {
        // The event delivers longitude first while gps_lla takes latitude first, and the altitude
        // is fixed at 0.
        if (GameManager.fcLocationShared)
            SmartfoxManager.instance.sfsPublicMessages.gps_lla(latitude, longitude, 0, heading);
    }

    public void Toggle()
    {
        GameManager.fcLocationShared = !GameManager.fcLocationShared;
        UpdateColor();
        PlayerPrefs.SetInt("location", GameManager.fcLocationShared?1:0);
        PlayerPrefs.Save();
    }
    private void UpdateColor(){
        // Picks one of four colours: off or on, each with a highlighted variant while the button
        // is focused.
        if(!GameManager.fcLocationShared){
            iconImage.color = isSelect?highlightColor:normalColor;
        }else{
            iconImage.color = isSelect?highlightSelectColor:selectedColor;
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        isSelect = true;
        UpdateColor();

    }

    public void OnDeselect(BaseEventData eventData)
    {
        isSelect = false;
        UpdateColor();
    }
}
