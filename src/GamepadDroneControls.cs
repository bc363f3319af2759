/*
 * Turns gamepad stick events into scaled integer inputs sent to the server every frame. Stick
 * callbacks subscribed in Start store the latest values in left and right, zeroing any stick whose
 * magnitude is 0.15 or less. Update then sends them through SendMouseInputs, but only while the
 * drone has taken off, the shield is undamaged, controls are enabled, the second-stick rotation
 * option is on and a room exists.
 */
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.InputSystem;

public class GamepadDroneControls : MonoBehaviour
{
    public Vector2 left;
    public Vector2 right;

    // Start is called before the first frame update
    void Start()
    {
        RalveLixInputManager.LeftStickMovement += LeftStick;
        RalveLixInputManager.RightStickMovement += RightStick;
    }

    void OnDestroy(){
        RalveLixInputManager.LeftStickMovement -= LeftStick;
        RalveLixInputManager.RightStickMovement -= RightStick;
    }

    void LeftStick(Vector2 dir){
        if(dir.magnitude > 0.15f){
            left = dir;
        }else{
            left = Vector2.zero;
        }
        
    }

    void RightStick(Vector2 dir){
         if(dir.magnitude > 0.15f){
            right = dir;
         }else{
            right = Vector2.zero;
         }
        
    }

    // Update is called once per frame
    void Update()
    {
        if(!SmartfoxManager.instance.isTakeOff || RacingController.isSheildDamaged
        || !SmartfoxManager.instance.isControlsEnabled){
            return;
        }
        if(GameManager.useSecondStickToRotate)
        {
            // Each axis is scaled by 100 and truncated toward zero, e.g. right.y 0.456 gives
            // move_z -45 and left.x -0.3 gives move_y -30.
            int move_y = (int)((left.x) * 100);
            int move_z = -(int)((right.y) * 100);
            int move_x = (int)((right.x) * 100);
            int rot = (int) ((left.y) * 100);

            if(SmartfoxManager.instance.myRoom != null){
                SmartfoxManager.instance.SendMouseInputs(move_y, rot, move_x, move_z);
            }    
        }
        
    }
}
