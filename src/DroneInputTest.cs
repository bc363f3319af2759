/*
 * Creates and enables its own GameInputActions and logs the Drone map's left-stick, right-stick
 * and left d-pad actions to the console.
 */
using UnityEngine;

public class DroneInputTest : MonoBehaviour
{
    public GameInputActions input;
    // Start is called before the first frame update
    void Start()
    {
        input = new GameInputActions();
        input.Enable();
        // Each lambda unwraps the callback context, so the handlers take plain values or nothing.
        input.Drone.LeftStick.performed += ctx => LeftStick(ctx.ReadValue<Vector2>());
        input.Drone.RightStick.performed += ctx => RightStick(ctx.ReadValue<Vector2>());
        input.Drone.DPadLeft.performed += ctx => DLeft();
    }
    void LeftStick(Vector2 direction)
    {
        Debug.Log("left stick " + direction);
    }

    void RightStick(Vector2 direction) 
    {
        Debug.Log("right stick " + direction);
    }

    void DLeft()
    {
        Debug.Log("Dleft");
    }

    // Update is called once per frame
    void Update()
    {
    }
}
