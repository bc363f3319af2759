/*
 * Drives a media preview panel that a button toggles. The image count comes from
 * SmartfoxManager.previewSFSO and is reloaded whenever onPreview fires. Opening the panel reports
 * the state through mediaRequestStatus and, if images exist, asks for the last one half a second
 * later. The server answers through OnPreviewVideoSlide with an index and URL, and the texture is
 * then downloaded and shown. MediaArchiveReceived sets the same state from the server without
 * sending anything back, and OnPreviewTextureDownloaded hides the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class MediaGetImage : MonoBehaviour
{

    [SerializeField]
    private RawImage previewImage;

    [SerializeField]
    private GameObject previewObject;

    [SerializeField]
    private GameObject loadingObject;

    [SerializeField]
    private RectTransform iconRectTrans;

    /// <summary>
    /// True while the panel is open; MediaReceived ignores slides while it is false.
    /// </summary>
    public bool isOn = false;

    int totalPreviewImages = 0;
    int lastPreivew = 0;


    void Start()
    {
        TSfsManager.OnPreviewTextureDownloaded += TextutreDownloaded;
        SmartfoxManager.onPreview += SetpreviewData;
        TSfsManager.OnPreviewVideoSlide += MediaReceived;
        TSfsManager.OnMediaRequestStatus += MediaArchiveReceived;
        SetpreviewData();
        InitObjects();
    }

    private void OnDestroy()
    {
        TSfsManager.OnPreviewTextureDownloaded -= TextutreDownloaded;
        SmartfoxManager.onPreview -= SetpreviewData;
        TSfsManager.OnPreviewVideoSlide -= MediaReceived;
        TSfsManager.OnMediaRequestStatus -= MediaArchiveReceived;
    }
    
    void SetpreviewData()
    {
        // Without a preview object the counts keep their previous values, which are 0 at start,
        // and a count of 0 stops the panel from opening or requesting an image.
        if (SmartfoxManager.previewSFSO != null)
        {
            totalPreviewImages = SmartfoxManager.previewSFSO.GetInt("tm");
            lastPreivew = SmartfoxManager.previewSFSO.GetInt("ci");
            SmartfoxManager.previewSFSO.GetInt("pe");
        }
    }
    
    void MediaArchiveReceived(bool isOn)
    {
        this.isOn = isOn;
        if (this.isOn)
        {
            // The icon is turned 180° while the panel is open and returned to identity when it
            // closes.
            iconRectTrans.localRotation = Quaternion.Euler(0,0,180f);
            if (totalPreviewImages > 0)
            {
                previewObject.SetActive(true);
                loadingObject.SetActive(true);
            }
        }
        else
        {
            iconRectTrans.localRotation = Quaternion.identity;
            previewObject.SetActive(false);
        }
    }
    public void PreviewButtonClicked()
    {
        // Ignored while GameManager.isForeground is set.
        if (GameManager.isForeground)
            return;
        isOn = !isOn;
        SmartfoxManager.instance.sfsPublicMessages.mediaRequestStatus(isOn);
        if (this.isOn)
        {
            iconRectTrans.localRotation = Quaternion.Euler(0, 0, 180f);
            if (totalPreviewImages > 0)
            {
                // An image is requested and the loading state shown only when at least one image
                // exists; with none, the flag and icon change but the panel stays hidden.
                StartCoroutine(GetMediaIndex());
                previewObject.SetActive(true);
                loadingObject.SetActive(true);
            }
        }
        else
        {
            iconRectTrans.localRotation = Quaternion.identity;
            previewObject.SetActive(false);
        }
    }

    IEnumerator GetMediaIndex()
    {
        yield return new WaitForSeconds(0.5f);
        // Asks for index totalPreviewImages - 1, so with 5 images it requests index 4.
        SmartfoxManager.instance.sfsPublicMessages.mediaRequest(totalPreviewImages - 1, 1);
    }
    void GetImage(int index, Texture imageTexture)
    {
        previewImage.texture = imageTexture;
        
        previewImage.gameObject.SetActive(true);
        previewObject.SetActive(true);
        // Records the index of the image now on screen.
        lastPreivew = index;
        Debug.Log("TextutreDownloaded");
    }
    
    public void MediaReceived(int index, string url)
    {
        if (isOn)
        {
            
            previewObject.SetActive(true);
            // The previous image is hidden and the loading indicator shown while the new one
            // downloads.
            previewImage.gameObject.SetActive(false);
            loadingObject.SetActive(true);
            Debug.Log("TextutreDownloaded data ");
            StartCoroutine(GetPreviewImages(index, url));
        }
        
    }

    void InitObjects()
    {
        loadingObject.SetActive(false);
        previewObject.SetActive(false);
    }

    IEnumerator GetPreviewImages(int index, string url)
    {
        Debug.Log(index + " " + url);
        UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url);
        yield return uwr.SendWebRequest();
        if (uwr.isNetworkError || uwr.isHttpError)
        {
            // A failed download hides both the panel and the loading indicator.
            InitObjects();
            Debug.Log("preview image" + uwr.error);
        }
        else
        {
            Texture2D imageTexture = DownloadHandlerTexture.GetContent(uwr);
            loadingObject.SetActive(false);
            GetImage(index, imageTexture);
        }
        // The request is disposed after either branch.
        uwr.Dispose();
    }
    void TextutreDownloaded()
    {
        InitObjects();
    }
}
