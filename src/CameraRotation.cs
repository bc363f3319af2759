/*
 * Turns this object with the arrow keys, easing from its present rotation toward a target Euler
 * rotation over about one second.
 */
using UnityEngine;
// for deveoper testing , rotates the camera, the rotation is smoothed
// rotation changes made by keyboard

public class CameraRotation : MonoBehaviour {


    Vector3 rotatePosition;
    Quaternion newRotation;
    Quaternion currentRotation;
    float smoothRot;

	void Start () 
    {
        rotatePosition = transform.eulerAngles;
        currentRotation = transform.rotation;
	}
        /// <summary>
        /// Restarts the ease from the present rotation toward the updated target; it runs on every
        /// frame a key is held, so the blend completes only after the keys are released.
        /// </summary>
        void rotationUpdate()
    {
        smoothRot = 0;
        newRotation = Quaternion.Euler(rotatePosition);
        currentRotation = transform.rotation;
    }

	// Update is called once per frame
	void Update () 
	{
        smoothRot += Time.deltaTime;
        if (smoothRot < 1.0f)
        {
            transform.rotation = Quaternion.Lerp (currentRotation, newRotation, smoothRot);
        }
        // Held keys move the target at 100 degrees per second: right and left change yaw, up and
        // down change pitch, and one key from each pair can act in the same frame.
        if (Input.GetKey(KeyCode.RightArrow))
        {
            rotatePosition.y += 100.0f * Time.deltaTime;
            rotationUpdate();
        }
		else if(Input.GetKey(KeyCode.LeftArrow))
		{
			rotatePosition.y -= 100.0f*Time.deltaTime;
            rotationUpdate();
        }
		if(Input.GetKey(KeyCode.UpArrow))
		{
			rotatePosition.x -= 100.0f * Time.deltaTime;
            rotationUpdate();
        }
		else if(Input.GetKey(KeyCode.DownArrow))
		{
			rotatePosition.x += 100.0f * Time.deltaTime;
            rotationUpdate();
        }
    }
}
