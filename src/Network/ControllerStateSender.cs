/*
 * Builds one snapshot of the XR controller and headset state and sends it to the server as a
 * controllers command. PublishControllerState calls SendControlRequest, which picks the first
 * right and the first left device and reads their buttons through SendControllerValues, or uses
 * SendControllerNullValues when a hand has no device. It turns each rotation into an axis-angle
 * array through SendControllerPositionAndQuatData, then adds fixed UI logic flags, the caller's
 * mode and the current menu flag. Incoming events are dropped, so the class only sends.
 */
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.XR;

namespace Network
{
    public class ControllerStateSender : MessageHandler
    {
        /// <summary>
        /// The last device found for each hand; overwritten on each send that finds one, and only
        /// read during that same send.
        /// </summary>
        private InputDevice rightController;
        private InputDevice leftController;

        public ControllerStateSender(string n) : base(n)
        {
            // Every instance sets isEnabled; MessageRouter.RegisterHandler puts such handlers in
            // its broadcast map, which skips messages sent by this client.
            isEnabled = true;    
        }

        public override void SendTest() { }

        public override void HandleEvent(BaseEvent evt)
        {          
        }

        /// <summary>
        /// Builds the full payload and hands it to SmartfoxManager's sendCommand under the name
        /// controllers; besides the two device fields nothing is kept between calls.
        /// </summary>
        void SendControlRequest(string mode)
        {
            ISFSObject dataObj = new SFSObject();
            dataObj.PutUtfString("title", "UI Output");

            ISFSObject controllerButtonState = new SFSObject();
            dataObj.PutSFSObject("controllerButtonState", controllerButtonState);
            // These defaults stand only when no device is found; for a found device
            // TryGetFeatureValue assigns its out value whether or not it succeeds.
            Vector3 pointerPositionLeft = Vector3.zero;
            Quaternion pointerRotationLeft = Quaternion.identity;
            Vector3 pointerPositionRight = Vector3.zero;
            Quaternion pointerRotationRight = Quaternion.identity;

            List<InputDevice> rightControllers = new List<InputDevice>();
            InputDeviceCharacteristics rightControllerCharacteristics = InputDeviceCharacteristics.Right;
            // Fills the list with every device whose characteristics include Right and takes the
            // first, so with several matches the list order decides which one is used.
            InputDevices.GetDevicesWithCharacteristics(rightControllerCharacteristics, rightControllers);

            if (rightControllers.Count > 0)
            {

                rightController = rightControllers[0];
                rightController.TryGetFeatureValue(UnityEngine.XR.CommonUsages.devicePosition, out pointerPositionRight);
                rightController.TryGetFeatureValue(UnityEngine.XR.CommonUsages.deviceRotation, out pointerRotationRight);
                controllerButtonState.PutSFSObject("rightController", SendControllerValues(rightController));
            }
            else
            {
                // With no right device, a placeholder with the same keys and array lengths is
                // sent, so a rightController entry is present on every send.
                controllerButtonState.PutSFSObject("rightController", SendControllerNullValues());
            }


            List<InputDevice> leftControllers = new List<InputDevice>();
            InputDeviceCharacteristics leftControllerCharacteristics = InputDeviceCharacteristics.Left;
            InputDevices.GetDevicesWithCharacteristics(leftControllerCharacteristics, leftControllers);

            if (leftControllers.Count > 0)
            {
                leftController = leftControllers[0];
                leftController.TryGetFeatureValue(UnityEngine.XR.CommonUsages.devicePosition, out pointerPositionLeft);
                leftController.TryGetFeatureValue(UnityEngine.XR.CommonUsages.deviceRotation, out pointerRotationLeft);
                controllerButtonState.PutSFSObject("leftController", SendControllerValues(leftController));
            }
            else
            {
                controllerButtonState.PutSFSObject("leftController", SendControllerNullValues());
            }

            ISFSObject headSetPositionState = new SFSObject();
            dataObj.PutSFSObject("headSetPositionState", headSetPositionState);
            float headAngle = 0;
            Vector3 headAxis = Vector3.zero;
            // The head pose comes from XRManager's head transform rather than an XR device, and
            // localRotation is relative to its parent; ToAngleAxis gives degrees and a unit axis
            // packed as [x, y, z, angle], e.g. a 90 degree turn about up gives [0, 1, 0, 90].
            XRManager.Instance.headTransform.localRotation.ToAngleAxis(out headAngle, out headAxis);
            ISFSObject headSetPositionStateDetail = new SFSObject();
            headSetPositionState.PutFloatArray("deviceRotation", new float[] { headAxis.x, headAxis.y, headAxis.z, headAngle });

            // Both controller poses are written even for a missing hand, which then sends zero
            // position and an identity rotation with angle 0.
            ISFSObject controllerPositionState = new SFSObject();
            dataObj.PutSFSObject("controllerPositionState", controllerPositionState);
            controllerPositionState.PutSFSObject("leftController", SendControllerPositionAndQuatData(pointerRotationLeft, pointerPositionLeft));
            controllerPositionState.PutSFSObject("rightController", SendControllerPositionAndQuatData(pointerRotationRight, pointerPositionRight));

            // These flags do not depend on mode and are the same on every send.
            ISFSObject UIlogicState = new SFSObject();
            dataObj.PutSFSObject("UIlogicState", UIlogicState);
            UIlogicState.PutBool("stop", false);
            UIlogicState.PutBool("teleoperationMode", true);
            UIlogicState.PutBool("autonomousMode", false);

            dataObj.PutUtfString("mode", mode);
            // jsonMenu carries JsonUI.Menu.menuEnabled as it is at the moment of sending.
            dataObj.PutBool("jsonMenu", JsonUI.Menu.menuEnabled);
            SmartfoxManager.instance.sendCommand("controllers", dataObj);

        }

        /// <summary>
        /// The booleans returned by TryGetFeatureValue are ignored, so each out value is used as it
        /// comes back.
        /// </summary>
        ISFSObject SendControllerValues(InputDevice currentControllerDevice)
        {
            bool primaryButtonValue;
            currentControllerDevice.TryGetFeatureValue(CommonUsages.primaryButton, out primaryButtonValue);
            bool secondaryButtonValue;
            currentControllerDevice.TryGetFeatureValue(CommonUsages.secondaryButton, out secondaryButtonValue);
            bool secondaryTouch;
            currentControllerDevice.TryGetFeatureValue(CommonUsages.menuButton, out secondaryTouch);
            bool primary2DAxisClick;
            currentControllerDevice.TryGetFeatureValue(CommonUsages.primary2DAxisClick, out primary2DAxisClick);
            float trigger;
            currentControllerDevice.TryGetFeatureValue(CommonUsages.trigger, out trigger);
            float grip;
            currentControllerDevice.TryGetFeatureValue(CommonUsages.grip, out grip);
            Vector2 primaryAxis;
            currentControllerDevice.TryGetFeatureValue(CommonUsages.primary2DAxis, out primaryAxis);

            ISFSObject singleControllerValues = new SFSObject();
            // Press order is primary, secondary, menu button (held in secondaryTouch), then 2D
            // axis click; the click is also sent on its own as touchpadPressed.
            singleControllerValues.PutBoolArray("press", new bool[] { primaryButtonValue, secondaryButtonValue, secondaryTouch, primary2DAxisClick });
            // touch (6 slots) and nearTouch (3 slots) are all false on both the device path and
            // the placeholder path.
            singleControllerValues.PutBoolArray("touch", new bool[] { false, false, false, false, false, false });
            singleControllerValues.PutBoolArray("nearTouch", new bool[] { false, false, false });
            // squeeze is [trigger, grip] and thumbstickMovement is [x, y] of the primary 2D axis.
            singleControllerValues.PutFloatArray("squeeze", new float[] { trigger, grip });
            singleControllerValues.PutFloatArray("thumbstickMovement", new float[] { primaryAxis.x, primaryAxis.y });
            singleControllerValues.PutBool("touchpadPressed", primary2DAxisClick);

            return singleControllerValues;
        }

        /// <summary>
        /// Same keys and array lengths as SendControllerValues, all false or zero, so a receiver
        /// can parse a missing hand like a present one.
        /// </summary>
        ISFSObject SendControllerNullValues()
        {            
            ISFSObject singleControllerValues = new SFSObject();
            singleControllerValues.PutBoolArray("press", new bool[] { false, false, false, false});
            singleControllerValues.PutBoolArray("touch", new bool[] { false, false, false, false, false, false });
            singleControllerValues.PutBoolArray("nearTouch", new bool[] { false, false, false });
            singleControllerValues.PutFloatArray("squeeze", new float[] { 0, 0 });
            singleControllerValues.PutFloatArray("thumbstickMovement", new float[] {0, 0 });
            singleControllerValues.PutBool("touchpadPressed", false);           

            return singleControllerValues;
        }

        public void PublishControllerState(string mode)
        {
            SendControlRequest(mode);
        }

        /// <summary>
        /// Rotation becomes [axis x, axis y, axis z, angle in degrees], and position is sent as [x,
        /// y, z] unchanged.
        /// </summary>
        private ISFSObject SendControllerPositionAndQuatData(Quaternion controllerQuat, Vector3 controllerPos)
        {
            ISFSObject controllerPositionState = new SFSObject();         

            float positionControllerAngle = 0;
            Vector3 positionControllerAxis = Vector3.zero;
            controllerQuat.ToAngleAxis(out positionControllerAngle, out positionControllerAxis);
            controllerPositionState.PutFloatArray("controllerRotation", new float[] { positionControllerAxis.x, positionControllerAxis.y, positionControllerAxis.z, positionControllerAngle });

            
            controllerPositionState.PutFloatArray("controllerPosition", new float[] { controllerPos.x, controllerPos.y, controllerPos.z });

            return controllerPositionState;
        }

    }
}
