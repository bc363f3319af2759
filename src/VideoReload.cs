/*
 * Turns this button's click into the static OnReloadVideo event, which SendReloadVideoEvent can
 * also raise from elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoReload : MonoBehaviour
{
	private void Start()
	{
		GetComponent<Button>().onClick.AddListener( delegate { SendReloadVideoEvent(); } );
	}

	public static event System.Action OnReloadVideo = delegate { };
	public static void SendReloadVideoEvent()
	{
		OnReloadVideo();
	}
}
