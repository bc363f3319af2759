/*
 * Turns the two gamepad sticks into drone commands, animates the cockpit stick models, and handles
 * take-off, landing and a live camera view. While the component is enabled, stick events pass
 * through LeftStick and RightStick. When isInputActive and enableJoySticks are both true, these
 * tilt the seat's stick models and send short command strings through SmartfoxManager. The *Active
 * flags remember which axes are deflected, so a single centring command goes out when an axis
 * returns inside the ±0.5 band. JumpPressed and OnToggle handle take-off and landing and pause
 * input for a few seconds through coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.XR;
using UnityEngine.InputSystem;

/// <summary>
/// Awake stores this component in the static instance field, so other code reaches the most
/// recently awoken one through InputCotrol.instance.
/// </summary>
public class InputCotrol : MonoBehaviour
{
    public GameObject takeoffObject;
    public ButtonToggle takeOffToggle;
    public Text toggleText;
    public Text statusText;

    public GameObject mobileInputObject;
    public GameObject mobileJoystick;
    public Image mobileJoystickImage;
    public GameObject jumpButtonObject;

    public Camera virtualCamera;
    public RenderTexture virtualTexture;
    public MeshRenderer targetRenderer;
    /// <summary>
    /// Reset to false in Awake and OnEnable without deactivating the camera, so after a re-enable
    /// the next OnLiveButtonClicked always takes the turn-on branch.
    /// </summary>
    bool isVirtualCameraOn;
    public Transform joystick1Trans;
    public Transform joystick2Trans;
    public GameObject joystick1Glow;
    public GameObject joystick2Glow;
    /// <summary>
    /// Set by JumpPressed's take-off branch and cleared by OntakeOffToggle, OnEnable and
    /// SamsungFix; it decides whether the jump button takes off or lands.
    /// </summary>
    public bool takeOff;
    float joystickTimer;
    float sendFrequency;

    public AudioClip landClip;
    public AudioClip takeoffClip;
    public AudioClip rotate_centeredClip;
    public AudioClip rotate_leftClip;
    public AudioClip rotate_rightClip;
    public AudioClip move_centeredClip;
    public AudioClip move_upClip;
    public AudioClip move_downClip;
    public AudioClip sideways_centeredClip;
    public AudioClip move_leftClip;
    public AudioClip move_righClip;
    public AudioClip motion_centeredClip;
    public AudioClip motion_forwardClip;
    public AudioClip motion_backwardClip;

    //Drone Commands
    public const string home = "nh_start";
    public const string land = "t0";
    public const string takeoff = "t1";

    /// <summary>
    /// Each axis has a centred code ending in 0 and two direction codes ending in 1 and 2, paired
    /// as the constant names show.
    /// </summary>
    public const string rotate_centered = "er0";
    public const string rotate_left = "er1";
    public const string rotate_right = "er2";

    public const string move_centered = "ea0";
    public const string move_up = "ea1";
    public const string move_down = "ea2";

    public const string sideways_centered = "es0";
    public const string move_left = "es1";
    public const string move_right = "es2";

    public const string motion_centered = "em0";
    public const string motion_forward = "em1";
    public const string motion_backward = "em2";

    public static InputCotrol instance;
    /// <summary>
    /// These flags record whether an axis was last deflected, so the matching centring command is
    /// sent once when it returns; the DronePlaneCommand builders set them too.
    /// </summary>
    [HideInInspector]
    public bool rotationActive;
    [HideInInspector]
    public bool motionActive;
    [HideInInspector]
    public bool moveyActive;
    [HideInInspector]
    public bool moveSideActive;
    
    [HideInInspector]
    public bool centerActive;
    private float tempcount;
    /// <summary>
    /// Cleared for two seconds after landing and five after take-off; while false, stick events
    /// only store the stick value.
    /// </summary>
    [HideInInspector]
    public bool isInputActive;

    private float sendTimer;
    /// <summary>
    /// False on iOS from Awake and after SamsungFix, until disableInput finishes or
    /// ForceUIEnableState runs.
    /// </summary>
    [HideInInspector]
    public bool enableJoySticks;
    bool isJumpAnimationPlaying;

    /// <summary>
    /// Degrees of stick-model tilt at full deflection, and also the degrees of device tilt that map
    /// to a full ±1 in MatrixToEulerRollPitchYaw.
    /// </summary>
    const float joystickIncrements = 45f;
    /// <summary>
    /// With a value of 0, the Mathf.Abs comparisons against it never zero a value.
    /// </summary>
    const float sensorIgnoreValue = 0f;
    const float joystickDeadZone = 0f;

    private void Awake()
    {
        isVirtualCameraOn = false;
        instance = this;
        isSendCommands = true;
        // On iOS the sticks start disabled and the engine sound's minimum volume is raised to
        // 0.25.
        if (Utility.IsiOS())
        {
            enableJoySticks = false;
           
            DroneEngineSound.minVolume = 0.25f;
        }
        else
        {
            enableJoySticks = true;
        }
    }

    /// <summary>
    /// Clears the take-off state and turns stick input off until ForceUIEnableState or the end of
    /// disableInput turns it back on.
    /// </summary>
    public void SamsungFix()
    {
        takeOff = false;
        enableJoySticks = false;
    }

    /// <summary>
    /// After five seconds, sets the drone sound manager's minimum volume to zero.
    /// </summary>
    IEnumerator EnableSampleFix()
    {
        yield return new WaitForSeconds(5);
        DroneSoundManager.instace.minVolume = 0;
    }

    /// <summary>
    /// Reopens both input gates at once, with no wait.
    /// </summary>
    public void ForceUIEnableState()
    {
        isInputActive = true;
        enableJoySticks = true;
    }

    /// <summary>
    /// Each enable resets take-off and camera state, hides the mobile joystick image while showing
    /// the jump button, and reopens input.
    /// </summary>
    private void OnEnable()
    {
        isVirtualCameraOn = false;

        takeOff = false;

        // jumpButtonObject is used only when mobileJoystickImage is assigned, so the two must be
        // set together.
        if (mobileJoystickImage != null)
        {
            mobileJoystickImage.enabled = false;
            jumpButtonObject.SetActive(true);
        }


        isInputActive = true;
        tempcount = 0;

        // The gamepad sticks drive the cockpit sticks only while this component is enabled.
        RalveLixInputManager.LeftStickMovement += LeftStick;
        RalveLixInputManager.RightStickMovement += RightStick;
    }

    /// <summary>
    /// Removes the same handlers OnEnable added, so a disabled component neither animates nor
    /// sends.
    /// </summary>
    private void OnDisable()
    {
        RalveLixInputManager.LeftStickMovement -= LeftStick;
        RalveLixInputManager.RightStickMovement -= RightStick;
    }

    /// <summary>
    /// Each stick event tilts the cockpit stick model and sends its commands, unless input is held
    /// after a take-off or landing.
    /// </summary>
    void LeftStick(Vector2 direction)
    {
        // The value is stored before the gate, but nothing is replayed when input reopens; only
        // the next stick event moves the model or sends commands.
        movement = direction;
        if (!isInputActive || !enableJoySticks)
        {
            return;
        }
        LeftStickInput(movement.x, movement.y);
        SendLeftDroneData(movement.x, movement.y);
    }

    void RightStick(Vector2 direction)
    {
        movement2 = direction;
        if (!isInputActive || !enableJoySticks)
        {
            return;
        }
        RightStickInput(movement2.x, movement2.y);
        SendRightDroneData(movement2.x, movement2.y);
    }

    /// <summary>
    /// Builds a full four-axis command string with magnitudes from 0 to 9, forcing sideways and
    /// motion to centred and updating moveyActive and rotationActive. For example, with a wobble
    /// correction of 1 and a dead zone of 0.1, x 0.75 and y -0.45 give x1 6 and y1 3, so the result
    /// is "es0:0;ea1:3;em0:0;er2:6". The magnitudes are only capped above and can be negative when
    /// the correction exceeds the scaled value.
    /// </summary>
    public string GetLeftDronePlaneCommand(float x, float y)
    {
        int x1 = Mathf.Abs((int)(x * 10)) - GameManager.joystickWobbleCorrection;
        int y1 = Mathf.Abs((int)(y * 10)) - GameManager.joystickWobbleCorrection;
        if (x1 >= 9)
        {
            x1 = 9;
        }
        if (y1 >= 9)
        {
            y1 = 9;
        }


        string s = "es0:0;";
        // Negative y maps to the up code ea1 and positive y to ea2, matching move_up and move_down
        // in SendLeftDroneData.
        if (y < -GameManager.joyStickDeadZone)
        {
            moveyActive = true;
            s += "ea1:" + y1.ToString() + ";";
        }
        else if (y > GameManager.joyStickDeadZone)
        {
            moveyActive = true;
            s += "ea2:" + y1.ToString() + ";";
        }
        else
        {
            moveyActive = false;
            s += "ea0:" + (0).ToString() + ";";
        }

        s += "em0:0;";
        if (x < -GameManager.joyStickDeadZone)
        {
            s += "er1:" + x1.ToString();
            rotationActive = true;
        }
        else if (x > GameManager.joyStickDeadZone)
        {
            s += "er2:" + x1.ToString();
            rotationActive = true;
        }
        else
        {
            rotationActive = false;
            s += "er0:" + (0).ToString();
        }

        tempcount = 0;

        return s;
    }

    /// <summary>
    /// Uses the same scaling and capping as the left builder; x picks es1 or es2, y picks em1 when
    /// positive and em2 when negative, and altitude and rotation are forced to centred, e.g. x 0, y
    /// 0.95 with no correction gives "es0:0;ea0:0;em1:9;er0:0".
    /// </summary>
    public string GetRightDronePlaneCommand(float x, float y)
    {
        int x1 = Mathf.Abs((int)(x * 10)) - GameManager.joystickWobbleCorrection;
        int y1 = Mathf.Abs((int)(y * 10)) - GameManager.joystickWobbleCorrection;
        if (x1 >= 9)
        {
            x1 = 9;
        }
        if (y1 >= 9)
        {
            y1 = 9;
        }


        string s = "";
        if (x < -GameManager.joyStickDeadZone)
        {
            moveSideActive = true;
            s += "es1:" + x1.ToString() + ";";
        }
        else if (x > GameManager.joyStickDeadZone)
        {
            moveSideActive = true;
            s += "es2:" + x1.ToString() + ";";
        }
        else
        {
            moveSideActive = false;
            s += "es0:" + (0).ToString() + ";";
        }

        s += "ea0:0;";
        // On this stick positive y means forward, whereas on the left stick positive y means down.
        if (y > GameManager.joyStickDeadZone)
        {
            s += "em1:" + y1.ToString() + ";";
            motionActive = true;
        }
        else if (y < -GameManager.joyStickDeadZone)
        {
            s += "em2:" + y1.ToString() + ";";
            motionActive = true;
        }
        else
        {
            s += "em0:" + (0).ToString() + ";";
            motionActive = false;
        }

        s += "er0:0";

        tempcount = 0;
        return s;

    }

    /// <summary>
    /// Sends a rotate or altitude command on every event whose axis is beyond ±0.5, so a held stick
    /// repeats its command with each event. The centring command is sent once, on the first event
    /// back inside the band. For example, x values 0.8, 0.9, 0.2, 0.1 send er2, er2, er0 and then
    /// nothing.
    /// </summary>
    private void SendLeftDroneData(float x, float y)
    {

        if (x < -0.5f)
        {
            if (isSendCommands)
            {
                SmartfoxManager.instance.sendGameCommand(rotate_left);
            }

            rotationActive = true;
        }
        else if (x > 0.5f)
        {
            if (isSendCommands)
            {
                SmartfoxManager.instance.sendGameCommand(rotate_right);
            }
            rotationActive = true;
        }
        else if (rotationActive)
        {
            rotationActive = false;
            if (isSendCommands)
            {
                SmartfoxManager.instance.sendGameCommand(rotate_centered);
            }
            x = 0;
        }

        if (y < -0.5f)
        {
            moveyActive = true;
            if (isSendCommands)
            {
                SmartfoxManager.instance.sendGameCommand(move_up);
            }
        }

        else if (y > 0.5f)
        {
            moveyActive = true;
            if (isSendCommands)
            {
                SmartfoxManager.instance.sendGameCommand(move_down);
            }
        }
        else if (moveyActive)
        {
            moveyActive = false;
            if (isSendCommands)
            {
                SmartfoxManager.instance.sendGameCommand(move_centered);
            }
        }

        tempcount = 0;
    }
    /// <summary>
    /// Only moves the 3D cockpit's stick model, where there is one; sends nothing.
    /// </summary>
    public void LeftStickInput(float x, float y)
    {
        // Returning here skips only the model update; LeftStick still calls SendLeftDroneData
        // afterwards, so commands go out without a cockpit.
        if (DroneModelManager.instance == null || DroneModelManager.instance.currentSeat == null) return;
        // Clamping each axis to ±1 limits the model tilt to 45 degrees.
        if (x > 1)
        {
            x = 1;
        }
        else if (x < -1)
        {
            x = -1;
        }

        if (y > 1)
        {
            y = 1;

        }
        else if (y < -1)
        {
            y = -1;
        }

        // For example, x 0.5 and y -1 give local angles (45, 0, 22.5).
        DroneModelManager.instance.currentSeat.joystick1Trans.localEulerAngles = new Vector3(-joystickIncrements * y, 0, joystickIncrements * x);

        // A centred stick passes 3.0 to setGlow1, any deflection passes 1.0.
        if (y == 0 && x == 0)
        {
            DroneModelManager.instance.currentSeat.setGlow1(3.0f);
        }
        else
        {
            DroneModelManager.instance.currentSeat.setGlow1(1.0f);
        }

    }

    /// <summary>
    /// Same repeat-while-held and centre-once logic as SendLeftDroneData: x beyond ±0.5 sends left
    /// or right, y above 0.5 sends forward and below -0.5 sends backward.
    /// </summary>
    public void SendRightDroneData(float x, float y)
    {
        if (x < -0.5f)
        {
            moveSideActive = true;
            if (isSendCommands)
            {
                SmartfoxManager.instance.sendGameCommand(move_left);
            }

        }
        else if (x > 0.5f)
        {
            moveSideActive = true;
            if (isSendCommands)
            {
                SmartfoxManager.instance.sendGameCommand(move_right);

            }

        }
        else if (moveSideActive)
        {
            moveSideActive = false;
            if (isSendCommands)
            {
                SmartfoxManager.instance.sendGameCommand(sideways_centered);
            }
        }

        if (y > 0.5f)
        {
            if (isSendCommands)
            {
                SmartfoxManager.instance.sendGameCommand(motion_forward);
            }

            motionActive = true;
        }
        else if (y < -0.5f)
        {
            if (isSendCommands)
            {
                SmartfoxManager.instance.sendGameCommand(motion_backward);
            }

            motionActive = true;
        }
        else if (motionActive)
        {
            if (isSendCommands)
            {
                SmartfoxManager.instance.sendGameCommand(motion_centered);
            }

            motionActive = false;
        }

        tempcount = 0;
    }

    /// <summary>
    /// Mirrors LeftStickInput for the second stick model and its glow.
    /// </summary>
    public void RightStickInput(float x, float y)
    {
        if (DroneModelManager.instance == null || DroneModelManager.instance.currentSeat == null) return;
        if (x > 1)
        {
            x = 1;
        }
        else if (x < -1)
        {
            x = -1;
        }

        if (y > 1)
        {
            y = 1;

        }
        else if (y < -1)
        {
            y = -1;
        }

        DroneModelManager.instance.currentSeat.joystick2Trans.localEulerAngles = new Vector3(-joystickIncrements*y, 0, joystickIncrements*x);

        if(y == 0 && x == 0){
            DroneModelManager.instance.currentSeat.setGlow2(3.0f);

        }else{
            DroneModelManager.instance.currentSeat.setGlow2(1.0f);

        }

    }
    /// <summary>
    /// When false, every sendGameCommand and ResetLanding call in this class is skipped, while
    /// local state, models and sounds still update.
    /// </summary>
    public bool isSendCommands = true;

    /// <summary>
    /// Flipped by ToggleJoysticks, which uses it to decide which stick's glow is shown.
    /// </summary>
    [HideInInspector]
    public bool joystickOneEnabled = true;

    public float moveSpeed = 5;
    public float rotateSpeed = 10;
    Vector2 movement = Vector2.zero;
    Vector2 movement2 = Vector2.zero;

    /// <summary>
    /// Does nothing on holographic devices. Unlike the stick-input methods, it does not check
    /// DroneModelManager.instance or currentSeat, so both must exist.
    /// </summary>
    public void ToggleJoysticks()
    {
        if (Utility.isHolographic())
        {
            return;
        }

        joystickOneEnabled = !joystickOneEnabled;

        if (joystickOneEnabled)
        {
            DroneModelManager.instance.currentSeat.joystick1Glow.SetActive(true);
            DroneModelManager.instance.currentSeat.joystick2Glow.SetActive(false);
        }
        else
        {
            DroneModelManager.instance.currentSeat.joystick1Glow.SetActive(false);
            DroneModelManager.instance.currentSeat.joystick2Glow.SetActive(true);
        }

    }

    /// <summary>
    /// If several of these run at once, the first to finish reopens input.
    /// </summary>
    IEnumerator ReActivateInput()
    {
        isInputActive = false;

        yield return new WaitForSeconds(2);
        isInputActive = true;
    }


    /// <summary>
    /// Sends nothing and leaves input gating untouched, so the next JumpPressed takes off again.
    /// </summary>
    public void OntakeOffToggle()
    {
        takeOff = false;

    }

    /// <summary>
    /// After five seconds, opens both gates, including enableJoySticks, which also turns on sticks
    /// that were disabled on iOS or by SamsungFix.
    /// </summary>
    IEnumerator disableInput()
    {
        isInputActive = false;
        yield return new WaitForSeconds(5);
        isInputActive = true;
        enableJoySticks = true;
        Utility.isHolographic();
    }

    /// <summary>
    /// Lands only when value is true and the drone has taken off. Like the landing branch of
    /// JumpPressed, it sends ResetLanding rather than the t0 command and leaves takeOff set.
    /// </summary>
    public void OnToggle(bool value)
    {
        if (value && takeOff)
        {
            if (isSendCommands)
            {
                SmartfoxManager.instance.ResetLanding();
            }
            isInputActive = false;

            StartCoroutine(ReActivateInput());
            SoundManager.instance.PlayEffect(landClip, true);
        }
        Debug.Log(" on toggle land" + (value));
    }



    /// <summary>
    /// On holographic devices every press sends the take-off command and changes no state;
    /// elsewhere takeOff chooses between taking off and landing.
    /// </summary>
    public void JumpPressed()
    {

        if (Utility.isHolographic())
        {
            if (isSendCommands)
            {
                SmartfoxManager.instance.sendGameCommand(takeoff);
            }
        }
        else if (!takeOff)
        {
            takeOff = true;

            if (isSendCommands)
            {
                SmartfoxManager.instance.sendGameCommand(takeoff);
            }

            SoundManager.instance.PlayEffect(takeoffClip, true);
            // Input stays off for five seconds after take-off.
            StartCoroutine(disableInput());
        }
        else
        {
            if (isSendCommands)
            {
                SmartfoxManager.instance.ResetLanding();
            }

            isInputActive = false;

            // Landing re-enables input after two seconds; takeOff stays true until the drone's "t0"
            // landing notice clears it through OntakeOffToggle.
            StartCoroutine(ReActivateInput());

            SoundManager.instance.PlayEffect(landClip, true);
        }
        tempcount = 0;
    }

    /// <summary>
    /// Turning on activates the virtual camera and puts its render texture on targetRenderer's
    /// material; turning off only deactivates the camera and leaves the texture in place.
    /// </summary>
    public void OnLiveButtonClicked()
    {
        if (!isVirtualCameraOn)
        {
            isVirtualCameraOn = true;
            virtualCamera.gameObject.SetActive(isVirtualCameraOn);
            targetRenderer.material.mainTexture = virtualTexture;

        }
        else
        {
            isVirtualCameraOn = false;
            virtualCamera.gameObject.SetActive(isVirtualCameraOn);

        }

    }


    #region math
    /// <summary>
    /// Splits a device rotation into roll, pitch and yaw by undoing pitch about world x, then yaw
    /// about world y, and then measuring what is left as roll. Each angle is mapped to the range -1
    /// to 1, with 45 degrees as full scale. For example, a yaw of 30 degrees gives 0.667, and 60
    /// degrees is clamped to 1.
    /// </summary>
    public static void MatrixToEulerRollPitchYaw(Quaternion deviceRotation, out float roll, out float pitch, out float yaw)
    {


        // Rotate the phone horizontal: it now measures pitch from -180 to 180
        Vector3 horizontalProjection = deviceRotation * Vector3.forward;
        Vector3 phonePitch = Vector3.ProjectOnPlane(horizontalProjection, Vector3.right);
        if (phonePitch.sqrMagnitude < 0.001f)
        {
            // if looking straight up or straight down pitch does not work so
            // measure horizontal projection from right instead
            horizontalProjection = deviceRotation * (horizontalProjection.x > 0 ? Vector3.left : Vector3.right);
            phonePitch = Vector3.ProjectOnPlane(horizontalProjection, Vector3.right);
        }
        // Atan2 of y over z gives the forward vector's angle within the y-z plane.
        float phonePitchRadians = Mathf.Atan2(phonePitch.y, phonePitch.z);
        deviceRotation = Quaternion.Euler(phonePitchRadians * Mathf.Rad2Deg, 0.0f, 0.0f) * deviceRotation;
        // Rotate the phone about earth Z so that the projection of screen left is parallel to earth horizontal (yaw is zero)
        horizontalProjection = deviceRotation * Vector3.forward;
        Vector3 phoneYaw = Vector3.ProjectOnPlane(horizontalProjection, Vector3.up);
        float phoneYawRadians = Mathf.Atan2(phoneYaw.x, phoneYaw.z);
        deviceRotation = Quaternion.Euler(0.0f, -phoneYawRadians * Mathf.Rad2Deg, 0.0f) * deviceRotation;
        // Rotate the phone about Z so that screen up points towards zenith (roll is zero)
        Vector3 screenUpProjection = deviceRotation * Vector3.up;
        float phoneRollRadians = Mathf.Atan2(screenUpProjection.x, screenUpProjection.y);
        // For extra points: work correctly when upside down!
        if (Mathf.Abs(phoneRollRadians) > Mathf.PI * 0.85f)
        {
            // Beyond 0.85π (153 degrees) of roll, the pose is treated as upside down: pitch shifts
            // by π, and yaw and roll are reflected about ±π, so a roll of 170 degrees becomes 10.
            phonePitchRadians += phonePitchRadians < 0 ? Mathf.PI : -Mathf.PI;
            phoneYawRadians = Mathf.Sign(phoneYawRadians) * Mathf.PI - phoneYawRadians;
            phoneRollRadians = Mathf.Sign(phoneRollRadians) * Mathf.PI - phoneRollRadians;
        }
        // Pitch and roll are negated before scaling, so a pitch of -22.5 degrees gives 0.5.
        pitch = Mathf.Clamp((-phonePitchRadians * Mathf.Rad2Deg) / joystickIncrements, -1.0f, 1.0f);
        if (Mathf.Abs(pitch) < sensorIgnoreValue)
        {
            pitch = 0;
        }
        yaw = Mathf.Clamp(((phoneYawRadians * Mathf.Rad2Deg) / joystickIncrements), -1.0f, 1.0f);

        if (Mathf.Abs(yaw) < sensorIgnoreValue)
        {
            yaw = 0;
        }

        roll = Mathf.Clamp(((-phoneRollRadians * Mathf.Rad2Deg) / joystickIncrements), -1.0f, 1.0f);

        if (Mathf.Abs(roll) < sensorIgnoreValue)
        {
            roll = 0;
        }
    }
    #endregion
}
