/*
 * Turns against the drone's reported rotation, closing a fifth of the remaining gap each frame, so
 * the easing speed depends on frame rate.
 */
using UnityEngine;

public class Video360Rotation : MonoBehaviour
{
    private Quaternion targetRotation;
    
	void Start()
	{
        SmartfoxManager.instance.onDroneRotation += OnDroneRotationFull;
    }

	public void OnDroneRotationFull(float drone_x, float drone_y, float drone_z)
	{
		targetRotation = Quaternion.Euler(-drone_x, -drone_y, -drone_z);
	}

	void Update()
	{
		transform.localRotation = Quaternion.Lerp(transform.localRotation, targetRotation, 0.2f);
	}
}
