using UnityEngine;

//This script renders its own or its parent camera into the target texture

public class RenderToTargetTexture : MonoBehaviour
{
	public RenderTexture targetTexture;
	
	// Start is called before the first frame update
	void Start()
	{

	}

	 /// <summary>
	 /// Renders by hand each frame into the texture, then clears it so the camera's normal output
	 /// is not left redirected.
	 /// </summary>
	 void LateUpdate()
	{
		Camera cam = GetComponent<Camera>();
		if (cam == null)
		{
			cam = GetComponentInParent<Camera>();
		}
		if (cam == null)
		{
			Debug.Log("stereo 360 capture node has no camera or parent camera");
			return;
		}
		if (targetTexture == null)
		{
			return;
		}
		cam.targetTexture = targetTexture;
		cam.Render();
		cam.targetTexture = null;
	}

}
