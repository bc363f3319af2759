/*
 * Wraps a MediaPlayerCtrl for one stream id and tracks its load state in isLoading, isLoaded and
 * isError. Init must run first to bind the player and its first-frame and error callbacks. Load
 * then sets the file name from VideoStreamsList and shows the render object, and Stop clears,
 * hides and unloads it.
 */
using UnityEngine;

public class VideoBox : MonoBehaviour
{
    [SerializeField] GameObject videoRenderObject;

    public bool isEnabled;
    public string streamId;
    public bool isLoaded = false;

    public bool isLoading = false;

    bool isError;

    MediaPlayerCtrl media;

    public void Init(string id)
    {
        streamId = id;
        media = GetComponent<MediaPlayerCtrl>();
        media.OnVideoFirstFrameReady += OnVideoLoaded;
        media.OnVideoError += OnLoadingError;
    }

    public void Load()
    {
        // A null streams list yields a null file name instead of a lookup.
        media.m_strFileName = VideoStreamsList.streams?[streamId].str;
        isLoading = true;
        isLoaded = false;
        isError = false;
        videoRenderObject.SetActive(true);
    }

    public void Stop()
    {
        media.m_strFileName = "";
        videoRenderObject.SetActive(false);
        media.UnLoadVideo();
        isLoading = false;
        isLoaded = false;
    }

    void OnVideoLoaded()
    {
        isLoaded = true;
        isLoading = false;

        Debug.Log("VideoLoaded " + streamId);
    }

    // Handle error in video loading
    void OnLoadingError(MediaPlayerCtrl.MEDIA_ERROR errorCode, MediaPlayerCtrl.MEDIA_ERROR errorCodeExtension)
    {
        // Clearing isLoading lets the controller's queue move on to the next box after a failure.
        isError = true;
        isLoading = false;
        Debug.Log(" Problem with video connection, please contact flight coordinator. Error code " + errorCode.ToString());
    }
}
