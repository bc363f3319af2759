using UnityEngine;

/// <summary>
/// Places the camera rig at the left, right and back seats or the default view by XR type, using
/// fixed local positions; Instance refers to the last one to wake.
/// </summary>
public class CameraController : MonoBehaviour 
{
    public static CameraController Instance;

	void Awake()
	{
		Instance = this;
	}

    public static Transform getCameraTransform()
    {
        // Throws if no CameraController has woken yet.
        return Instance.transform;
    }

    public void SetPilotControlButton()
	{
		if (XRManager.xrType == XRType.AR)
		{
			transform.localPosition = new Vector3(-0.72f, 0.0f, 0.0f);
		}
		else
		{
			transform.localPosition = new Vector3(0.0f, 0.46f, -0.373f);
		}
	}

	public void SetScreenRotationButton()
	{
		if (XRManager.xrType == XRType.AR)
		{
			transform.localPosition = new Vector3(0.72f, 0.0f, 0.0f);
		}
		else
		{
            transform.localPosition = new Vector3(0.72f, 0.46f, -0.373f);
        }
	}

	public void SetQuestionAndAnswerButton()
	{
		if (XRManager.xrType == XRType.AR)
		{
			transform.localPosition = new Vector3(0.311f, 0.0f, -1.143f);
		}
		else
		{
            transform.localPosition = new Vector3(0.311f, 0.819f, -1.143f);
        }
	}

	public void SetControlSettingButton()
	{
		if (XRManager.xrType == XRType.AR)
		{
			transform.localPosition = new Vector3(0.05f, 0.65f, -0.3f);
		}
		else
		{
            transform.localPosition = new Vector3(0.09f, 0.583f, -0.21f);
            // Only the non-AR control settings button gets a tilt; the AR branch leaves rotation
            // as it is.
            transform.rotation = Quaternion.Euler(13.3f, 0, 0);
        }
	}
}
