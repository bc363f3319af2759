/*
 * A left-side info window that reacts to ControlRoomManager events. Selecting a drone shows the
 * drone panel with telemetry, hiding some rows for gimbals, and telemetry updates rewrite the
 * texts. Selecting a mission shows the camera panel filled from that mission's info fields. Both
 * paths pass a stream URL to SetVideoURL, which recreates the media player only when the URL
 * changes and shows a no-video overlay until the first frame arrives. Maximize toggles between two
 * fixed window sizes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SectorRoomLeftWindow : MonoBehaviour
{
    [SerializeField] private GameObject videoPlayerPrefab;

    [SerializeField] private TMP_Text battaryText;
    [SerializeField] private TMP_Text speedText;
    [SerializeField] private TMP_Text compassText;
    [SerializeField] private TMP_Text signalText;
    [SerializeField] private TMP_Text altitudeText;
    [SerializeField] private TMP_Text userText;
    [SerializeField] private TMP_Text leftCodeText;
    [SerializeField] private TMP_Text observerCodeText;

    [SerializeField] private TMP_Text cameraNameText;
    [SerializeField] private Image cameraTypeImage;
    [SerializeField] private Sprite[] cameraTypeSprite;
    [SerializeField] private TMP_Text hFOVText;
    [SerializeField] private TMP_Text vFOVText;
    [SerializeField] private TMP_Text cameraTiltText;
    [SerializeField] private TMP_Text cameraAngleText;
    
    [SerializeField] private GameObject dronePanel;
    [SerializeField] private GameObject cameraPanel;
    
    [SerializeField] private GameObject noVideoObject;
    [SerializeField] private Image maximizeButtonImage;
    [SerializeField] private Sprite maximizeSprite;
    [SerializeField] private Sprite minimizeSprite;
    private bool maximized;

    private MediaPlayerCtrl _mediaPlayerClient1;


    // Start is called before the first frame update
    void Start()
    {
        // Subscribing in Start means events raised before Start are not received.
        ControlRoomManager.selectDroneEvent += SetDroneInfoOnUI;
        ControlRoomManager.updatedroneInfoEvent += UpdateDroneInfoOnUI;
        ControlRoomManager.selectMissionEvent += SetCameraInfoOnUI;
    }

    private void OnDestroy()
    {
        ControlRoomManager.selectDroneEvent -= SetDroneInfoOnUI;
        ControlRoomManager.selectMissionEvent -= SetCameraInfoOnUI;
        ControlRoomManager.updatedroneInfoEvent -= UpdateDroneInfoOnUI;
    }

    /// <summary>
    /// A null drone stands for deselection, which tears down the player and hides the drone panel.
    /// </summary>
    public void SetDroneInfoOnUI(ControlRoomMarker drone)
    {
        if (drone == null)
        {
            noVideoObject.SetActive(true);

            if (_mediaPlayerClient1 != null)
                Destroy(_mediaPlayerClient1.gameObject);
            _mediaPlayerClient1 = null;
           
            dronePanel.SetActive(false);
            // Clearing the remembered URL makes selecting the same stream again rebuild the
            // player, since SetVideoURL skips a matching URL.
            lastVideoURL = "";
            return;
        }

		// Gimbals hide the speed, signal, altitude and observer-code rows, and other types turn
		// them back on because the rows persist between selections.
		if( drone.type == ESType.GIMBAL )
		{
            // gimbal
            speedText.transform.parent.gameObject.SetActive(false);
            signalText.transform.parent.gameObject.SetActive(false);
            altitudeText.transform.parent.gameObject.SetActive(false);
            observerCodeText.transform.parent.gameObject.SetActive(false);
        }
		else
		{
            speedText.transform.parent.gameObject.SetActive(true);
            signalText.transform.parent.gameObject.SetActive(true);
            altitudeText.transform.parent.gameObject.SetActive(true);
            observerCodeText.transform.parent.gameObject.SetActive(true);
        }

        UpdateDroneInfoOnUI(drone);
        dronePanel.SetActive(true);
        // Only one of the drone and camera panels is shown at a time.
        cameraPanel.SetActive(false);
        // drone.url must not be null, because SetVideoURL calls Equals on it.
        SetVideoURL(drone.url);
    }

    /// <summary>
    /// The marker must not be null, and the int casts truncate, so a speed of 12.9 shows as "12
    /// mph".
    /// </summary>
    void UpdateDroneInfoOnUI(ControlRoomMarker drone)
    {
        battaryText.text = drone.battery.ToString() + "%";
        speedText.text = ((int)drone.speed).ToString() + " mph";
        compassText.text = ((int)drone.heading).ToString() + " DEG";
        signalText.text = drone.SignalStrength.ToString() + "%";
        altitudeText.text = ((int)drone.altitude).ToString() + " ft";
        userText.text = drone.fName;
        leftCodeText.text = drone.la.ToString() ?? "";
        observerCodeText.text = drone.lo.ToString() ?? "";
    }

    public void SetCameraInfoOnUI(MissionInfo cam)
    {
        dronePanel.SetActive(false);
        cameraPanel.SetActive(true);

        // Each key is read from info as spelled here; a different key name yields no
        // value.
        cameraNameText.text = cam.info["camerea_name"].str;
        vFOVText.text = cam.info["vfov"].str;
        hFOVText.text = cam.info["hfov"].str;
        // A failed parse leaves the type at 0.
        int _conttructor_type = 0;
        int.TryParse(cam.info["camera_type"].str, out _conttructor_type);
        // The type indexes the sprite array, so "2" needs at least three sprites or this throws.
        cameraTypeImage.sprite = cameraTypeSprite[_conttructor_type];
        // SetNativeSize resizes the image to the new sprite's pixel size.
        cameraTypeImage.SetNativeSize();
        cameraTiltText.text = cam.info["tilt"].str;
        cameraAngleText.text = cam.info["camera_degrees"].str;
        SetVideoURL(cam.info["publish_url"].str);
    }

    private string lastVideoURL = "";

    /// <summary>
    /// A repeated URL leaves the current playback untouched, and a new one shows the overlay,
    /// replaces the player and waits for its first frame.
    /// </summary>
    void SetVideoURL(string url)
    {
        Debug.Log("video url " +url);
        if (!url.Equals(lastVideoURL))
        {
            noVideoObject.SetActive(true);

            if (_mediaPlayerClient1 != null)
                Destroy(_mediaPlayerClient1.gameObject);
            // Without a parent argument, the new player is placed at the scene root.
            GameObject mpClient1Object = Instantiate(videoPlayerPrefab);
            _mediaPlayerClient1 = mpClient1Object.GetComponent<MediaPlayerCtrl>();
            _mediaPlayerClient1.m_strFileName = url;
            lastVideoURL = url;
            // The handler hides the overlay once this player's first frame is ready.
            _mediaPlayerClient1.OnVideoFirstFrameReady += FirstFrameReady;
        }
    }

    void FirstFrameReady()
    {
        noVideoObject.SetActive(false);
    }


    public void ZoomIn()
    {
    }
    
    public void ZoomOut()
    {
    }

    /// <summary>
    /// The window starts unmaximized, so the first call doubles it from 434×270 to 868×540, and the
    /// next call restores it.
    /// </summary>
    public void Maximize()
    {
        maximized = !maximized;
        if(maximized)
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(868, 540);
            maximizeButtonImage.sprite = minimizeSprite;
        }
        else
        {
            GetComponent<RectTransform>().sizeDelta = new Vector2(434, 270);
            maximizeButtonImage.sprite = maximizeSprite;
        }
    }
}
