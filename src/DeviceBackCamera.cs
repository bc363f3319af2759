using Mapbox.Json;
using UnityEngine;

/// <summary>
/// Listens for the device camera switch and shows the device camera or the drone's video.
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

    /// <summary>
    /// The device camera's output shows in place of the drone's video while it is on.
    /// </summary>
    public void SetDeviceCam(bool enable)
    {
        Debug.Log("SetDeviceCam" + enable.ToString());
        enableDeviceCamera = enable;
        deviceCamOutput.SetActive(enable);
        droneOutput.SetActive(!enable);
    }
}
