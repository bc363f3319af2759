/*
 * Prints XR diagnostics. Start logs the main camera's stereo separation and sends a one-second,
 * half-strength haptic pulse to each left-hand device that returns haptic capabilities.
 * PollDevices, when called, keeps the first left-hand device, logs and buzzes when its menu button
 * is released, and logs index-trigger presses reported by XRManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;

public class VRInputTest : MonoBehaviour
{
    InputDevice device;
    bool triggerDown;

     void Start()
    {
        Debug.Log("stereo separation" + Camera.main.stereoSeparation.ToString());



        List<InputDevice> devices = new List<InputDevice>();
        InputDevices.GetDevicesWithCharacteristics(InputDeviceCharacteristics.Left, devices);

        // This loop variable shadows the device field, which stays unchanged here.
        foreach (var device in devices)
        {
            HapticCapabilities capabilities;
            // The impulse is sent whenever capabilities can be read; supportsImpulse is only
            // logged.
            if (device.TryGetHapticCapabilities(out capabilities))
            {
                Debug.Log("haptics " + capabilities.supportsImpulse.ToString());
                uint channel = 0;
                float amplitude = 0.5f;
                float duration = 1f;
                device.SendHapticImpulse(channel, amplitude, duration);
            }
        }



    }

    bool lastMenuClick = false;

     void PollDevices()
    {
 
        List<InputDevice> devices = new List<InputDevice>();
        InputDevices.GetDevicesWithCharacteristics(InputDeviceCharacteristics.Left, devices);

        // If no device is found, the previously stored device, or the default InputDevice, is
        // used.
        if (devices.Count > 0)
        {
            device = devices[0];
        }

        bool menuClick;
        device.TryGetFeatureValue(CommonUsages.menuButton, out menuClick);
        // Edge detection: this fires only on the call where the button goes from pressed to
        // released.
        if (lastMenuClick && !menuClick)
        {
            Debug.Log("Menu clicked");
            // Channel 0, full amplitude, one second.
            device.SendHapticImpulse(0,1,1);
        }
        lastMenuClick = menuClick;

        if(XRManager.Instance.GetButtonDown(XRManager.ControllerButton.PrimaryIndexTrigger)){
            Debug.Log("left down");
            // When the left trigger is down, this return skips the right-trigger check for that
            // call.
            return;
        }

        if(XRManager.Instance.GetRightButtonDown(XRManager.ControllerButton.PrimaryIndexTrigger)){
            Debug.Log("right down");
        }
    }
}
