using TMPro;
using UnityEngine;

public class DroneMarker3D : MonoBehaviour
{
    public TMP_Text droneNameText;
    public TMP_Text dronePosText;
    public Transform billboardTrans;
    public float scaleFactor = 0.05f;


    private Vector3 targetPosition = Vector3.zero;

    private Quaternion targetOrientation = Quaternion.identity;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Moves 30% of the remaining distance each frame, smoothing between network updates in a
        // frame-rate dependent way.
        transform.localPosition = Vector3.Lerp( transform.localPosition, targetPosition, 0.3f );
        transform.localRotation = Quaternion.Lerp( transform.localRotation, targetOrientation, 0.3f );
    }

    private void LateUpdate()
    {
        if( ARSystem.instance.droneCameraTranform != null){
            // Orient the billboard so that it is facing the camera, and set the size according to how distant it is :
            billboardTrans.LookAt( transform.position + ARSystem.instance.droneCameraTranform.rotation * Vector3.forward, ARSystem.instance.droneCameraTranform.rotation * Vector3.up );
            // Scale grows with distance so the label keeps a steady size on screen; at 100 units
            // and 0.05 it is 5.
            billboardTrans.localScale = Vector3.one * Vector3.Distance( transform.position, ARSystem.instance.droneCameraTranform.position ) * scaleFactor;
        }
        
    }   


    /// <summary>
    /// The heading argument is used as the height (Y) of the target, not as a rotation.
    /// </summary>
    public void UpdatePosition( double lat, double lon, double heading ){

        float x;
        float z;

        // Uses the ControlRoomManager centre (the sector's), as the 3D drone and the flight-plan
        // markers do.
        var longitudeShift = Mathf.Cos ((float)ControlRoomManager.centerLat * Mathf.Deg2Rad) ;
      
        x = (float)( ( lon - ControlRoomManager.centerLon) * longitudeShift) * 364173f;
        z = (float)( lat - ControlRoomManager.centerLat) * 364173f;
        

        targetPosition = new Vector3( (float)x, (float)heading, (float)z );

    }

    public void UpdateOrientation( float degree ){

        targetOrientation = Quaternion.Euler( 0, (float)degree, 0);

    }
}
