/*
 * Gathers the current XR input state into one network object and sends it as a "controllers"
 * command on each call to SendControllerStatus_. Per-hand buttons and analogue values come from
 * the XR device list and from XRManager's grip actions and clutch forces. Poses come from the
 * controllers, the trackers and the head transform, and glove finger data is added when it is
 * available. A rotation is encoded as an axis followed by an angle in degrees, and a position as
 * x, y, z. Static fields keep the smoothed right tracker pose between calls, so each message
 * depends on the calls before it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR;
using Sfs2X.Entities.Data;

public static class NetworkedController
{
    /// <summary>
    /// Reassigned on every send to the first device found for that side, and left unchanged when no
    /// device matches.
    /// </summary>
    public static InputDevice rightController;
    public static InputDevice leftController;
    public static InputDevice hmd;
    static void SendControllerStatus(string mode)
    {
       


        ISFSObject obj = new SFSObject();

        obj.PutUtfString("title", "UI Output");

        ISFSObject uiOutput = new SFSObject();

        obj.PutSFSObject("controllerButtonState", uiOutput);

        // These defaults are what gets sent for a tracker that is not found: zero position and
        // identity rotation.
        Vector3 leftPosition = Vector3.zero;
        Quaternion leftRotation = Quaternion.identity;

        Vector3 rightPosition = Vector3.zero;
        Quaternion rightRotation = Quaternion.identity;

        Vector3 leftTrackerPosition = Vector3.zero;
        Quaternion leftTrackerRotation = Quaternion.identity;

        Vector3 rightTrackerPosition = Vector3.zero;
        Quaternion rightTrackerRotation = Quaternion.identity;


        List<InputDevice> devices = new List<InputDevice>();
        InputDevices.GetDevicesWithCharacteristics(InputDeviceCharacteristics.Right, devices);
        // Only the first matching device is used. Grip pressure comes from the input action, and
        // the clutch comes from slot 0 of XRManager's clutch forces, which serves as the
        // right-hand slot here.
        if (devices.Count > 0)
        {
            rightController = devices[0];

            rightController.TryGetFeatureValue(CommonUsages.devicePosition, out rightPosition);
            rightController.TryGetFeatureValue(CommonUsages.deviceRotation, out rightRotation);

            float rightGripPressure = XRManager.Instance.gripForceRight.action.ReadValue<float>();
            float clutch = XRManager.Instance.clutchForces[0];

            uiOutput.PutSFSObject("rightController", FillLeftRightControllerStates(rightController, rightGripPressure, clutch));
        }
        else
        {
            // With no right device, the zero-filled overload keeps the same keys, so the receiver
            // always gets both hands.
            uiOutput.PutSFSObject("rightController", FillLeftRightControllerStates());
        }


        List<InputDevice> devicesLeft = new List<InputDevice>();
        InputDevices.GetDevicesWithCharacteristics(InputDeviceCharacteristics.Left, devicesLeft);
        if (devicesLeft.Count > 0)
        {
            leftController = devicesLeft[0];

            leftController.TryGetFeatureValue(CommonUsages.devicePosition, out leftPosition);
            leftController.TryGetFeatureValue(CommonUsages.deviceRotation, out leftRotation);

            float leftGripPressure = XRManager.Instance.gripForceLeft.action.ReadValue<float>();
            // Slot 1 of the clutch forces is the left hand, which matches the left pedal mapping
            // in XRManager.
            float clutch = XRManager.Instance.clutchForces[1];

            uiOutput.PutSFSObject("leftController", FillLeftRightControllerStates(leftController, leftGripPressure, clutch));
        }
        else
        {
            uiOutput.PutSFSObject("leftController", FillLeftRightControllerStates());
        }

        List<InputDevice> trackers = new List<InputDevice>();
        
        InputDevices.GetDevicesWithCharacteristics(InputDeviceCharacteristics.TrackedDevice, trackers);

        

        foreach (var tracker in trackers)
        {
            // Trackers are told apart by a single characteristics bit: one with 1 << 16 set fills
            // the left tracker pose, and one with 1 << 17 fills the right. If several trackers
            // carry the same bit, the last one in the list wins.
            if (tracker.characteristics.HasFlag((InputDeviceCharacteristics)(1 << 16)))
            {
                tracker.TryGetFeatureValue(CommonUsages.devicePosition, out leftTrackerPosition);
                tracker.TryGetFeatureValue(CommonUsages.deviceRotation, out leftTrackerRotation);

                
            }

            if (tracker.characteristics.HasFlag((InputDeviceCharacteristics)(1 << 17)))
            {
                tracker.TryGetFeatureValue(CommonUsages.devicePosition, out rightTrackerPosition);
                tracker.TryGetFeatureValue(CommonUsages.deviceRotation, out rightTrackerRotation);
            }
        }




        ISFSObject hmdState = new SFSObject();
        obj.PutSFSObject("headSetPositionState", hmdState);


        float angle = 0.0f;
        Vector3 axis = Vector3.zero;

        // The head pose is read from the local transform, so it is relative to the rig parent
        // rather than to world space.
        XRManager.Instance.headTransform.localRotation.ToAngleAxis(out angle, out axis);


        Vector3 hmdPosition = XRManager.Instance.headTransform.localPosition;
        ISFSObject hmdPositionState = new SFSObject();

        hmdState.PutFloatArray("deviceRotation", new float[] { axis.x, axis.y, axis.z, angle });
        hmdState.PutFloatArray("devicePosition", new float[] { hmdPosition.x, hmdPosition.y, hmdPosition.z });


        // Euler angles arrive in 0..360, and any above 180 are shifted down into -180..180, so 350
        // becomes -10. The x angle is then negated when sent, so 350 goes out as 10.
        Vector3 euler = XRManager.Instance.headTransform.localEulerAngles;

        if (euler.x > 180)
        {
            euler.x -= 360;
        }
        if (euler.y > 180)
        {
            euler.y -= 360;
        }
        if (euler.z > 180)
        {
            euler.z -= 360;
        }



        hmdState.PutFloatArray("deviceEuler", new float[] { -euler.x, euler.y, euler.z });


        ISFSObject controllerPositionState = new SFSObject();

        obj.PutSFSObject("controllerPositionState", controllerPositionState);

        controllerPositionState.PutSFSObject("leftController", FillPostionStates(leftRotation, leftPosition));
        controllerPositionState.PutSFSObject("rightController", FillPostionStates(rightRotation, rightPosition));


        
        if(!updatedBase)
        {
            expectedLeftRotShoulder = leftTrackerRotation;
            expectedLeftPosShoulder = leftTrackerPosition;
            updatedBase = true;
        }

        expectedLeftRotShoulder = Quaternion.Lerp(expectedLeftRotShoulder, leftTrackerRotation, 1 - lerpFactorRot);
        expectedLeftPosShoulder = Vector3.Lerp(expectedLeftPosShoulder, leftTrackerPosition, 1 - lerpFactorPos);
        
 

        // The left tracker pose is sent exactly as read.
        controllerPositionState.PutSFSObject("leftTracker", FillPostionStates(leftTrackerRotation, leftTrackerPosition));

        //track rotation
        Quaternion rightTrackerWorldRotation = rightTrackerRotation * rightOffsetRot;
        // Applies a fixed offset in the tracker's own frame: the rotation offset is
        // post-multiplied, and the position offset is rotated by the tracker rotation before being
        // added. The result is the pose of a point rigidly attached to the tracker.
        Vector3 rightTrackerWorldPosition = rightTrackerRotation * rightOffsetPos + rightTrackerPosition;

        // The first call seeds the smoothed pose with the current reading, so the filter does not
        // have to climb from identity and zero.
        if (!updatedBaseR)
        {
            expectedRightRotShoulder = rightTrackerWorldRotation;
            expectedRightPosShoulder = rightTrackerWorldPosition;
            updatedBaseR = true;
        }

        // Each call moves the smoothed pose 1 - 0.8 = 0.2 of the way toward the new reading. For
        // example, a stored x of 0 and a reading of 1 give 0.2, then 0.36 on the next call if the
        // reading stays at 1. The settling speed therefore depends on how often messages are sent.
        expectedRightRotShoulder = Quaternion.Lerp(expectedRightRotShoulder, rightTrackerWorldRotation, 1 - lerpFactorRotR);
        expectedRightPosShoulder = Vector3.Lerp(expectedRightPosShoulder, rightTrackerWorldPosition, 1 - lerpFactorPosR);

        controllerPositionState.PutSFSObject("rightTracker", FillPostionStates(expectedRightRotShoulder, expectedRightPosShoulder));

        



        ISFSObject UIlogicState = new SFSObject();

        obj.PutSFSObject("UIlogicState", UIlogicState);

        // Every message reports teleoperation mode, not stopped and not autonomous.
        UIlogicState.PutBool("stop", false);
        UIlogicState.PutBool("teleoperationMode", true);
        UIlogicState.PutBool("autonomousMode", false);


        //sense gloves
        if (SenseGloveLeftHand.Instance != null)
        {
            // Glove data is attached only when a glove instance exists and returns finger data;
            // otherwise the message has no senseGloveData key.
            ISFSObject SenseGlovedata = new SFSObject();
            float[] fingers = SenseGloveLeftHand.Instance.GetSenseGloveEncoderData();

            if (fingers != null)
            {
                SenseGlovedata.PutFloatArray("fingers", fingers);
                obj.PutSFSObject("senseGloveData", SenseGlovedata);
            }
        }



        obj.PutUtfString("mode", mode);

        obj.PutBool("jsonMenu", JsonUI.Menu.menuEnabled);

        // Sent only after every section has been filled in.
        SmartfoxManager.instance.sendCommand("controllers", obj);
    }
    /// <summary>
    /// Fixed rotation and position offset applied to the right tracker pose before smoothing.
    /// </summary>
    static readonly Quaternion rightOffsetRot = Quaternion.Euler(348.1277f, 270.3351f, 211.4325f);
    static readonly Vector3 rightOffsetPos = new Vector3(0.02606425f, 0.04113152f, 0.09796114f);

    static bool updatedBase = false;
    static Quaternion expectedLeftRotShoulder = Quaternion.identity;
    static Vector3 expectedLeftPosShoulder = Vector3.zero;
    static float lerpFactorRot = 0.8f;
    static float lerpFactorPos = 0.8f;

    /// <summary>
    /// Right tracker smoothing state: updatedBaseR flips once, on the first send. Each factor is
    /// the share of the old pose kept per call, so 0.8 keeps 80 percent.
    /// </summary>
    static bool updatedBaseR = false;
    static Quaternion expectedRightRotShoulder = Quaternion.identity;
    static Vector3 expectedRightPosShoulder = Vector3.zero;
    static float lerpFactorRotR = 0.8f;
    static float lerpFactorPosR = 0.8f;
    /// <summary>
    /// Reads the buttons, trigger, grip and stick from the device. Grip force and clutch are passed
    /// in because they come from XRManager rather than from the device. The press array holds
    /// primary, secondary, menu and stick click, in that order. The squeeze array holds trigger,
    /// grip value and grip force. The touch and nearTouch arrays are always all false, with 6 and 3
    /// entries.
    /// </summary>
    static ISFSObject FillLeftRightControllerStates(InputDevice inputDevice, float gripForce, float clutch)
    {
        bool primaryButton;
        inputDevice.TryGetFeatureValue(CommonUsages.primaryButton, out primaryButton);
        bool secondaryButton;
        inputDevice.TryGetFeatureValue(CommonUsages.secondaryButton, out secondaryButton);
        bool menuButton;
        inputDevice.TryGetFeatureValue(CommonUsages.menuButton, out menuButton);
        bool thumbStickButton;
        inputDevice.TryGetFeatureValue(CommonUsages.primary2DAxisClick, out thumbStickButton);

        float triggerForce;
        inputDevice.TryGetFeatureValue(CommonUsages.trigger, out triggerForce);

        float gripValue;
        inputDevice.TryGetFeatureValue(CommonUsages.grip, out gripValue);

        Vector2 stickForces;
        inputDevice.TryGetFeatureValue(CommonUsages.primary2DAxis, out stickForces);

        ISFSObject leftOrRightControllerState = new SFSObject();

        leftOrRightControllerState.PutBoolArray("press", new bool[] { primaryButton, secondaryButton, menuButton, thumbStickButton });
        leftOrRightControllerState.PutBoolArray("touch", new bool[6]);
        leftOrRightControllerState.PutBoolArray("nearTouch", new bool[3]);

        leftOrRightControllerState.PutFloatArray("squeeze", new float[] { triggerForce, gripValue, gripForce });

        leftOrRightControllerState.PutFloatArray("thumbstickMovement", new float[] { stickForces.x, stickForces.y });

        // The stick click is sent a second time as touchpadPressed, and the clutch value fills
        // touchpadForce.
        leftOrRightControllerState.PutBool("touchpadPressed", thumbStickButton);
        leftOrRightControllerState.PutFloat("touchpadForce", clutch);

        return leftOrRightControllerState;

    }

    /// <summary>
    /// Zero-filled counterpart with the same keys and array lengths, used when a hand has no
    /// device.
    /// </summary>
    static ISFSObject FillLeftRightControllerStates()
    {
        ISFSObject leftOrRightControllerState = new SFSObject();

        leftOrRightControllerState.PutBoolArray("press", new bool[4]);
        leftOrRightControllerState.PutBoolArray("touch", new bool[6]);
        leftOrRightControllerState.PutBoolArray("nearTouch", new bool[3]);

        leftOrRightControllerState.PutFloatArray("squeeze", new float[3]);
        leftOrRightControllerState.PutFloatArray("thumbstickMovement", new float[2]);

        leftOrRightControllerState.PutBool("touchpadPressed", false);
        leftOrRightControllerState.PutFloat("touchpadForce", 0);

        return leftOrRightControllerState;
    }

    /// <summary>
    /// Public entry point to the private message builder.
    /// </summary>
    public static void SendControllerStatus_(string mode)
    {
        SendControllerStatus(mode);
    }

    /// <summary>
    /// Converts the rotation to angle-axis form. A 90 degree turn about y gives axis 0, 1, 0 and
    /// angle 90, sent as [0, 1, 0, 90], and the position follows as [x, y, z].
    /// </summary>
    static ISFSObject FillPostionStates(Quaternion rotation, Vector3 position)
    {
        ISFSObject positionState = new SFSObject();

        float angle = 0.0f;
        Vector3 axis = Vector3.zero;

        rotation.ToAngleAxis(out angle, out axis);

        positionState.PutFloatArray("controllerRotation", new float[] { axis.x, axis.y, axis.z, angle });
        positionState.PutFloatArray("controllerPosition", new float[] { position.x, position.y, position.z });

        return positionState;
    }
}
