/*
 * Sets a random local starting rotation, then moves the object along its local axis at speed units
 * per second.
 */
using UnityEngine;

public class CFX_Demo_Translate : MonoBehaviour
{
	public float speed = 30;
	public Vector3 rotation = Vector3.forward;
	public Vector3 axis = Vector3.forward;
	public bool gravity = false;

	private Vector3 mRotation;

    void Start()
	{
		mRotation = new Vector3(
			Random.Range(0f, 360f),
			Random.Range(0f, 360f),
			Random.Range(0f, 360f)
			);
		// Multiplies per component, so the default (0,0,1) keeps only the random z angle.
		mRotation.Scale(rotation);

		transform.localEulerAngles = mRotation;
	}

	void Update()
	{
		transform.Translate(axis * speed * Time.deltaTime, Space.Self);
	}

}
