/*
 * Turns stick input into drone flight commands. Gamepad sticks arrive through RalveLixInputManager
 * events and are dead-zoned into left and right. Each frame, Update takes for each side whichever
 * of the gamepad value and the on-screen joystick has the larger magnitude. It scales these to
 * integer roll, yaw, t and pitch in −100..100 and sends them with SendMouseInputs. The joystick
 * images are restyled whenever the control-pilot token changes.
 */
using UnityEngine;
using UnityEngine.UI;
using Sfs2X;

public class MobileJoysticInput : MonoBehaviour
{
    public Joystick leftJoystick;
    public Joystick rightJoystick;


    [SerializeField]
    private Image leftJoystickImage, rightJoystickImage;

    [SerializeField]
    Sprite mainPilotLeftSprite, mainPilotRightSprite, coPilotLeftSprite, coPilotRightSprite;

    /// <summary>
    /// Counts consecutive all-zero frames so only the first two zeros after movement are sent.
    /// </summary>
    private int drone_zero_count;
    // Start is called before the first frame update
    void Start()
    {
        RalveLixInputManager.LeftStickMovement += LeftStick;
        RalveLixInputManager.RightStickMovement += RightStick;

        SmartfoxManager.onControlPilotChange += ChangeStickMovementColor;
        // Applies the current token once at start so the images are right before any change event
        // arrives.
        ChangeStickMovementColor(GameManager.joysticMovementResult);
    }

    private void OnEnable()
    {
        Debug.Log("userType " + GameManager.playerType);
        // Runs on every enable, so the right joystick is hidden again when the config has no right
        // stick or the player is a camera observer.
        if (!ConfigLoader.rightStick || GameManager.playerType == CrewRole.CAMERA_OBSERVER)
        {
            rightJoystick.gameObject.SetActive(false);
            return;
        }

        rightJoystick.gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        RalveLixInputManager.LeftStickMovement -= LeftStick;
        RalveLixInputManager.RightStickMovement -= RightStick;
        SmartfoxManager.onControlPilotChange -= ChangeStickMovementColor;
    }

    void ChangeStickMovementColor(int _requestToken)
    {
        if (leftJoystickImage != null)
        {
            // Token 0 gets the main pilot sprites and any other value the co-pilot sprites; -1
            // also tints both images red. Raycast targets follow isCocPitbuttonsEnabled as it is
            // at this call.
            if (_requestToken == 0)
            {
                leftJoystickImage.sprite = mainPilotLeftSprite;
                rightJoystickImage.sprite = mainPilotRightSprite;
            }
            else
            {
                leftJoystickImage.sprite = coPilotLeftSprite;
                rightJoystickImage.sprite = coPilotRightSprite;
            }

            if (_requestToken == -1)
            {
                leftJoystickImage.color = Color.red;
                rightJoystickImage.color = Color.red;
            }
            else
            {
                leftJoystickImage.color = Color.white;
                rightJoystickImage.color = Color.white;
            }

            if(GameManager.isCocPitbuttonsEnabled)
            {
                leftJoystickImage.raycastTarget = true;
                rightJoystickImage.raycastTarget = true;
            }
            else
            {
                leftJoystickImage.raycastTarget = false;
                rightJoystickImage.raycastTarget = false;
            }
        }
    }

    Vector2 left = Vector2.zero;
    Vector2 right = Vector2.zero;

    private void LeftStick(Vector2 dir)
    {
        // Dead zone: input of magnitude 0.15 or less becomes zero. For example, (0.1, 0.1) has
        // magnitude about 0.141 and is dropped.
        if (dir.magnitude > 0.15f)
        {
            left = dir;
        }
        else
        {
            left = Vector2.zero;
        }
    }

    private void RightStick(Vector2 dir)
    {
        if (dir.magnitude > 0.15f)
        {
            right = dir;
        }
        else
        {
            right = Vector2.zero;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing is sent before take-off, while controls are disabled, or while the shield is
        // damaged.
        if (!SmartfoxManager.instance.isTakeOff || RacingController.isSheildDamaged || !SmartfoxManager.instance.isControlsEnabled)
            return;

        

        Vector2 leftDir = GetMax(left, leftJoystick.Direction);
        Vector2 rightDir = GetMax(right, rightJoystick.Direction);

        if (GameManager.isCocPitbuttonsEnabled)
        {
            // The casts truncate toward zero, so 0.857 gives 85. Pitch is negated, so a right
            // stick y of 0.5 sends -50.
            int roll = (int)(leftDir.x * 100);
            int pitch = -(int)(rightDir.y * 100);
            int t = (int)(rightDir.x * 100);
            int yaw = (int)(leftDir.y * 100);

            if (yaw == 0 && roll == 0 && t == 0 && pitch == 0)
            {
                drone_zero_count++;
                // Counts 1 and 2 still send zeros. From the third zero frame on, the method
                // returns early until any axis is non-zero again.
                if (drone_zero_count > 2)
                {
                    return;
                }
            }
            else
            {
                drone_zero_count = 0;
            }

            if(SmartfoxManager.instance.myRoom != null)
            {
                SmartfoxManager.instance.SendMouseInputs(roll, yaw, t, pitch);
            }
        }
    }

    /// <summary>
    /// Squared magnitudes rank vectors the same way magnitudes do. On a tie, the first argument,
    /// the gamepad value, wins.
    /// </summary>
    private static Vector2 GetMax(Vector2 l, Vector2 r)
    {
        float ls = l.sqrMagnitude;
        float rs = r.sqrMagnitude;
        return ls >= rs ? l : r;
    }
}
