/*
 * Single shared holder of the video quality choice, read from PlayerPrefs (default 0) on creation
 * and saved on each OnClick.
 */
using UnityEngine;

public class VideoQuality
{
	public static VideoQuality instance { get; } = new VideoQuality();

	public int value;

    private VideoQuality()
	{
		value = PlayerPrefs.GetInt("VideoQuality", 0);
	}

	public void OnClick(int val)
    {
        value = val;
        PlayerPrefs.SetInt("VideoQuality", val);
		PlayerPrefs.Save();
	}

	public void Load()
	{
	}
}
