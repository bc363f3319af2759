using System.Collections.Generic;
using ixdebex_connect.Communication.Models.VR.Config;
using UnityEngine;

/// <summary>
/// Rotates the camera with the mouse, only in the observer view and for public observers or jackpot. Right-drag
/// gives a smoothed look, and left-drag orbits the target.
/// </summary>
public class RotateWithKeyboard : MonoBehaviour
{
    private Vector3 startPosition = Vector3.zero;
    public float sensitivityX = 5;
    public float sensitivityY = 5;
    public float minimumX = -360F;
    public float maximumX = 360F;
    public float minimumY = -90F;
    public float maximumY = 90F;
    private float rotationX;
    private float rotationY;
    private float rotAverageX;
    private float rotAverageY;
    private List<float> rotArrayX = new List<float>();
    private List<float> rotArrayY = new List<float>();
    public float frameCounter = 20;
    private Quaternion originalRotation;
    private void Start()
    {
        startPosition = transform.eulerAngles;
        originalRotation = Quaternion.identity;
    }
    /// <summary>
    /// No call to this method appears in this class.
    /// </summary>
    void RotateControls()
    {
        if (GameManager.isObserver)
        {

            if (GameManager.playerType == CrewRole.PUBLIC_OBSERVER || GameManager.jackpot)
            {
                if (Input.GetMouseButton(1))
                {
                    rotAverageY = 0f;
                    rotAverageX = 0f;
                    rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
                    rotationX += Input.GetAxis("Mouse X") * sensitivityX;
                    rotArrayY.Add(rotationY);
                    rotArrayX.Add(rotationX);
                    // Drops the oldest sample, so the window holds at most frameCounter-1 values
                    // and the average smooths over that many frames.
                    if (rotArrayY.Count >= frameCounter)
                    {
                        rotArrayY.RemoveAt(0);
                    }
                    if (rotArrayX.Count >= frameCounter)
                    {
                        rotArrayX.RemoveAt(0);
                    }
                    for (int j = 0; j < rotArrayY.Count; j++)
                    {
                        rotAverageY += rotArrayY[j];
                    }
                    for (int i = 0; i < rotArrayX.Count; i++)
                    {
                        rotAverageX += rotArrayX[i];
                    }
                    // Averaging accumulated absolute rotations, not deltas, is what makes the
                    // motion lag smoothly behind the mouse.
                    rotAverageY /= rotArrayY.Count;
                    rotAverageX /= rotArrayX.Count;
                    rotAverageY = ClampAngle(rotAverageY, minimumY, maximumY);
                    rotAverageX = ClampAngle(rotAverageX, minimumX, maximumX);
                    // Pitch goes around Vector3.left, so a positive mouse Y tilts upward.
                    Quaternion xQuaternion = Quaternion.AngleAxis(rotAverageY, Vector3.left);
                    Quaternion yQuaternion = Quaternion.AngleAxis(rotAverageX, Vector3.up);
                    transform.localRotation = originalRotation * yQuaternion * xQuaternion;

                }
            }
        }
    }
    void LateUpdate()
    {
        if (GameManager.isObserver)
        {
            if (GameManager.playerType == CrewRole.PUBLIC_OBSERVER || GameManager.jackpot)
            {
                CheckIsUserFlipJoystick();
                // A null target skips all orbit handling.
                if (target)
                {
                    // The target angles change only while the left button is held, but the camera
                    // keeps easing toward them every frame.
                    if (isFlipping)
                    {
                        // Increase the currentX when scrolling the mouse horizontally.
                        tagetX += ScreenDelta.x * xSpeed * 0.02f;
                        // Increase the currentY when scrolling the mouse vertically.
                        tagetY -= ScreenDelta.y * ySpeed * 0.02f;

                        // Force the currentY between specific boundries.
                        tagetY = ClampAngle(tagetY, yMinLimit, yMaxLimit);
                    }
                    // Lerp the cameraCurrentX (for smooth horizontal movement) to the
                    // newly calculated currentX.
                    cameraCurrentX = Mathf.SmoothDamp(cameraCurrentX, tagetX, ref xVelocity, 0.2f);
                    // Lerp the cameraCurrentY (for smooth vertical movement) to the
                    // newly calculated currentY.
                    cameraCurrentY = Mathf.SmoothDamp(cameraCurrentY, tagetY, ref yVelocity, 0.2f);

                    // Set rotation to camerCurrentY and cameraCurrentX. 0f at the
                    // end because we don't want to rotate our character (if we rotate our
                    // character everything will rotate as the camera is a child)
                    Quaternion rotation = Quaternion.Euler(cameraCurrentY, cameraCurrentX, 0);

                    // Using the mouse scrollwheel to zoom in and out.
                    distance = Mathf.Clamp(distance - Input.GetAxis("Mouse ScrollWheel") * 5, distanceMin, distanceMax);

                    // Calculate a vector rotation and subtract it by the distance Vector
                    Vector3 tagetVector = new Vector3(0.0f, 0.0f, -distance);
                    // The computed orbit position is never assigned. Only rotation is applied, so
                    // distance and zoom have no visible effect.
                    Vector3 position = rotation * tagetVector + target.position;

                    // And finally we set camera's current rotation according
                    // to our calculations.
                    transform.rotation = rotation;


                }
            }
        }
    }
    /// <summary>
    /// Wraps the angle into (-360, 360) with %, then clamps to [min, max]. The inner checks can
    /// never trigger after %.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        angle = angle % 360f;
        if ((angle >= -360F) && (angle <= 360F))
        {
            if (angle < -360F)
            {
                angle += 360F;
            }
            if (angle > 360F)
            {
                angle -= 360F;
            }
        }
        return Mathf.Clamp(angle, min, max);
    }

    //drag based camera rotation
    public float distance = 6.0f;
    public float xSpeed = 120.0f;
    public float ySpeed = 120.0f;

    public float yMinLimit = -20f;
    public float yMaxLimit = 80f;

    public float distanceMin = .5f;
    public float distanceMax = 15f;

    private Vector3 position = Vector3.zero;
    float cameraCurrentX = 0f;
    float cameraCurrentY = 0f;
    float xVelocity = 0f;
    /// <summary>
    /// Starting at 1 gives SmoothDamp an initial vertical velocity.
    /// </summary>
    float yVelocity = 1f;

    // CHANGE THIS if you want a different target.
    public Transform target;
    public float tagetX;
    public float tagetY;

    private Vector2 firstPressPos;
    private Vector2 lastPressPos;

    private Vector2 ScreenDelta;
    private bool isFlipping = false;

    private float currentTime;
    /// <summary>
    /// Tracks left-button drags. ScreenDelta holds the per-frame mouse movement in pixels since the
    /// previous frame.
    /// </summary>
    public void CheckIsUserFlipJoystick()
    {
        if (Input.GetMouseButtonDown(0))
        {
            //save began touch 2d point
            firstPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            // Seeding lastPressPos avoids a large first delta carried over from an earlier drag.
            lastPressPos = firstPressPos;
            isFlipping = false;
            currentTime = Time.time;
        }

        if (Input.GetMouseButton(0))
        {
            isFlipping = true;
            //save ended touch 2d point
            Vector2 nextPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            ScreenDelta = new Vector2(nextPressPos.x - lastPressPos.x, nextPressPos.y - lastPressPos.y);

            lastPressPos = nextPressPos;
        }


        if (Input.GetMouseButtonUp(0))
        {
            isFlipping = false;
            //save ended touch 2d point
            Vector2 secondPressPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            //create vector from the two points
            Vector2 currentSwipe = new Vector2(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);

            //normalize the 2d vector
            currentSwipe.Normalize();
        }
        
    }
}
