/*
 * A singleton, not a component, that requests slides by index. When TSfsManager reports a slide
 * URL, it downloads the texture and raises the static TextureDownloaded event with that index.
 * GetImages only starts the request and returns null, so callers receive the texture later through
 * the event.
 */
using UnityEngine;
using UnityEngine.Networking;

public class MediaPreviewImage
{
    /// <summary>
    /// Created at type initialisation, which subscribes it to TSfsManager for the whole app
    /// lifetime; it never unsubscribes.
    /// </summary>
    public static readonly MediaPreviewImage Instance = new MediaPreviewImage();

    /// <summary>
    /// Starts with an empty handler, so raising the event needs no null check when nobody is
    /// subscribed.
    /// </summary>
    public static event System.Action<int, Texture> TextureDownloaded = (index, texture) => { };

    private MediaPreviewImage()
    {
        TSfsManager.OnPreviewVideoSlide += DownloadTextureCompleted;
    }

    public static MediaPreviewImage Current
    {
        get
        {
            return Instance;
        }
    }

    public int currentVideoIndex;
    public Texture GetImages(int index)
    {
        LoadImage(index);
        return null;
    }
    public void LoadImage(int index)
    {
        SmartfoxManager.instance.sfsPublicMessages.mediaRequest(index,0);
    }
    public void DownloadTextureCompleted(int index, string data)
    {
        Debug.Log("TextutreDownloaded data ");
        DownloadImage(index, data);
    }
    /// <summary>
    /// Fire-and-forget: callers cannot wait for it, and each reported slide URL starts its own
    /// request.
    /// </summary>
    async void DownloadImage(int index, string url)
    {
        using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
        {
            await request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
            {
                // Failures are only logged, and no event is raised for that index.
                Debug.Log("preview image" + request.error);
            }
            else
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(request);
                // The texture is handed to subscribers, and nothing in this class destroys it.
                TextureDownloaded(index, texture);
            }
        }
    }
}
