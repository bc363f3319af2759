/*
 * Shows the cross object only while the base station's reported yaw is within two degrees of -90,
 * checked on each rotation event.
 */
using UnityEngine;

public class Tilt90Cross : MonoBehaviour
{
    public GameObject crossObject;
    void Start()
    {
        SmartfoxManager.onBasestationRotation += UpdateTime;
    }

    private void OnDestroy()
    {
        SmartfoxManager.onBasestationRotation -= UpdateTime;
    }

    private void UpdateTime(float yaw, float pitch, float roll, int ID)
    {
        // The bounds are inclusive: -92 and -88 both count.
        if (yaw >= -92 && yaw <= -88)
        {
            crossObject.SetActive(true);
        }
        else
        {
            crossObject.SetActive(false);
        }
    }
}
