/*
 * Turns cockpit joystick, keyboard and gamepad input into drone commands and mirrors a remote
 * joystick disk. Control availability arrives through several events (EventBus BoolEvent,
 * command-change state, remote-mode changes) that all funnel into OuOpRemoteUpdated, which shows
 * or hides controlObject. Each frame Update eases the joystick toward the last received disk
 * position outside remote mode and, while taken off with controls enabled, samples input about
 * every 0.1 s, merges it into four commands in -100..100 and, in remote mode, sends them with the
 * raw disk state.
 */
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.XR;

public class InputCommands : MonoBehaviour
{
    [SerializeField] RectTransform joystick;
    [SerializeField] RectTransform thumbPos;
    [SerializeField] public GameObject controlObject;

    VRDraggable vrDraggable;
    bool opInCockpit = false;

    /// <summary>
    /// Seconds accumulated since the last input sample; Update samples and resets it once it
    /// reaches 0.1.
    /// </summary>
    float inputDeltaTimer = 0;
    bool inputGiven = false;

    /// <summary>
    /// Gamepad stick values after the 0.15 dead zone, written by LeftStick and RightStick and read
    /// by Update.
    /// </summary>
    public Vector2 left;
    public Vector2 right;

    public float missionTime;

    bool canReportTakeOff = false;
    private bool wasGripPressedLeft = false;
    InputDevice rightController;
    InputDevice leftController;

    public static InputCommands instance;

    /// <summary>
    /// Consecutive all-zero samples in remote mode; after two, sends stop until input returns or
    /// remote mode is updated.
    /// </summary>
    int inactiveCount = 0;
    void Awake() {
        instance = this;
    }
    void Start()
    {
        SmartfoxManager.instance.onInputDisk += OnPositionDisk;
        SmartfoxManager.instance.onTakeOff += OnTakeOff;
        SmartfoxManager.instance.commandChange += OnTimeSync;
        EventBus.Instance.Subscribe<BoolEvent>(OuOpRemoteUpdated);
        OuOpRemoteUpdated(SmartfoxManager.instance.isControlsEnabled);
        RalveLixInputManager.LeftStickMovement += LeftStick;
        RalveLixInputManager.RightStickMovement += RightStick;
        SmartfoxManager.remoteModeChanged += OnRemoteMode;
        if (ConfigLoader.standardMode)
        {
            thumbPos.parent.gameObject.SetActive(false);
        }
        SmartfoxManager.remoteModeUpdated += OnRemoteModeUpdated;
    }
    void OnDestroy()
    {
        SmartfoxManager.instance.onInputDisk -= OnPositionDisk;
        SmartfoxManager.instance.onTakeOff -= OnTakeOff;
        SmartfoxManager.instance.commandChange -= OnTimeSync;
        RalveLixInputManager.LeftStickMovement -= LeftStick;
        RalveLixInputManager.RightStickMovement -= RightStick;
        EventBus.Instance.Unsubscribe<BoolEvent>(OuOpRemoteUpdated);
        SmartfoxManager.remoteModeChanged -= OnRemoteMode;
        SmartfoxManager.remoteModeUpdated -= OnRemoteModeUpdated;
    }
    void OnRemoteModeUpdated(int doubleVideo)
    {
        // Any drag in progress is cancelled when remote mode changes, and entering remote mode
        // restarts the idle count so the next idle period again sends two zero samples.
        joystick.GetComponent<VRDraggable>().ForceStopDrag();
        if (GameManager.remoteMode)
        {
            inactiveCount = 0;
        }
    }
    void OnRemoteMode(bool arg)
    {
        // Leaving remote mode always disables controls; entering it restores the server's
        // isControlsEnabled.
        if (arg)
        {
            OuOpRemoteUpdated(SmartfoxManager.instance.isControlsEnabled);
        }
        else
        {
            OuOpRemoteUpdated(false);
        }
    }
    public void OnTakeOff()
    {
        missionTime = 0;
    }
    public void OnTimeSync(ISFSObject dataObj)
    {
        // A state "s" of 1 enables controls; any other value disables them.
        int state = dataObj.GetInt("s");
        OuOpRemoteUpdated(state == 1);
    }
    private void OuOpRemoteUpdated(IEvent obj)
    {
        bool isOn = ((BoolEvent)obj).flag;
        OuOpRemoteUpdated(isOn);
    }
    public void OuOpRemoteUpdated(bool isOn)
    {
        Debug.Log("Controls " + isOn.ToString());
        // Latches canReportTakeOff the first time this runs after take-off outside game mode "6"
        // and rig AR; it is not cleared here.
        if (GameStateManager.gameMode != "6" && !canReportTakeOff && SmartfoxManager.instance.isTakeOff && !GameManager.inRigAR)
        {
            canReportTakeOff = true;
        }
        // A drag is stopped only on the off-to-on transition; repeated "on" calls leave a drag
        // running.
        if (!opInCockpit && isOn)
        {
            joystick.GetComponent<VRDraggable>().ForceStopDrag();
        }
        opInCockpit = isOn;
        controlObject.SetActive(opInCockpit);
    }

    private Vector2 droneDiskPosition = Vector2.zero;

    /// <summary>
    /// Stores the received disk position for Update to ease toward, and places the thumb at once,
    /// scaling tx,ty by 31: (1, 0) becomes (31, 0).
    /// </summary>
    public void OnPositionDisk(ISFSObject dataObj)
    {
        droneDiskPosition = new Vector2(dataObj.GetFloat("x"), dataObj.GetFloat("y"));
        thumbPos.localPosition = new Vector2(dataObj.GetFloat("tx"), dataObj.GetFloat("ty")) * 31f;
    }
    void Update()
    {
        if (!GameManager.remoteMode)
        {
            // Moves 20% of the remaining distance each frame, so the joystick settles over several
            // frames instead of jumping.
            joystick.localPosition = Vector3.Lerp(joystick.localPosition, droneDiskPosition, 0.2f);
        }
        if (!SmartfoxManager.instance.isTakeOff || !SmartfoxManager.instance.isControlsEnabled || !opInCockpit)
        {
            return;
        }

        Vector2 _manualThumbPosition = Vector2.zero;
        Vector2 _manualUIThumbPosition = Vector2.zero;

        // At most one sample per frame and roughly one per 0.1 s, whatever the frame rate.
        inputDeltaTimer += Time.deltaTime;
        if (inputDeltaTimer < 0.1f)
        {
            return;
        }
        inputDeltaTimer = 0;

        // The joystick is clamped to a ±200 square; WASD then override an axis to full deflection.
        Vector2 pos = joystick.localPosition;
        if (pos.x > 200)
        {
            pos.x = 200;
        }
        if (pos.x < -200)
        {
            pos.x = -200;
        }

        if (pos.y > 200)
        {
            pos.y = 200;
        }
        if (pos.y < -200)
        {
            pos.y = -200;
        }

        if (UnityEngine.Input.GetKey(KeyCode.W))
        {
            pos.y = 200;
        }
        else if (UnityEngine.Input.GetKey(KeyCode.S))
        {
            pos.y = -200;
        }

        if (UnityEngine.Input.GetKey(KeyCode.A))
        {
            pos.x = -200;
        }
        else if (UnityEngine.Input.GetKey(KeyCode.D))
        {
            pos.x = 200;
        }

        // F/V and Q/E give ±1 on the thumb axes; the command and the on-screen thumb take the same
        // value.
        if (UnityEngine.Input.GetKey(KeyCode.F))
        {
            _manualThumbPosition.y = _manualUIThumbPosition.y = 1f;
        }
        else if (UnityEngine.Input.GetKey(KeyCode.V))
        {
            _manualThumbPosition.y = _manualUIThumbPosition.y = -1f;
        }
        else
        {
            _manualThumbPosition.y = _manualUIThumbPosition.y = 0f;
        }

        if (UnityEngine.Input.GetKey(KeyCode.Q))
        {
            _manualThumbPosition.x = _manualUIThumbPosition.x = -1f;
        }
        else if (UnityEngine.Input.GetKey(KeyCode.E))
        {
            _manualThumbPosition.x = _manualUIThumbPosition.x = 1f;
        }
        else
        {
            _manualThumbPosition.x = _manualUIThumbPosition.x = 0f;
        }

        float yVal = _manualThumbPosition.y;
        float xVal = _manualThumbPosition.x;

        if (GameManager.remoteMode)
        {
            thumbPos.localPosition = _manualUIThumbPosition * 31;
        }

        // Keyboard values are only 0 or ±1, so commands are 0 or ±150 and end as 0 or ±100 after
        // the clamps.
        int commandX = (int)(xVal * 150);
        int commandY = (int)(yVal * 150);

        if (Mathf.Abs(commandX) < 20)
        {
            commandX = 0;
        }
        if (Mathf.Abs(commandY) < 20)
        {
            commandY = 0;
        }

        if (commandX > 100)
        {
            commandX = 100;
        }
        if (commandX < -100)
        {
            commandX = -100;
        }
        if (commandY > 100)
        {
            commandY = 100;
        }
        if (commandY < -100)
        {
            commandY = -100;
        }

        // Example: joystick at (130, -250) clamps to (130, -200), giving tarX 65 and alt -100; F
        // held gives commandY 100 and so tarY -100.
        int tarX =  (int)(pos.x / 2f); // Translate  -200 to 200 to  -100 to 100
        int tarY = -(int)commandY;
        int hea = (int)commandX;
        int alt = (int)(pos.y / 2f); // Translate  -200 to 200 to  -100 to 100

        int leftX = (int)(left.x * 100);
        int leftY = (int)(left.y * 100);
        int rightX = (int)(right.x * 100);
        int rightY = (int)(right.y * 100);

        // Each axis takes whichever source has the larger magnitude: left stick x 0.8 (80)
        // replaces tarX 65, while 0.5 (50) would not. The left stick feeds tarX and alt, the right
        // stick hea and tarY, and right-stick y is not negated as the keyboard value is.
        if (Mathf.Abs(leftX) > Mathf.Abs(tarX))
        {
            tarX = leftX;
        }
        if (Mathf.Abs(leftY) > Mathf.Abs(alt))
        {
            alt = leftY;
        }
        if (Mathf.Abs(rightX) > Mathf.Abs(hea))
        {
            hea = rightX;
        }
        if (Mathf.Abs(rightY) > Mathf.Abs(tarY))
        {
            tarY = rightY;
        }
        if (GameManager.remoteMode && SmartfoxManager.instance.myRoom != null)
        {
            // The first two idle samples are still sent, so the receiver gets zeros before the
            // stream goes quiet.
            if (alt == 0 && tarX == 0 && hea==0 && tarY == 0)
            {
                inactiveCount++;
                if (inactiveCount > 2)
                {
                    return;
                }
            }
            else
            {
                inactiveCount = 0;
            }
            if (GameManager.forceRemote) {
                hea = 0;
                tarY = 0;
            }

            // original send mode
            SmartfoxManager.instance.SendMouseInputs(tarX, alt, hea, tarY);
            
            // Send out new message
            ISFSObject positionMsg = new SFSObject();
            // Uses the same keys OnPositionDisk reads; x and y are the unclamped joystick
            // position.
            positionMsg.PutFloat("x", joystick.localPosition.x);
            positionMsg.PutFloat("y", joystick.localPosition.y);
            positionMsg.PutFloat("tx", _manualUIThumbPosition.x);
            positionMsg.PutFloat("ty", _manualUIThumbPosition.y);
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("inputDisk", positionMsg));
        }
    }
    bool isInputDiskEnable = false;
    public void OnDiskEnable() {
        isInputDiskEnable = true;
    }
    /// <summary>
    /// In remote mode broadcasts a disk at (0, 0), without tx and ty.
    /// </summary>
    public void OnDiskDisable() {
        isInputDiskEnable = false;
        if (GameManager.remoteMode) {
            ISFSObject positionMsg = new SFSObject();
            positionMsg.PutFloat("x", 0);
            positionMsg.PutFloat("y", 0);
            SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("inputDisk", positionMsg));
        }
    }

    /// <summary>
    /// Stick input with magnitude 0.15 or less counts as zero: (0.1, 0.1), magnitude about 0.14,
    /// becomes zero.
    /// </summary>
    private void LeftStick(Vector2 dir) {

        if(dir.magnitude > 0.15f) {
            left = dir;
        } else {
            left = Vector2.zero;
        }
    }

    private void RightStick(Vector2 dir) {
        if(dir.magnitude > 0.15f) {
             right = dir;
        } else {
            right = Vector2.zero;
        }
    }
    /// <summary>
    /// Returns whichever vector has the larger squared magnitude, v0 on a tie.
    /// </summary>
    static Vector2 pickBiggest(Vector2 v0, Vector2 v1) {
        float v0s = v0.sqrMagnitude;
        float v1s = v1.sqrMagnitude;
        return (v0s >= v1s) ? v0 : v1;
    }
}
