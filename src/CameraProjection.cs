/*
 * Sets the camera's field of view from a zoom level that eases toward a target. Zoom values arrive
 * as integer percentages from ZoomControl.zoomUpdate or from network "zoom" messages, and both go
 * through OnZoomValue, which restarts the transition from the current level. Update advances the
 * transition for about one second and recomputes the FOV each frame. UpdateFOV uses the device or
 * ground camera settings when their switch is enabled, and otherwise interpolates between
 * GameManager's normal and zoomed FOV.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

[RequireComponent(typeof(Camera))]
public class CameraProjection : MonoBehaviour
{
    public float left = -0.2f;
    public float right = 0.2f;

    public float top = 0.2f;
    public float bottom = -0.2f;
    
    public float fovH = 75f;//75
    public float fovV = 42f;//42
    
    public float zoomLevelCurrent;
    
    private float zoomLevelStart;
    
    public float zoomLevelTarget;
    
    private float zoomLevelEnd;
    
    public int debugzoomLevel;

    Camera cam;
    private void Awake()
    {
        cam = GetComponent<Camera>();
        // Subscribed in Awake, so Network.MessageDispatcher.Instance must already exist.
        Network.MessageDispatcher.Instance.AddMessageListener("zoom", receiveZoomValues);
        
        ZoomControl.zoomUpdate += OnZoomValue;
    }

    private void OnDestroy()
    {
        Network.MessageDispatcher.Instance.RemoveMessageListener("zoom", receiveZoomValues);
        ZoomControl.zoomUpdate -= OnZoomValue;
    }

    // Start is called before the first frame update
    void Start()
    {
        UpdateFOV();
    }

    // Update is called once per frame
    void Update()
    {
        if(zoomLevelEnd > 1)
            return;
        zoomLevelEnd += Time.deltaTime;
        // zoomLevelEnd is the interpolation parameter, and Lerp clamps it at 1, so the last step
        // lands on the target.
        zoomLevelCurrent = Mathf.Lerp(zoomLevelStart, zoomLevelTarget, zoomLevelEnd);
        UpdateFOV();
    }

    private void OnZoomValue(int zoomValue)
    {
        zoomLevelStart = zoomLevelCurrent;
        // Percent to fraction: 50 gives 0.5, halfway between the normal and zoomed FOV.
        zoomLevelTarget = zoomValue/(float)100;
        zoomLevelEnd = 0;
    }

    public void receiveZoomValues (Sfs2X.Core.BaseEvent evt)
	{  
		ISFSObject dt = (SFSObject)evt.Params[ "data" ];
		int value = dt.GetInt("val");

        OnZoomValue(value);
	}

    void UpdateFOV()
    {
        if (DeviceCameraSwitchButton.isEnable)
        {
            fovH = DeviceCameraSettings.hFOV;
            fovV = DeviceCameraSettings.vFOV;
        }
        else if (GroundCameraSwitchButton.isEnable)
        {
            fovH = GameManager.groundCameraHFOV;
            fovV = GameManager.groundCameraVFOV;
        }
        else
        {
            fovH = Mathf.Lerp(GameManager.fieldOfViewX, GameManager.zoomFieldOfViewX, zoomLevelCurrent);
            fovV = Mathf.Lerp(GameManager.fieldOfViewY, GameManager.zoomFieldOfViewY, zoomLevelCurrent);
        }
            // Unity's fieldOfView is vertical, so it is derived from fovH at a fixed 16:9 aspect,
            // which replaces the fovV values set in the branches above.
            fovV = Camera.HorizontalToVerticalFieldOfView(fovH, 16.0f / 9.0f);
        cam.fieldOfView = fovV;
	}
}
