/*
 * Tilts the screen about its x axis toward angles sent by the base station, easing from the
 * current angle over about one second. When the angle is low it switches the map, emoji and header
 * to a full-screen layout. A lock flag, toggled locally and sent to the server or set by the
 * server, freezes both network updates and the easing. Dragging moves the angle directly.
 */
using UnityEngine;

public class ScreenRotation : MonoBehaviour
{
	[SerializeField] float targetAngle;
	[SerializeField] Transform screenTrans;
	[SerializeField] Transform mapTrans;
	[SerializeField] Transform mapCanvas;
	[SerializeField] Transform emojiTrans;
	[SerializeField] GameObject headerObject;
	[SerializeField] float testIncreament; 
	float currentAngle;
	float oldAngle;
	float t;
	bool isFullScreen;

	bool lockRotation;
	public static ScreenRotation instance;

	void Start()
	{
		instance = this;
		SmartfoxManager.onBasestationRotation += OnDroneRotation;
		TSfsManager.OnScreenLock += OnLockRotationChanged;
	}

	private void OnDestroy()
	{
		SmartfoxManager.onBasestationRotation -= OnDroneRotation;
		TSfsManager.OnScreenLock -= OnLockRotationChanged;
	}

	void OnLockRotationChanged(bool a)
	{
		lockRotation = a; 
	}

	public void ScreenLockClicked()
	{
		lockRotation = !lockRotation;
		SmartfoxManager.instance.sfsPublicMessages.fixDroneTransform(lockRotation);
	}

	public void OnDroneRotation(float a, float b, float c, int d)
	{
		if (lockRotation)
			return;

		// A new angle restarts the ease from wherever the screen is now.
		if (targetAngle != a)
		{
			oldAngle = currentAngle;
			targetAngle = a; 
			t = 0; 
		}

		// Two thresholds leave a gap: after entering full screen below -12, an angle of -11 keeps
		// it, and only above -10 does it leave.
		if(targetAngle < -12)
		{
			if (!isFullScreen)
			{
				isFullScreen = true;
				emojiTrans.localRotation = Quaternion.Euler(57.82f, 0,0);
				mapCanvas.localPosition = new Vector3(-0.08f, 1.742f, -0.78f);
				mapCanvas.localRotation = Quaternion.Euler(-62.5f, -180, 0);
				headerObject.SetActive(false);
			}
		}
		else if(targetAngle > -10)
		{
			if (isFullScreen)
			{
				isFullScreen = false;
				emojiTrans.localRotation = Quaternion.Euler(6f, 0, 0);
				mapCanvas.localPosition = new Vector3(-0.08f, -1.43f, -1.09f);
				mapCanvas.localRotation = Quaternion.Euler(53.4f, -180, 0);
				headerObject.SetActive(true);
			}
		}
	}

	public void OnDrag(Vector2 dragAmount)
    {
		targetAngle += dragAmount.y;

		// Clamped to -90..30; e.g. 25 plus a drag of 10 gives 30.
		if (targetAngle < -90)
			targetAngle = -90;
		else if (targetAngle > 30)
			targetAngle = 30;

		screenTrans.localEulerAngles = new Vector3(targetAngle, 0, 0);
    }

	private void Update()
	{
		if (!lockRotation)
		{
			if (t < 1)
			{
				t += Time.deltaTime;
				currentAngle = Mathf.Lerp(oldAngle, targetAngle, t);
				screenTrans.localEulerAngles = new Vector3(currentAngle, 0, 0);
			}
		}
	}
}
