/*
 * Drives the main drone from base station rotation and position events through the inherited
 * interpolation, with two modes that take it off that feed. Ground camera mode places the drone at
 * the mission's static camera position and angles and stops all updates. Device camera mode places
 * it from the mobile unit's GPS instead. Entering either mode unsubscribes the base station
 * handlers so network fixes cannot overwrite the placement, and leaving it subscribes them again;
 * OnDestroy removes every handler, including the GPS one.
 */
using UnityEngine;

public class MainDrone : DroneTransform
{
    [SerializeField]
    GameObject droneObject;
    [SerializeField]
    GameObject spherebject;
    bool isDeviceCam;
    bool isGroundCameraEnable;
    int cameraIndex;
    // Start is called before the first frame update
    void Start()
    {
        // The rotation event is static, so it is subscribed even without a SmartfoxManager
        // instance; the position and take-off events need the instance.
        SmartfoxManager.onBasestationRotation += SetTargetRotation;
        if(SmartfoxManager.instance != null)
        {
            SmartfoxManager.instance.onBasestationLocal += SetTargetPosition;
            SmartfoxManager.instance.onTakeOff += OnTakeOff;
        }

        DeviceCameraSwitchButton.OnSwitch += SetDeviceCam;
        GroundCameraSwitchButton.OnGroundCameraSwitch+= OnGroundCamSwitch;
        MissionSelection.GroundCameraChanged += OnMissionCameraData;
    }
    private void OnDestroy()
    {
        SmartfoxManager.onBasestationRotation -= SetTargetRotation;
        if (SmartfoxManager.instance != null)
        {
            SmartfoxManager.instance.onBasestationLocal -= SetTargetPosition;
            SmartfoxManager.instance.onTakeOff -= OnTakeOff;
        }
        DeviceCameraSwitchButton.OnSwitch -= SetDeviceCam;
        GroundCameraSwitchButton.OnGroundCameraSwitch -= OnGroundCamSwitch;
        MissionSelection.GroundCameraChanged -= OnMissionCameraData;
        MobileGroundUnits.GpsLocationChanged -= UpdateDevicePosition;
    }

    // Update is called once per frame
    protected override void Update()
    {
        // Ground camera mode skips both the interpolation and the key handling, leaving the pose
        // set by OnMissionCameraData.
        if (isGroundCameraEnable)
            return;

        // Returning before base.Update keeps the queued interpolation from moving the drone away
        // from the GPS position.
        if(isDeviceCam)
        {
            DeviceCameraMovement();
            return;
        }
       base.Update();
        if (Input.GetKeyDown(KeyCode.H))
        {
            // H cycles the index through 0, 1 and 2 and back to 0.
            cameraIndex++;
            if (cameraIndex > 2)
                cameraIndex = 0;
            if (cameraIndex == 0)
            {
                droneObject.SetActive(false);
                spherebject.SetActive(false);
            }
            else if (cameraIndex == 1)
            {
                droneObject.SetActive(false);
                spherebject.SetActive(false);
            }
            else if(cameraIndex == 2)
            {
                droneObject.SetActive(false);
                spherebject.SetActive(false);
            }

        }
    }

    //Move main drone to the ground camera position while static camera is Enabled
    void OnMissionCameraData()
    {
        if (MissionSelection.groundCameraData == null)
            return;

        double longitude = 0, latitude = 0;
        // double.TryParse leaves 0 when a value is missing or malformed, so that coordinate is
        // taken as 0 degrees.
        double.TryParse(MissionSelection.groundCameraData["camera_lat"].str, out latitude);
        double.TryParse(MissionSelection.groundCameraData["camera_lng"].str, out longitude);

        // Uses the same projection as DroneTransform without landmarks, with y fixed at 0 for a
        // ground camera.
        float kklat = Mathf.Cos((float)GameManager.CenterLatitude * Mathf.PI / 180);
        float kklong = (float)((longitude - GameManager.CenterLongitude) * kklat) * 364173f;
        float kkdist = (float)(latitude - GameManager.CenterLatitude) * 364173f;
        transform.localPosition = new Vector3(kklong, 0f, kkdist);

        int tilt = 0;
        int deg = 0;
        int.TryParse(MissionSelection.groundCameraData["tilt"].str, out tilt);
        int.TryParse(MissionSelection.groundCameraData["camera_degrees"].str, out deg);

        // tilt becomes the pitch and camera_degrees the heading.
        transform.localRotation = Quaternion.Euler(tilt, deg, 0);
    }

    //if true then Enable static camera 
    void OnGroundCamSwitch(bool enable)
    {
        isGroundCameraEnable = enable;
        if (isGroundCameraEnable)
        {
            // Unsubscribing stops network fixes from moving the drone off the ground camera pose.
            SmartfoxManager.onBasestationRotation -= SetTargetRotation;
            SmartfoxManager.instance.onBasestationLocal -= SetTargetPosition;
            OnMissionCameraData();
        }
        else
        {
            SmartfoxManager.onBasestationRotation += SetTargetRotation;
            SmartfoxManager.instance.onBasestationLocal += SetTargetPosition;
        }
    }

    //Change Mode to device cam or simulator  on button press
    public void SetDeviceCam(bool enable)
    {
        isDeviceCam = enable;
        if (isDeviceCam)
        {
            SmartfoxManager.onBasestationRotation -= SetTargetRotation;
            SmartfoxManager.instance.onBasestationLocal -= SetTargetPosition;
            // GPS updates from the mobile unit take over positioning while device camera mode is
            // on.
            MobileGroundUnits.GpsLocationChanged += UpdateDevicePosition;
        }
        else
        {
            SmartfoxManager.onBasestationRotation += SetTargetRotation;
            SmartfoxManager.instance.onBasestationLocal += SetTargetPosition;
            MobileGroundUnits.GpsLocationChanged -= UpdateDevicePosition;
        }
    }

    //Update player position with height 5m is device cam is enable
    void UpdateDevicePosition(double longitude, double latitude, float heading)
    {
        Debug.Log(" UpdatePosition");
        // Whatever heading is passed, it is replaced by 5 and used as the y height.
        heading = 5f;
        Vector3 pos;
        if (GameManager.mapWithLandMarks)
        {
            // With landmarks, each offset is centre minus fix, as in DroneTransform's landmark
            // branch.
            float kkdist2 = (float)((GameManager.CenterLongitude - longitude) * GameManager.CenterScaleX);
            float kklat2 = (float)((GameManager.CenterLatitude - latitude) * GameManager.CenterScaleY);
            pos = new Vector3(kkdist2, (float)heading, kklat2);
        }
        else
        {
            float kklat = Mathf.Cos((float)GameManager.CenterLatitude * Mathf.PI / 180);
            float kkdist = (float)((longitude - GameManager.CenterLongitude) * kklat) * 364173f;
            float kklong = (float)(latitude - GameManager.CenterLatitude) * 364173f;

            pos = new Vector3(kkdist, (float)heading, kklong);
        }


        transform.localPosition = pos;
    }
    void DeviceCameraMovement()
    {
    }
    static Quaternion ConvertRotation(Quaternion q)
    {
        // Returns the input with its z and w components negated.
        return new Quaternion(q.x, q.y, -q.z, -q.w);
    }
    public Vector3 angles = Vector3.zero;
    Quaternion staticRotation = Quaternion.Euler(90, 0, 0);
    Quaternion staticRotation_inverse = Quaternion.identity;
}
