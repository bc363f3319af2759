/*
 * Handles video error callbacks by resetting CockpitLoader's WebRTC player after a short delay,
 * and keeps resets at least 8 seconds apart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VideoRestartAndroid : MonoBehaviour
{
    float lastVideoStarterTime = 0;
    private bool wait;
    public void OnVideoError(string e)
    {
        Debug.Log("Video Error from native " + e);
        // The wait flag is set only in the delayed branch, so each error in the first 2 seconds
        // starts another coroutine.
        if (!wait)
        {
            StartCoroutine(WaitAndStartVideoManager());
        }

    }

    IEnumerator WaitAndStartVideoManager()
    {
        yield return new WaitForSeconds(2);
        // Example: if the last reset was 5 seconds ago, the 8-second gap is not met, so it waits 8
        // more seconds and ignores new errors meanwhile.
        if (Time.time - lastVideoStarterTime > 8)
        {
            if (CockpitLoader.webRTCPlayer != null)
                CockpitLoader.webRTCPlayer.ResetWatch();

            lastVideoStarterTime = Time.time;
        }
        else
        {
            wait = true;
            yield return new WaitForSeconds(8);
            if (CockpitLoader.webRTCPlayer != null)
                CockpitLoader.webRTCPlayer.ResetWatch();

            lastVideoStarterTime = Time.time;
            wait = false;
        }

    }
}
