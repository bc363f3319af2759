/*
 * Listens to the Drone action map and re-raises each control as a static C# event, so other code
 * can react without holding a reference to this manager. The static leftStickMovementEnable flag
 * picks the events that stick moves go to. Select flips that flag, first sending zero on the
 * events that were active. In the fallback mode, the right stick also raises parameterless camera
 * events, one for a move and one for a return to centre.
 */
using UnityEngine;
using System;

public class RalveLixInputManager : MonoBehaviour
{
    /// <summary>
    /// A new instance is made in Start, so this stays null until Start has run.
    /// </summary>
    public GameInputActions input;

    /// <summary>
    /// true sends both sticks to the Movement events and false sends them to the Fallback events.
    /// Because the flag is static, every manager and any other code share one value.
    /// </summary>
    public static bool leftStickMovementEnable = true;

    /// <summary>
    /// Each performed callback raises the static event for that control, and the stick callbacks
    /// pass their Vector2 on. The events start with a no-op handler that outside code cannot
    /// remove, so raising one with no listeners does nothing and never hits null.
    /// </summary>
    void Start()
    {
        input = new GameInputActions();
        input.Enable();
        input.Drone.LeftStick.performed += ctx => LeftStick(ctx.ReadValue<Vector2>());
        input.Drone.RightStick.performed += ctx => RightStick(ctx.ReadValue<Vector2>());
        input.Drone.ButtonFive.performed += ctx => ButtonFivePressed();
        input.Drone.Select.performed += ctx => Select();
        input.Drone.ButtonSeven.performed += ctx => ButtonSevenPressed();
        input.Drone.ButtonEight.performed += ctx => ButtonEightPressed();
        input.Drone.ButtonNine.performed += ctx => ButtonNinePressed();
        input.Drone.ButtonTen.performed += ctx => ButtonTenPressed();
        input.Drone.ButtonEleven.performed += ctx => ButtonElevenPressed();
        input.Drone.ButtonTwelve.performed += ctx => ButtonTwelvePressed();
        input.Drone.ButtonFourteen.performed += ctx => ButtonFourteenPressed();
        input.Drone.ButtonFifteen.performed += ctx => ButtonFifteenPressed();
        input.Drone.ButtonThirteen.performed += ctx => ButtonThirteenPressed();
        input.Drone.ButtonOne.performed += ctx => ButtonOnePressed();
        input.Drone.ButtonTwo.performed += ctx => ButtonTwoPressed();
        input.Drone.ButtonThree.performed += ctx => ButtonThreePressed();
        input.Drone.ButtonFour.performed += ctx => ButtonFourPressed();
        input.Drone.ChangePreset.performed += ctx => onChangePreset();
        input.Drone.TouchpadTap.performed += ctx => TouchpadTapped();
        input.Drone.MapSizeToggle.performed += ctx => OnMapSizeToggle();
        input.Drone.MissionReady.performed += ctx => missionReadyButtonEvent();
    }

    /// <summary>
    /// Being static, these events outlive any single manager, and their listeners stay referenced
    /// until they unsubscribe.
    /// </summary>
    public static event Action<Vector2> LeftStickMovement = (a) => { };
    public static event Action<Vector2> LeftStickFallback = (a) => { };
    public static event Action<Vector2> RightStickMovement = (a) => { };
    public static event Action<Vector2> RightStickFallback = (a) => { };

    public static event Action ButtonOnePressed = () => { };
    public static event Action ButtonTwoPressed = () => { };
    public static event Action ButtonThreePressed = () => { };
    public static event Action ButtonFourPressed = () => { };
    public static event Action ButtonFivePressed = () => { };
    /// <summary>
    /// Raised by Select on every press, even when the pilot check stops the mode from flipping.
    /// </summary>
    public static event Action StickModeToggled = () => { };
    public static event Action ButtonSevenPressed = () => { };
    public static event Action ButtonEightPressed = () => { };
    public static event Action ButtonNinePressed = () => { };
    public static event Action ButtonTenPressed = () => { };
    public static event Action ButtonElevenPressed = () => { };
    public static event Action ButtonTwelvePressed = () => { };
    public static event Action ButtonThirteenPressed = () => { };
    public static event Action ButtonFourteenPressed = () => { };
    public static event Action ButtonFifteenPressed = () => { };

    /// <summary>
    /// In the fallback (camera) mode every right-stick move raises camDirStickMove, and the stick
    /// coming back to the centre raises camStickRelease.
    /// </summary>
    public static event Action camDirStickMove = () => { };
    public static event Action camStickRelease = () => { };

    // Jobs that listeners bind to a gamepad control: cycle the preset, show the exit menu, toggle
    // the map size, report ready in the mission room.
    public static event Action onChangePreset = () => { };
    public static event Action TouchpadTapped = () => { };
    public static event Action OnMapSizeToggle = () => { };
    public static event Action missionReadyButtonEvent = () => { };

    /// <summary>
    /// With the flag set, a reading of (0.5, 0) goes to LeftStickMovement; otherwise it goes to
    /// LeftStickFallback.
    /// </summary>
    void LeftStick(Vector2 direction)
    {
        Debug.Log("left stick " + direction);

        if (leftStickMovementEnable)
        {
            LeftStickMovement(direction);
        }
        else 
        {
            LeftStickFallback(direction);
        }
    }

    /// <summary>
    /// This reads the same flag as the left stick, so both sticks always switch modes together.
    /// </summary>
    void RightStick(Vector2 direction)
    {
        Debug.Log("right stick " + direction);

        if (leftStickMovementEnable)
        {
            RightStickMovement(direction);
        }
        else
        {
            RightStickFallback(direction);
            // The stick reading is compared with an exact zero, so a reading of (0,0) raises
            // camStickRelease, while (0.3, -0.1) or any other non-zero value raises
            // camDirStickMove.
            if (direction == Vector2.zero)
            {
                camStickRelease();
            }
            else
            {
                camDirStickMove();
            }
        }
    }

    void Select() 
    {
        // When this is false, the mode stays as it is and only StickModeToggled fires.
        if (GameManager.isPilotActiveType) 
        {
            // Sends zero on the active events before flipping, so their listeners see centred sticks
            // and do not keep the last value.
            if (leftStickMovementEnable)
            {
                LeftStickMovement(Vector2.zero);
                RightStickMovement(Vector2.zero);
            }
            else
            {
                LeftStickFallback(Vector2.zero);
                RightStickFallback(Vector2.zero);
            }
            // Any other instance sees the new mode at once, because the flag is static.
            leftStickMovementEnable = !leftStickMovementEnable;
        } 

        StickModeToggled();    
    }

}
