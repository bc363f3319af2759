/*
 * Drives the first-person cockpit screen. A trackpad press-and-drag moves the screen group in
 * depth, and the homing action aligns the screen with the headset's current orientation. Zoom
 * scales the screen. In head-parallel mode the screen rotation eases toward angles from the base
 * station, while the headset's angles are sent out at most every 0.1 s. GyroDisable, set by the
 * screen mode toggle, chooses between following those angles and a fixed identity rotation, and it
 * also decides the shared DualCockpitController.mode value.
 */
using ixdebex_connect.Communication.Models.VR.Config;
using JsonUI;
using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;
using System;

public class FirstPersonCockpitController : MonoBehaviour
{
    [SerializeField]
    private Transform screenHomingParent;

    [SerializeField]
    private Transform screenRotationParent;
    [SerializeField]
    private Transform screenGroupTrans;
    [SerializeField]
    private Transform screenTrans;

    [SerializeField]
    private TMP_Text text;

    private float speed = 7.8f;

    private float num = 1f;

    private Vector3 startPosition = Vector3.zero;

    private Transform cockpitXrHead;
    private float lastMoveTime;
    public float currentTilt;
    public float currentPan;
    public float currentRoll;
    bool updated = false;
    public InputActionReference homingActionReference;
    public float homeScreenTime=5f;
    public InputActionReference trackpadActionReference;
    float lastPressTime;
    Vector2 v1;
    float maxSpeed = 2f;

    public InputActionReference pressTrackpadActionReference;

    private void Start()
    {
        startPosition = screenGroupTrans.localPosition;
        // Depth dragging starts from the group's starting z, so the first drag continues from the
        // placed position.
        targetVerticalPosition = startPosition.z;

        StereoZoomControl.OnZoomValueChanged += OnZoomChanged;
        ScreenModeChange.ScreenModeChanger += ChangeScreenParallelHead;
        SmartfoxManager.onHeadTranslation += addToQue;
        SmartfoxManager.onBasestationCommand += OnHorizonCurrentAngleChange;

        // Seat offset depends on crew role; roles other than pilot and copilot get the middle
        // position.
        if (GameManager.playerType == CrewRole.PILOT)
        {
            transform.position = new Vector3(0f, 0.165f, -0.197f);
        }else if (GameManager.playerType == CrewRole.COPILOT)
        {
            transform.position = new Vector3(0.72f, 0.165f, -0.197f);
        }else
        {
            transform.position = new Vector3(0.32f, 0.165f, -0.197f);
        }

        // Only a pilot in VR starts in head-parallel mode; ChangeScreenParallelHead also writes
        // the shared mode string.
        if(GameManager.playerType == CrewRole.PILOT && GameManager.isVRMode)
        {
            ScreenModeChange.isOn = true;
            ChangeScreenParallelHead(true);

        }
        else
        {
            ScreenModeChange.isOn= false;
            ChangeScreenParallelHead(false);
        }

        // SendSetAbs reads its angles from this transform, captured once here.
        cockpitXrHead = Camera.main.transform;
        OnZoomChanged(GameManager.FPZoomLevel);

        homingActionReference.action.performed += HomingPosition;

    }

    void OnDestroy()
    {
        StereoZoomControl.OnZoomValueChanged -= OnZoomChanged;
        ScreenModeChange.ScreenModeChanger -= ChangeScreenParallelHead;
        SmartfoxManager.onHeadTranslation -= addToQue;
        SmartfoxManager.onBasestationCommand -= OnHorizonCurrentAngleChange;

        homingActionReference.action.performed -= HomingPosition;
    }

    void HomingPosition(InputAction.CallbackContext context)
    {
        //at the beginning of the game we are facing towards the positive Z axis 

        Vector3 currentHeadset = Camera.main.transform.eulerAngles;
        // Yaw is kept, while pitch and roll are negated before being applied to the homing parent.
        currentHeadset.x = -currentHeadset.x;
        currentHeadset.z = -currentHeadset.z;

        screenHomingParent.localEulerAngles= currentHeadset;
    }

    void OnHorizonCurrentAngleChange(float _x, float _y, float _z)
    {
        updated = true;
        currentTilt = _x;
        currentPan = _y;
        currentRoll = _z;
        // currentRoll keeps the raw value, but newRot uses it negated; Update eases the screen
        // toward newRot.
        newRot = Quaternion.Euler(currentTilt, currentPan, -_z);
    }

    // Update is called once per frame
    void Update()
    {
        // lastPressTime is refreshed only while released, so it marks the start of a hold. In the
        // first 0.1 s the touch point is sampled into v1. From then until homeScreenTime (5 s by
        // default), vertical movement drags the screen. Holding longer resets the group to its
        // start position.
        if (Convert.ToBoolean(pressTrackpadActionReference.action.ReadValue<float>()))
        {
            if (Time.time - lastPressTime < zeroClickDeltaTime)
            {
                v1 = trackpadActionReference.action.ReadValue<Vector2>();
            }
            else if (Time.time - lastPressTime < homeScreenTime)
            {
                Vector2 v2 = trackpadActionReference.action.ReadValue<Vector2>();
                // Example: v1.y 0.2 and v2.y 0.3 give (0.3 - 0.2) * 10 = 1, so the target z drops
                // by 1 and is then clamped to the range -14 to -3.
                float value = (-v1.y + v2.y) * verticalMoveAmplify;
                // A frame whose change exceeds maxSpeed / deltaTime (about 120 at 60 fps) is
                // skipped, but v1 still advances to the new sample.
                if (value <= maxSpeed / Time.deltaTime)
                {
                    targetVerticalPosition -= value;
                    targetVerticalPosition = Mathf.Clamp(targetVerticalPosition, -14f, -3f);
                    screenGroupTrans.localPosition = new Vector3(0, 0, targetVerticalPosition);
                }
                v1 = v2;
            }
            else
            {

                try
                {
                    screenGroupTrans.localPosition = startPosition;
                }
                catch
                {
                    Debug.Log($"No browser yet");
                }
            }
        }
        else
        {
            lastPressTime = Time.time;
        }

        // In head-parallel mode the rotation closes a deltaTime * 10 share of the gap to newRot
        // each frame. Headset angles are sent only when VR mode, the xrHead config and controls
        // are all enabled, and 0.1 s has passed since the last send.
        if (GyroDisable)
        {
            screenRotationParent.localRotation = Quaternion.Lerp(screenRotationParent.localRotation, newRot, Time.deltaTime * 10);
            if (GameManager.isVRMode && ConfigLoader.xrHead && SmartfoxManager.instance.isControlsEnabled
                && Time.time - lastMoveTime > 0.1f)
            {
                lastMoveTime = Time.time;
                SendSetAbs();
            }
        }
    }

    void addToQue(float _x, float _y, float _z)
    {
        currentPitchVelocity = new Vector3(_x, _y, _z);
    }

    private void OnZoomChanged(float value)
    {
        // The zoom value is clamped to the range 0 to 1 and mapped to a scale from 1 to 8; for
        // example, 0.5 gives a uniform scale of 4.5.
        num = Mathf.Lerp(1f, 8f, value);
        screenTrans.localScale = num * Vector3.one;
    }


    float targetVerticalPosition;
    private bool GyroDisable = true;
    private Vector3 currentPitchVelocity = Vector3.zero;
    float verticalMoveAmplify = 10f;

    float zeroClickDeltaTime = 0.1f;

    Quaternion newRot = Quaternion.identity;
    void ChangeScreenParallelHead(bool state)
    {
        GyroDisable = state;
        CorrectModeAndOrderstate();
        if (!GyroDisable)
        {
            // On leaving head-parallel mode the rotation snaps to identity, and Update stops
            // easing it toward newRot.
            screenRotationParent.localRotation = Quaternion.identity;
        }
    }
    public void CorrectModeAndOrderstate()
    {
        // "3" marks head-parallel mode and "2" marks the fixed screen; DualCockpitController reads
        // this value after switching views.
        DualCockpitController.mode = GyroDisable ? "3" : "2";
    }
    private void SendSetAbs()
    {
        Vector3 vectr = cockpitXrHead.eulerAngles;
        Sfs2X.Entities.Data.ISFSObject paramObj = new Sfs2X.Entities.Data.SFSObject();

        // Euler angles come in the range 0 to 360 and are truncated to int. Values above 180 wrap
        // to negative, so 350.7 becomes 350 and then -10. Tilt is sent negated.
        int camTilt = (int)vectr.x;
        if (camTilt > 180) camTilt -= 360;

        int camPan = (int)vectr.y;
        if(camPan > 180) camPan -= 360;

        int camRoll = (int)vectr.z;
        if (camRoll > 180) camRoll -= 360;


        paramObj.PutInt("tilt", -camTilt);
        paramObj.PutInt("pan", camPan);
        paramObj.PutInt("roll", camRoll);
        Network.MessageDispatcher.Instance.SendPublicMessageWithData("pt_vset_abs", paramObj);
    }
}
