/*
 * Central access point for XR hands and controllers. It tracks which left and right devices are
 * connected, loads their controller models, reduces their buttons to bit masks each frame and
 * decides which hand's ray is active. Update fills the clutch forces and button masks, which other
 * code such as the networked controller status and window resizing reads through public getters.
 * Update also sends haptic pulses while the active ray hits something. Device connect and
 * disconnect events keep the loaded flags and device handles current, and the recenter action
 * shifts and turns the rig.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.XR;
using UnityEngine.XR.Interaction.Toolkit;

public class XRManager : MonoBehaviour
{
    /// <summary>
    /// Each button is a single bit, so masks can be combined and tested with &amp;. Any sets every
    /// bit, so testing against it is true when any button is down.
    /// </summary>
    public enum ControllerButton : int
    {
        None = 0,
        One = 1 << 0,
        SecondaryButton = 1 << 1,
        Three = 1 << 2,
        Four = 1 << 3,
        Menu = 1 << 8,
        Back = 1 << 9,
        PrimaryShoulder = 1 << 12,
        PrimaryIndexTrigger = 1 << 13,
        PrimaryHandTrigger = 1 << 14,
        PrimaryThumbstick = 1 << 15,
        PrimaryThumbstickUp = 1 << 16,
        PrimaryThumbstickDown = 1 << 17,
        PrimaryThumbstickLeft = 1 << 18,
        PrimaryThumbstickRight = 1 << 19,
        PrimaryTouchpad = 1 << 10,
        SecondaryShoulder = 1 << 20,
        SecondaryIndexTrigger = 1 << 21,
        SecondaryHandTrigger = 1 << 22,
        SecondaryThumbstick = 1 << 23,
        SecondaryThumbstickUp = 1 << 24,
        SecondaryThumbstickDown = 1 << 25,
        SecondaryThumbstickLeft = 1 << 26,
        SecondaryThumbstickRight = 1 << 27,
        SecondaryTouchpad = 1 << 11,
        DpadUp = 1 << 4,
        DpadDown = 1 << 5,
        DpadLeft = 1 << 6,
        DpadRight = 1 << 7,
        Up = 1 << 28,
        Down = 1 << 29,
        Left = 1 << 30,
        Right = 1 << 31,
        Any = ~0,
    }
    public InputActionReference gripForceLeft;
    public InputActionReference gripForceRight;
    public InputActionReference triggerRightHand;

    public InputActionReference clutchForceLeft;
    public InputActionReference clutchForceRight;

    public InputActionReference doubletapController;

    public InputActionReference clutchActionReference;

    //used to recenter user presence
    public InputActionReference RecenterAction;
    public Transform recenterOffset;

    public bool UseFootPedals;
   
    /// <summary>
    /// The networked controller status reads slot 0 as the right-hand clutch and slot 1 as the
    /// left. The mappings in Update keep both values within 0..1.
    /// </summary>
    public float[] clutchForces = new float[2];

    [Range(0.5f,2)]
    public float ForceScale = 1;


    public static XRManager Instance;
    public Transform headTransform;
    public Transform rightHand;
    public Transform leftHand;


    public ControllerLoader leftControllerLoader;
    public ControllerLoader rightControllerLoader;

    public bool leftControllerLoaded = false;
    public bool rightControllerLoaded = false;

    public InputDevice leftDevice;
    public InputDevice rightDevice;

    public bool isRightActive = true;

    XRRayInteractor rightInteractor;
    XRRayInteractor leftInteractor;

    /// <summary>
    /// Button masks for the current and previous Update. They advance only while that controller is
    /// loaded, so after a disconnect the last values remain.
    /// </summary>
    public uint leftButtons;
    public uint leftButtonsPrev;
    public uint rightButtons;
    public uint rightButtonsPrev;

    public static bool isRightTriggerActive = false;

    public HeadsetModel controllerType;

    public static XRType xrType;

    void Awake()
    {
        Instance = this;

        //Check if controllers are already connected
        List<InputDevice> devices = new List<InputDevice>();
        // Devices already present before the events are registered would otherwise go unseen, so
        // each one is passed through the connect handler once.
        InputDevices.GetDevices(devices);

        foreach (var device in devices)
        {
            OnDeviceConnected(device);
        }
        //Register events
        InputDevices.deviceConnected += OnDeviceConnected;
        InputDevices.deviceDisconnected += OnDeviceDisconnected;

        rightInteractor = rightHand.gameObject.GetComponent<XRRayInteractor>();
        leftInteractor = leftHand.gameObject.GetComponent<XRRayInteractor>();

        triggerRightHand.action.started += TriggerRightHand_started;
        triggerRightHand.action.canceled += TriggerRightHand_canceled;
        RecenterAction.action.started += RecenterAction_started;

        // Runs after the device scan, so both rays start switched off whatever the scan enabled; a
        // ray appears once a trigger is pressed.
        DisableBothHands();
    }

    private void OnDestroy()
    {
        triggerRightHand.action.started -= TriggerRightHand_started;
        triggerRightHand.action.canceled -= TriggerRightHand_canceled;
        RecenterAction.action.started -= RecenterAction_started;
    }

    private void RecenterAction_started(InputAction.CallbackContext obj)
    {

        // The offset cancels the head's local position, so the head sits at the rig origin. The
        // rig is then turned by minus the head's world yaw, so a yaw of 30 produces a -30 turn.
        recenterOffset.localPosition = -headTransform.localPosition;
        transform.Rotate(0, -headTransform.rotation.eulerAngles.y, 0);
    }

    private void TriggerRightHand_started(InputAction.CallbackContext obj)
    {
        isRightTriggerActive = true;
       
    }

    private void TriggerRightHand_canceled(InputAction.CallbackContext obj)
    {
        isRightTriggerActive = false;
    }

    private void OnApplicationPause(bool pause)
    {
        Debug.Log("application pause" + pause);
    }

    private void OnApplicationFocus(bool focus)
    {
        Debug.Log("application focus" + focus);
        // Hand objects are hidden while the application lacks focus and shown again when focus
        // returns.
        rightHand.gameObject.SetActive(focus);
        leftHand.gameObject.SetActive(focus);
    }

    void Update()
    {


        if (UseFootPedals)
        {
            //Code biomechanics convention for pedals
            clutchForces[1] = (1f + clutchForceLeft.action.ReadValue<float>()) / 2f;
            // The right pedal uses the opposite sense to the left one above. With (1 - v) / 2, a
            // reading of 1 gives 0 and -1 gives 1, while the left pedal maps them to 1 and 0.
            clutchForces[0] = (1f - clutchForceRight.action.ReadValue<float>()) / 2f;
        }
        else
        {
            float clutchForce = clutchActionReference.action.ReadValue<float>();
            // Without pedals, one action drives both hands, scaled and capped at 1. For example,
            // 0.8 with a ForceScale of 1.5 gives 1.2, which is capped to 1.
            clutchForce = Mathf.Min(clutchForce * ForceScale, 1);

            clutchForces[0] = clutchForce;
            clutchForces[1] = clutchForce;
        }



        if (leftControllerLoaded)
        {
            uint leftButton = GetButton(leftDevice);
            leftButtonsPrev = leftButtons;
            leftButtons = leftButton;

            // A left trigger press makes left the active ray hand. The right check runs after it,
            // so if both triggers are down in the same frame the right hand ends up active.
            if ((leftButtons & (uint)ControllerButton.PrimaryIndexTrigger) != 0)
            {
                isRightActive = false;
                leftHand.GetComponent<XRInteractorLineVisual>().enabled = true;
                leftHand.GetComponent<XRRayInteractor>().enabled = true;

                rightHand.GetComponent<XRInteractorLineVisual>().enabled = false;
                rightHand.GetComponent<XRRayInteractor>().enabled = false;
            }
        }

        if (rightControllerLoaded)
        {
            uint rightButton = GetButton(rightDevice);
            rightButtonsPrev = rightButtons;
            rightButtons = rightButton;

            if ((rightButtons & (uint)ControllerButton.PrimaryIndexTrigger) != 0)
            {
                isRightActive = true;
                leftHand.GetComponent<XRInteractorLineVisual>().enabled = false;
                leftHand.GetComponent<XRRayInteractor>().enabled = false;

                rightHand.GetComponent<XRInteractorLineVisual>().enabled = true;
                rightHand.GetComponent<XRRayInteractor>().enabled = true;
            }
        }

        VibeCanvasRaycasting();
    }
    /// <summary>
    /// Only the components change; the loaded flags and isRightActive are kept, so
    /// AutoChangeActiveHand can later restore the same hand.
    /// </summary>
    public void DisableBothHands()
    {
        leftHand.GetComponent<XRInteractorLineVisual>().enabled = false;
        leftHand.GetComponent<XRRayInteractor>().enabled = false;

        rightHand.GetComponent<XRInteractorLineVisual>().enabled = false;
        rightHand.GetComponent<XRRayInteractor>().enabled = false;
    }

    /// <summary>
    /// Follows the menu in the first-person modes: hide switches both hands' rays off, and
    /// false brings back the active hand.
    /// </summary>
    public void HideHand(bool hide)
    {
        if (hide)
        {
            DisableBothHands();
        }
        else
        {
            AutoChangeActiveHand();
        }
    }
    /// <summary>
    /// Re-enables only the hand named by isRightActive, and only if that controller is loaded;
    /// otherwise the rays stay as they are.
    /// </summary>
    public void AutoChangeActiveHand()
    {
       
        if (isRightActive)
        {
            if (rightControllerLoaded)
            {


                leftHand.GetComponent<XRInteractorLineVisual>().enabled = false;
                leftHand.GetComponent<XRRayInteractor>().enabled = false;

                rightHand.GetComponent<XRInteractorLineVisual>().enabled = true;
                rightHand.GetComponent<XRRayInteractor>().enabled = true;
                return;

            }
        }
        else
        {
            if (leftControllerLoaded)
            {

                leftHand.GetComponent<XRInteractorLineVisual>().enabled = true;
                leftHand.GetComponent<XRRayInteractor>().enabled = true;

                rightHand.GetComponent<XRInteractorLineVisual>().enabled = false;
                rightHand.GetComponent<XRRayInteractor>().enabled = false;
                return;
            }
        }


    }

    /// <summary>
    /// Each button sets its own bit, so adding the values works like OR. The trigger button sets
    /// PrimaryIndexTrigger, and the secondary button sets SecondaryButton. With trigger and menu
    /// held, the mask is 8192 + 256 = 8448.
    /// </summary>
    uint GetButton(InputDevice device)
    {
        uint outputButton = 0;

        bool stickClick;
        device.TryGetFeatureValue(CommonUsages.triggerButton, out stickClick);
        if (stickClick)
            outputButton += (uint)ControllerButton.PrimaryIndexTrigger;

        bool menu;
        device.TryGetFeatureValue(CommonUsages.menuButton, out menu);
        if (menu)
            outputButton += (uint)ControllerButton.Menu;

        bool gripButton;
         device.TryGetFeatureValue(CommonUsages.gripButton, out gripButton);
         if (gripButton)
             outputButton += (uint)ControllerButton.PrimaryHandTrigger;

        bool backButton;
        device.TryGetFeatureValue(CommonUsages.secondaryButton, out backButton);
        if (backButton)
            outputButton += (uint)ControllerButton.SecondaryButton;


        return outputButton;

    }

    void OnDeviceDisconnected(InputDevice device)
    {
        Debug.Log(device.characteristics.ToString() + " device disconnected ");

        // Left is tested before right, so a device flagged both ways is treated as left, and a
        // device with neither flag changes nothing.
        if ((device.characteristics & InputDeviceCharacteristics.Left) != 0)
        {
            leftControllerLoaded = false;

            leftControllerLoader.Clear();
            leftControllerLoader.gameObject.SetActive(false);
        }
        else if ((device.characteristics & InputDeviceCharacteristics.Right) != 0)
        {
            rightControllerLoaded = false;

            rightControllerLoader.Clear();
            rightControllerLoader.gameObject.SetActive(false);
        }
    }


    void OnDeviceConnected(InputDevice device)
    {
        Debug.Log(device.characteristics.ToString() + " device connected ");
        Debug.Log(device.name + " device name ");

        InitDevices(device);

    }

    /// <summary>
    /// Stores the handle, marks the side as loaded and loads the model chosen from the device name.
    /// The controller type must be updated before Load, because it is passed to Load.
    /// </summary>
    private void InitDevices(InputDevice device)
    {
        if ((device.characteristics & InputDeviceCharacteristics.Left) != 0)
        {
            leftControllerLoaded = true;
            leftDevice = device;



            UpdateControllerType(device.name,true);

            leftControllerLoader.gameObject.SetActive(true);

            Debug.Log("left device " + leftDevice.name);


            leftControllerLoader.Load(controllerType);
        }
        else if ((device.characteristics & InputDeviceCharacteristics.Right) != 0)
        {
            rightControllerLoaded = true;
            rightDevice = device;

            rightControllerLoader.gameObject.SetActive(true);

            Debug.Log("right device " + rightDevice.name);

            UpdateControllerType(device.name, false);

            rightControllerLoader.Load(controllerType);

            // A right device connecting while right is active switches off the left ray. The right
            // ray itself is enabled later, by a trigger press or by AutoChangeActiveHand.
            if(isRightActive)
            {
                leftHand.GetComponent<XRInteractorLineVisual>().enabled = false;
                leftHand.GetComponent<XRRayInteractor>().enabled = false;
            }

        }
    }

    /// <summary>
    /// The controller model follows the device name: Valve Index (Knuckles) or HTC Vive; any other
    /// name loads no model.
    /// </summary>
    void UpdateControllerType(string deviceName, bool isLeft)
    {
        // Index and Knuckles are matched case-sensitively, while vive is matched against the
        // lowered name.
        if (deviceName.Contains("Index") || deviceName.Contains("Knuckles"))
        {
            controllerType = HeadsetModel.ViveIndex;
        }
        else if (deviceName.ToLower().Contains("vive"))
        {
            controllerType = HeadsetModel.Vive;
        }
        else
        {
            controllerType = HeadsetModel.None;
        }
    }

    public Vector2 GetLeftThumbstick()
    {
        Vector2 outputValue = Vector2.zero;
        if (leftControllerLoaded)
        {
            leftDevice.TryGetFeatureValue(CommonUsages.primary2DAxis, out outputValue);
        }
        return outputValue;
    }
    public Vector2 GetRightThumbstick()
    {
        Vector2 outputValue = Vector2.zero;
        if (rightControllerLoaded)
        {
            rightDevice.TryGetFeatureValue(CommonUsages.primary2DAxis, out outputValue);
        }
        return outputValue;
    }


    public bool GetButtonPressed(ControllerButton button)
    {
        if ((leftButtons & (uint)button) != 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only on the Update where the bit changes from clear to set; GetButtonUp is the reverse.
    /// Both compare the masks from consecutive Updates, so repeated calls within one frame give the
    /// same answer.
    /// </summary>
    public bool GetButtonDown(ControllerButton button)
    {
        if ((leftButtons & (uint)button) != 0 && (leftButtonsPrev & (uint)button) == 0)
        //if controller pressed
        {
            return true;
        }
        return false;
    }
    public bool GetButtonUp(ControllerButton button)
    {
        if ((leftButtons & (uint)button) == 0 && (leftButtonsPrev & (uint)button) != 0)
       
        {
            return true;
        }
        return false;
    }


    public bool GetRightButtonPressed(ControllerButton button)
    {
        if ((rightButtons & (uint)button) != 0)
        {
            return true;
        }
        return false;
    }

    public bool GetRightButtonDown(ControllerButton button)
    {
        if ((rightButtons & (uint)button) != 0 && (rightButtonsPrev & (uint)button) == 0)
      
        {
            return true;
        }
        return false;
    }
    public bool GetRightButtonUp(ControllerButton button)
    {
        if ((rightButtons & (uint)button) == 0 && (rightButtonsPrev & (uint)button) != 0)
          
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Skips zero or negative amplitudes and unloaded controllers; the pulse goes to channel 0.
    /// </summary>
    public void VibrateLeft(float amplitude, float duration)
    {
        if (amplitude > 0 && leftControllerLoaded)
        {
            leftDevice.SendHapticImpulse(0, amplitude, duration);
        }
    }

    public void VibrateRight(float amplitude, float duration)
    {
        if (amplitude > 0 && rightControllerLoaded)
        {
            rightDevice.SendHapticImpulse(0, amplitude, duration);
        }
    }

    /// <summary>
    /// Each frame, the active ray's hand gets a 0.1 second pulse at 0.05 times the vibration
    /// strength while its ray has a valid hit; a strength of 2 gives an amplitude of 0.1. If right
    /// is active but not loaded, the left hand is checked instead.
    /// </summary>
    public void VibeCanvasRaycasting()
    {
        if (isRightActive)
        {
            if (rightControllerLoaded)
            {
                if (rightInteractor.TryGetHitInfo(out var p, out var n, out var h, out bool valid) && valid)
                {
                    rightDevice.SendHapticImpulse(0, 0.05f * VibrationSettings.vibrationStrenth, 0.1f);
                }

                return;
            }
        }

        if (leftControllerLoaded)
        {
            //ray to objects raycast
            if (leftInteractor.TryGetHitInfo(out Vector3 p, out Vector3 n, out int h, out bool valid) && valid)
            {
                leftDevice.SendHapticImpulse(0, 0.05f * VibrationSettings.vibrationStrenth, 0.1f);
            }
        }
    }

    public void EnableLineRender(bool enable)
    {
        Debug.Log("line render " + enable);
    }

 
}
