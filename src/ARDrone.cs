/*
 * Moves a DroneTransform-based object from base-station events, or holds it at a mission's camera
 * pose. Position and rotation events reach the base targets only for the seat that matches
 * ControlRoomManager.selectedDrone. Selecting a mission sets cameraSelected, which halts the base
 * Update and both handlers, and places the object from the mission's camera fields. Selecting a
 * drone clears the flag and picks the rotation mode.
 */
using UnityEngine;
using Sfs2X;
using Sfs2X.Logging;
using Sfs2X.Entities;
using Sfs2X.Requests;
using Sfs2X.Util;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
public class ARDrone : DroneTransform
{
    /// <summary>
    /// While true, Update and both base-station handlers return early, so the pose set by
    /// OnCameraChanged stays put.
    /// </summary>
    public bool cameraSelected;

    private bool isGimbal;
    protected override double CenterLongitude => ControlRoomManager.centerLon;
    protected override double CenterLatitude => ControlRoomManager.centerLat;
    // Start is called before the first frame update
    void Start()
    {
        SmartfoxManager.onBasestationRotation += UpdatePosition;
        SmartfoxManager.instance.onBasestationLocal += UpdateMapPosition;
        SmartfoxManager.instance.onTakeOff += OnTakeOff;
        ControlRoomManager.selectMissionEvent += OnCameraChanged;
        ControlRoomManager.selectDroneEvent += OnCameraDeselected;
    }
    /// <summary>
    /// Without these removals, the events would keep calling this object after it is destroyed.
    /// </summary>
    private void OnDestroy() {
        SmartfoxManager.onBasestationRotation -= UpdatePosition;
        SmartfoxManager.instance.onBasestationLocal -= UpdateMapPosition;
        SmartfoxManager.instance.onTakeOff -= OnTakeOff;
        ControlRoomManager.selectMissionEvent -= OnCameraChanged;
        ControlRoomManager.selectDroneEvent -= OnCameraDeselected;
    }

    // Update is called once per frame
    protected override void Update()
    {
        if(cameraSelected)return;
       
        base.Update();
            
    
        
    }
    private void UpdateMapPosition(double latitude, double longitude, double altitude, int seatNo)
    {
        if(cameraSelected)return;
        if(seatNo == ControlRoomManager.selectedDrone)
        {
            base.SetTargetPosition(latitude, longitude, altitude, seatNo);
        }
    }
    private void UpdatePosition(float x, float y, float z, int seatNo)
    {
        if(cameraSelected)return;
       
        if(seatNo == ControlRoomManager.selectedDrone)
        {
            base.SetTargetRotation(x,y,z, seatNo);
        }
    }
    public void OnCameraChanged(MissionInfo control)
    {
        
        cameraSelected = true;
        double lon = 0;
        double lat = 0;
        // A failed parse leaves 0, so a malformed coordinate places the camera as if at latitude
        // or longitude 0.
        double.TryParse(control.info["camera_lat"].str, out lat);
        double.TryParse(control.info["camera_lng"].str, out lon);
        
        
        // Longitude offsets are scaled by the cosine of the centre latitude. At a centre latitude
        // of 60 the factor is 0.5, so 0.001 degrees east gives x = 0.001 × 0.5 × 364173 ≈ 182.1,
        // while 0.001 degrees north gives z ≈ 364.2.
        var longitudeShift = Mathf.Cos ((float)ControlRoomManager.centerLat * Mathf.Deg2Rad) ;
        
        float x = (float)( ( lon - ControlRoomManager.centerLon) * longitudeShift) * 364173f;
        float z = (float)( lat - ControlRoomManager.centerLat) * 364173f;

        transform.localPosition = new Vector3(x,0,z);

        int tilt = 0;
        int camera_degrees= 0;
        
        // These are parsed as integers, so a value such as "12.5" fails and leaves 0 degrees.
        int.TryParse(control.info["tilt"].str, out tilt);
        int.TryParse(control.info["camera_degrees"].str, out camera_degrees);

        transform.localRotation = Quaternion.Euler(tilt,camera_degrees,0f);
        
    }
    public void OnCameraDeselected(ControlRoomMarker control)
    {
        cameraSelected = false;

        // Gimbal or turret
        if(control != null){
            if(control.type == ESType.GIMBAL){
                isGimbal = true;
                rotationSimpleSlerp = true;
            }else{
                rotationSimpleSlerp = false;
                isGimbal = false;
            }
        }
        
    }

    public void ARCameraLookAt(double targetLat, double targetLon)
    {
        cameraSelected = true;

    }
}
