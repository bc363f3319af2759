/*
 * Keeps the video object scaled to the screen's aspect ratio: when the width or height changes,
 * the scale becomes 20 × width ÷ height (1920×1080 gives about 35.6), and then MediaPlayerCtrl
 * resizes.
 */
using UnityEngine;

public class MediaPlayerFullScreenCtrl : MonoBehaviour
{
	public GameObject m_objVideo;

	private int m_nOldWith;

	private int m_nOldHeight;

	private void Start()
	{
		UpdateObjSize();
	}

	private void Update()
	{
		if (m_nOldWith != Screen.width)
		{
			UpdateObjSize();
		}
		if (m_nOldHeight != Screen.height)
		{
			UpdateObjSize();
		}
	}

	private void UpdateObjSize()
	{
		m_nOldWith = Screen.width;
		m_nOldHeight = Screen.height;
		float num = (float)m_nOldHeight / (float)m_nOldWith;
		m_objVideo.transform.localScale = new Vector3(20f / num, 20f / num, 1f);
		m_objVideo.transform.GetComponent<MediaPlayerCtrl>().ResizeScreen();
	}
}
