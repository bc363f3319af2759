/*
 * Drives the remote camera's tilt and pan from on-screen buttons, arrow keys and gamepad sticks,
 * and shows the reported elevation. Every input source only sets or clears four direction flags:
 * w_touched and s_touched for tilt, j_touched and k_touched for pan. Update reads those flags at
 * most every 0.1 s and sends UpdtePT or UpdtePan commands of ±10, then a stretch of 0 commands
 * after release. Input hooks are installed in Start only for camera observers or non-observers,
 * and OnDestroy removes them under the same check. The elevation listener is registered for every
 * role.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CameraTiltControl : MonoBehaviour
{
    [SerializeField]
    private GameObject tiltUp;

    [SerializeField]
    private GameObject tiltDown;

    [SerializeField]
    private GameObject tiltReset;

    [SerializeField]
    private Sprite tiltUpSprite;

    [SerializeField]
    private Sprite tiltUpGamepadSprite;

    [SerializeField]
    private Sprite tiltDownSprite;

    [SerializeField]
    private Sprite tiltDownGamepadSprite;

    [SerializeField]
    private Sprite tiltResetSprite;

    [SerializeField]
    private Sprite tiltResetGamepadSprite;

    [SerializeField]
    private TMP_Text tiltText;

    /// <summary>
    /// Set while the pointer hovers the up (j_pressed) or down (k_pressed) button, even without a
    /// press; onCameraDirStickMove turns these into tilt flags.
    /// </summary>
    private bool j_pressed;
    private bool k_pressed;

    private int cameraAngle;
    private bool j_touched;
    private bool k_touched;
    private bool w_touched;
    private bool s_touched;
    private bool isUsingGamepad;
    private float _time;

    private void Start()
    {
        // Update and OnDestroy use this same role check, and it must match OnDestroy's so every
        // handler added here is also removed.
        if (GameManager.playerType == CrewRole.CAMERA_OBSERVER || !GameManager.isObserver)
        {
            #region Tilt Up Button PointerEvents
            EventTrigger tiltButtonUpTrigger = tiltUp.AddComponent<EventTrigger>();
            tiltButtonUpTrigger.triggers.Add(CreateEntry(EventTriggerType.PointerDown, TiltUpEnable));
            tiltButtonUpTrigger.triggers.Add(CreateEntry(EventTriggerType.PointerUp, TiltUpDisable));
            // Any drag while pressed clears the flag, so moving the pointer during a hold stops
            // tilting.
            tiltButtonUpTrigger.triggers.Add(CreateEntry(EventTriggerType.Drag, TiltUpDisable));
            // Hover is tracked apart from presses so a gamepad stick move can act on whichever
            // button the pointer is over.
            tiltButtonUpTrigger.triggers.Add(CreateEntry(EventTriggerType.PointerEnter, IncreaseTiltUp));
            tiltButtonUpTrigger.triggers.Add(CreateEntry(EventTriggerType.PointerExit, DecreaseTiltUp));
            #endregion

            #region Tilt Down Button PointerEvents
            EventTrigger tiltButtonDownTrigger = tiltDown.AddComponent<EventTrigger>();
            tiltButtonDownTrigger.triggers.Add(CreateEntry(EventTriggerType.PointerDown, TiltDownEnable));
            tiltButtonDownTrigger.triggers.Add(CreateEntry(EventTriggerType.PointerUp, TiltDownDisable));
            tiltButtonDownTrigger.triggers.Add(CreateEntry(EventTriggerType.Drag, TiltDownDisable));
            tiltButtonDownTrigger.triggers.Add(CreateEntry(EventTriggerType.PointerEnter, IncreaseTiltDown));
            tiltButtonDownTrigger.triggers.Add(CreateEntry(EventTriggerType.PointerExit, DecreaseTiltDown));
            #endregion

            tiltReset.GetComponent<Button>().onClick.AddListener(ResetTilt);

            RalveLixInputManager.StickModeToggled += UpdateStickSprite;
            RalveLixInputManager.camDirStickMove += onCameraDirStickMove;
            RalveLixInputManager.camStickRelease += ClickReleased;
            RalveLixInputManager.RightStickFallback += RightStickMove;
        }

        // Registered for every role, unlike the input hooks above, so observers also get the
        // elevation text.
        SmartfoxManager.onBasestationRotation += UpdateCameraAngleData;
    }

    public void UpdateCameraAngleData(float _elevation, float _azmuth, float _tilt, int _selectedCamera)
    {
        if (tiltText != null)
        {
            // Only elevation is shown, and the other arguments are ignored. The cast truncates
            // toward zero, so 12.7 becomes "12" and -3.9 becomes "-3".
            tiltText.text = ((int)_elevation).ToString();
        }
    }

    /// <summary>
    /// Wraps a parameterless action in an EventTrigger entry for the given event type and drops the
    /// BaseEventData that the trigger passes.
    /// </summary>
    private EventTrigger.Entry CreateEntry(EventTriggerType type, UnityAction call)
    {
        EventTrigger.Entry eventTypeEntry = new EventTrigger.Entry { eventID = type };
        eventTypeEntry.callback.AddListener((eventData) => { call(); });

        return eventTypeEntry;
    }

    private void OnDestroy()
    {
        if (GameManager.playerType == CrewRole.CAMERA_OBSERVER || !GameManager.isObserver)
        {
            RalveLixInputManager.camDirStickMove -= onCameraDirStickMove;
            RalveLixInputManager.camStickRelease -= ClickReleased;
            RalveLixInputManager.RightStickFallback -= RightStickMove;
            RalveLixInputManager.StickModeToggled -= UpdateStickSprite;
        }

        SmartfoxManager.onBasestationRotation -= UpdateCameraAngleData;
    }

    private void UpdateStickSprite()
    {
        // Gamepad sprites are chosen whenever left-stick movement is disabled in the input
        // manager.
        isUsingGamepad = !RalveLixInputManager.leftStickMovementEnable;
        if (isUsingGamepad)
        {
            tiltUp.GetComponent<Image>().sprite = tiltUpGamepadSprite;
            tiltDown.GetComponent<Image>().sprite = tiltDownGamepadSprite;
            tiltReset.GetComponent<Image>().sprite = tiltResetGamepadSprite;
        }
        else
        {
            tiltUp.GetComponent<Image>().sprite = tiltUpSprite;
            tiltDown.GetComponent<Image>().sprite = tiltDownSprite;
            tiltReset.GetComponent<Image>().sprite = tiltResetSprite;
        }
    }

    private void ResetTilt()
    {
        SmartfoxManager.instance.resetpanTilt();
    }

    private void RightStickMove(Vector2 dir)
    {
        // In effect, w_touched follows dir.y > 0.5 and s_touched follows dir.y < -0.5, so both
        // clear inside ±0.5. For example, dir.y 0.7 sets w_touched and 0.3 clears it.
        if (dir.y > 0.5f)
        {
            if (!w_touched)
            {
                w_touched = true;
            }
        }
        else if (w_touched)
            w_touched = false;
        if (dir.y < -0.5f)
        {
            if (!s_touched)
            {
                s_touched = true;
            }
        }
        else if (s_touched)
            s_touched = false;
    }

    private void onCameraDirStickMove()
    {
        // Tilts toward the button under the pointer; the flag stays set until ClickReleased or
        // another source clears it.
        if (j_pressed)
            w_touched = true;
        if (k_pressed)
            s_touched = true;
    }

    private void ClickReleased()
    {
        w_touched = false;
        s_touched = false;
    }

    // Enable polling of gimbal movement while pointer ia pressed over the button
    public void TiltUpEnable()
    {
        w_touched = true;
    }

    // Disable gimbal movement
    public void TiltUpDisable()
    {
        w_touched = false;
        // Sends an immediate stop instead of waiting for the next throttled Update tick.
        SmartfoxManager.instance.UpdtePT(0);
    }

    private void IncreaseTiltUp()
    {
        j_pressed = true;
    }

    private void DecreaseTiltUp()
    {
        j_pressed = false;
    }

    // Enable polling of gimbal movement while pointer is pressed over the button
    public void TiltDownEnable()
    {
        s_touched = true;
    }


    // Disable gimbal movement
    public void TiltDownDisable()
    {
        s_touched = false;
        SmartfoxManager.instance.UpdtePT(0);
    }

    private void IncreaseTiltDown()
    {
        k_pressed = true;
    }

    private void DecreaseTiltDown()
    {
        k_pressed = false;
    }

    Vector2 dir_ = Vector2.zero;
    float timeRun = 1;
    float azimuthRun = 1;

    void Update()
    {
        if (GameManager.playerType == CrewRole.CAMERA_OBSERVER || !GameManager.isObserver)
        {
            if (GameManager.isCocPitbuttonsEnabled)
            {
                // Arrow keys drive the same flags as the buttons and sticks, but only while
                // cockpit buttons are enabled. Left and Right are the only sources of the pan
                // flags in this class.
                if (Input.GetKeyDown(KeyCode.UpArrow))
                    w_touched = true;
                else if (Input.GetKeyUp(KeyCode.UpArrow))
                    w_touched = false;

                if (Input.GetKeyDown(KeyCode.DownArrow))
                    s_touched = true;
                else if (Input.GetKeyUp(KeyCode.DownArrow))
                    s_touched = false;

                if (Input.GetKeyDown(KeyCode.LeftArrow))
                    j_touched = true;
                else if (Input.GetKeyUp(KeyCode.LeftArrow))
                    j_touched = false;

                if (Input.GetKeyDown(KeyCode.RightArrow))
                    k_touched = true;
                else if (Input.GetKeyUp(KeyCode.RightArrow))
                    k_touched = false;
            }

            // Limits commands to one batch per 0.1 s. The keys above are still read every frame,
            // so no press or release edge is missed.
            if (Time.time - _time < 0.1f) return;
            _time = Time.time;

            // Up wins over down when both flags are set.
            if (w_touched)
            {
                SmartfoxManager.instance.UpdtePT(10);
                // Zeroing timeRun starts a stop window: after release, UpdtePT(0) is resent each
                // tick until timeRun reaches 1. Only one frame's deltaTime is added per 0.1 s
                // tick, so at 60 fps this lasts about 60 ticks, roughly 6 s. Because timeRun
                // starts at 1, nothing is sent before the first movement.
                timeRun = 0;
            }
            else if (s_touched)
            {
                SmartfoxManager.instance.UpdtePT(-10);
                timeRun = 0;
            }
            else if (timeRun < 1)
            {
                timeRun += Time.deltaTime;
                SmartfoxManager.instance.UpdtePT(0);
            }


            // Pan mirrors tilt: right (k_touched) wins over left, and azimuthRun gives the same
            // trailing window of UpdtePan(0).
            if (k_touched)
            {
                SmartfoxManager.instance.UpdtePan(10);
                azimuthRun = 0;
            }
            else if (j_touched)
            {
                SmartfoxManager.instance.UpdtePan(-10);
                azimuthRun = 0;
            }
            else if (azimuthRun < 1)
            {
                azimuthRun += Time.deltaTime;
                SmartfoxManager.instance.UpdtePan(0);
            }
        }
    }

}
