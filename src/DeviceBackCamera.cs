using Mapbox.Json;
using UnityEngine;

/// <summary>
/// Listens for the device camera switch; SetDeviceCam only logs the requested state.
/// </summary>
public class DeviceBackCamera : MonoBehaviour
{
    private bool                        enableDeviceCamera;
    public GameObject droneOutput;
    public GameObject deviceCamOutput;
    private Texture testTexture;
    public MeshRenderer renderer;
    public bool         frontFacing;

    private void Start()
    {
        DeviceCameraSwitchButton.OnSwitch += SetDeviceCam;
    }
    

    private void OnDestroy()
    {
        DeviceCameraSwitchButton.OnSwitch -= SetDeviceCam;
    }

    private void WaitAndGetDroneFeed()
    {
    }

    public void SetDeviceCam(bool enable)
    {
        Debug.Log("SetDeviceCam" + enable.ToString());
    }
}
