/*
 * Sets this object's Light once at start from the room settings: intensity from brightness_level,
 * pitch from angle_above_horizon, and yaw as 180 plus angle_from_north, so 30 gives 210; without
 * room settings the scene's values remain.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class ARLight : MonoBehaviour
{
    private void Start()
    {
        if (SmartfoxManager.instance.roomSettings != null)
        {

            Light light = GetComponent<Light>();
            light.intensity = (float)SmartfoxManager.instance.roomSettings.GetDouble("brightness_level");
            light.transform.eulerAngles = new Vector3((float)SmartfoxManager.instance.roomSettings.GetDouble("angle_above_horizon"), 180 + (float)SmartfoxManager.instance.roomSettings.GetDouble("angle_from_north"), 0);
        }
    }
}
