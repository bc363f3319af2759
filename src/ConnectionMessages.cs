/*
 * Shows a timed status banner when the server connection or a video stream drops, and hides it
 * when they come back. Start subscribes to static events on SmartfoxManager and on whichever video
 * players exist, and OnDestroy removes the same handlers. Both kinds of message share one
 * messageObject and messageText, so either hide call clears whichever message is showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ConnectionMessages : MonoBehaviour
{
    public GameObject messageObject;
    public TMP_Text messageText;

    // Start is called before the first frame update
    void Start()
    {
        SmartfoxManager.onSenseOff += ShowReconnecting;
        SmartfoxManager.onLoginSuccess += HideMessages;
        // The video players are checked only here, so a player created after Start never reaches
        // these handlers.
        if (GameManager.videoMediaPlayer != null)
        {
            GameManager.videoMediaPlayer.onVideoDisconnect += ShowReconnectingVideo;
            GameManager.videoMediaPlayer.onVideoConnect += HideVideoMessages;
        }
        if (CockpitLoader.webRTCPlayer != null)
        {
            CockpitLoader.webRTCPlayer.OnVideoDissconnect += ShowReconnectingVideo;
            CockpitLoader.webRTCPlayer.OnVideoConnect += HideVideoMessages;
        }
    }

    private void OnDestroy()
    {
        SmartfoxManager.onSenseOff -= ShowReconnecting;
        SmartfoxManager.onLoginSuccess -= HideMessages;
        if (GameManager.videoMediaPlayer != null)
        {
            GameManager.videoMediaPlayer.onVideoDisconnect -= ShowReconnectingVideo;
            GameManager.videoMediaPlayer.onVideoConnect -= HideVideoMessages;
        }
        if (CockpitLoader.webRTCPlayer != null)
        {
            CockpitLoader.webRTCPlayer.OnVideoDissconnect -= ShowReconnectingVideo;
            CockpitLoader.webRTCPlayer.OnVideoConnect -= HideVideoMessages;
        }
    }

    public void ShowReconnecting()
    {
        StartCoroutine(ShowMessage("Network error, Please Wait"));
    }

    public void HideMessages()
    {
        messageObject.SetActive(false);
    }
    
    public void ShowReconnectingVideo()
    {
        StartCoroutine(ShowMessage("Video Reconnect"));
        if (InputCommands.instance != null)
        {
            // Passes false while the video is down; HideVideoMessages passes the server's current
            // isControlsEnabled instead.
            InputCommands.instance.OuOpRemoteUpdated(false);
        }
    }

    public void HideVideoMessages()
    {
        messageObject.SetActive(false);
        if (InputCommands.instance != null)
        {
            InputCommands.instance.OuOpRemoteUpdated(SmartfoxManager.instance.isControlsEnabled);
        }
    }



    IEnumerator ShowMessage(string text)
    {
        messageText.text = text;
        messageObject.SetActive(true);
        // Each call starts its own coroutine and none is stopped, so each one deactivates the
        // object six seconds after it began, even when a newer message is showing.
        yield return new WaitForSeconds(6f);
        messageObject.SetActive(false);
    }
}
