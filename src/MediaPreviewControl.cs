/*
 * Drives a remote media preview panel from cached SmartFox state. previewSFSO supplies the image
 * count, current index, panel-open flag and selected storage, and storageSFSO supplies memory
 * figures. Button handlers page the index, request an image, switch storage or ask to format it by
 * server messages, and all except paging are skipped in demo mode. A slide URL from TSfsManager
 * starts a coroutine that downloads the texture, replaces the previous one and shows it. Download
 * failures reset the panel to its no-image placeholder.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using TMPro;

public class MediaPreviewControl : MonoBehaviour
{
    [SerializeField]
    private RawImage previewImage;
    [SerializeField]
    private GameObject previewObject;
    [SerializeField]
    private GameObject loadingObject;
    [SerializeField]
    private GameObject noImageObject;
    [SerializeField]
    private ToggleButtonColor internalStorage;
    [SerializeField]
    private ToggleButtonColor sdStorage;
    [SerializeField]
    private TMP_Text StorageText;
    [SerializeField]
    private Image storageIcon;
    [SerializeField]
    private Sprite storageIconInternal;
    [SerializeField]
    private Sprite storageIconSdcard;
    [SerializeField]
    private TMP_Text currentImageIndexText; // Text for current image index
    [SerializeField]
    private TMP_Text totalImagesText; // Text for total images

    /// <summary>
    /// Count and 0-based index come from previewSFSO keys "tm" and "ci"; local paging keeps the
    /// index between 0 and totalImages - 1.
    /// </summary>
    private int totalImages;
    private int currentImageIndex;
    /// <summary>
    /// SD card total from storageSFSO "ts"; while it is zero, selecting the SD card is refused.
    /// </summary>
    private int storageSpaceTotal;
    /// <summary>
    /// 0 selects internal memory and 1 the SD card; any other value changes neither the toggles nor
    /// the storage text.
    /// </summary>
    private int selectedStorageId;
    /// <summary>
    /// Holds the last shown texture so it can be destroyed when the next download replaces it.
    /// </summary>
    private Texture2D downloadedTexture;
    private void Start()
    {
        // Returning before the subscriptions means hidden panels never hook these events, and the
        // removals in OnDestroy then have no effect.
        if (!GameManager.iAmLeft && !GameManager.isObserver)
        {
            gameObject.SetActive(false);
            return;
        }
        TSfsManager.OnPreviewVideoSlide += DownloadTextureCompleted;
        SmartfoxManager.onPreview += OnPreviewSFSOChanged;
        MediaPlayerManager.DownloadTextureFailed += DownloadTextureFailed;
        SmartfoxManager.onStorageUpdate += OnstorageSFSOChanged;
        // The panel starts with the placeholder visible and no spinner until a texture arrives.
        ClearCurrentImage();
    }
    /// <summary>
    /// On first activation Unity calls this before Start, so cached state is read and a preview
    /// request may be sent before the role check hides the object.
    /// </summary>
    private void OnEnable()
    {
        OnPreviewSFSOChanged();
        OnstorageSFSOChanged();
        PreviewButtonClicked();
    }
    private void OnDestroy()
    {
        TSfsManager.OnPreviewVideoSlide -= DownloadTextureCompleted;
        SmartfoxManager.onPreview -= OnPreviewSFSOChanged;
        MediaPlayerManager.DownloadTextureFailed -= DownloadTextureFailed;
        SmartfoxManager.onStorageUpdate -= OnstorageSFSOChanged;
    }
    private void OnPreviewSFSOChanged()
    {
        if (SmartfoxManager.previewSFSO != null)
        {
            totalImages = SmartfoxManager.previewSFSO.GetInt("tm");
            currentImageIndex = SmartfoxManager.previewSFSO.GetInt("ci");
            int openData = SmartfoxManager.previewSFSO.GetInt("pe");
            selectedStorageId = SmartfoxManager.previewSFSO.GetInt("sl");
            UpdateMemoryStorageText();
            // A "pe" value of 1 opens the preview panel, and any other value hides it.
            previewObject.SetActive(openData == 1);

            // Update text fields
            if (currentImageIndexText != null)
            {
                currentImageIndexText.text = (currentImageIndex + 1).ToString();
            }

            if (totalImagesText != null)
            {
                // With ci 2 and tm 5, the labels read "3" and "3/5"; with zero images, the total
                // reads "NA" and the index text is cleared.
                totalImagesText.text = (currentImageIndex + 1).ToString() + "/" + totalImages.ToString();
                if(totalImages==0)
                {
                    totalImagesText.text = "NA";
                    currentImageIndexText.text = "";
                }
            }
        }
    }
    private void OnstorageSFSOChanged()
    {
        UpdateStorageSpaceText();
    }
    private void UpdateStorageSpaceText()
    {
        if (SmartfoxManager.storageSFSO != null)
        {
            int usedInternalMemory = SmartfoxManager.storageSFSO.GetInt("ri");
            int totalInternalMemory = SmartfoxManager.storageSFSO.GetInt("ti");
            int usedSdCardMemory = SmartfoxManager.storageSFSO.GetInt("rs");
            storageSpaceTotal = SmartfoxManager.storageSFSO.GetInt("ts");
            // Shows used/total for the selected storage; for example, ri 120 and ti 512 give
            // "120/512 MB".
            if (selectedStorageId == 0)
            {
                StorageText.text = usedInternalMemory.ToString() + "/" + totalInternalMemory.ToString() + " MB";
                storageIcon.sprite = storageIconInternal;
            }
            else if (selectedStorageId == 1)
            {
                StorageText.text = usedSdCardMemory.ToString() + "/" + storageSpaceTotal.ToString() + " MB";
                storageIcon.sprite = storageIconSdcard;
            }
        }
    }
    private void UpdateMemoryStorageText()
    {
        // The toggles mirror selectedStorageId, and the storage text is then refreshed from the
        // cached storageSFSO.
        if (selectedStorageId == 0)
        {
            internalStorage.IsOn = true;
            sdStorage.IsOn = false;
        }
        else if (selectedStorageId == 1)
        {
            internalStorage.IsOn = false;
            sdStorage.IsOn = true;
        }
        UpdateStorageSpaceText();
    }
    public void LeftButtonClicked()
    {
        // Paging only moves the local index and its label; no image is fetched until
        // PreviewButtonClicked is called.
        if (currentImageIndex > 0)
        {
            currentImageIndex--;
            if (currentImageIndexText != null)
            {
                currentImageIndexText.text = (currentImageIndex + 1).ToString();
            }
        }
    }

    public void RightButtonClicked()
    {
        // The upper bound is totalImages - 1, so with zero images the bound is -1 and the index
        // never advances.
        if (currentImageIndex < totalImages - 1)
        {
            currentImageIndex++;
            if (currentImageIndexText != null)
            {
                currentImageIndexText.text = (currentImageIndex + 1).ToString();
            }
        }
    }

    public void PreviewButtonClicked()
    {
        if (GameManager.isInDemoMode)
        {
            return;
        }
        if (totalImages > 0)
        {
            // Asks the server for the image at the current index; the reply comes back through
            // OnPreviewVideoSlide into DownloadTextureCompleted.
            SmartfoxManager.instance.sfsPublicMessages.mediaRequest(currentImageIndex,0);
            // The spinner stays up until the download finishes or fails.
            loadingObject.SetActive(true);
        }
    }

    public void OnInternalStorageClicked()
    {
        if (GameManager.isInDemoMode)
        {
            return;
        }
        // The local selection is set before the server replies, and a later previewSFSO update
        // carrying "sl" overwrites it.
        selectedStorageId = 0;
        SmartfoxManager.instance.sfsPublicMessages.mediaSet(selectedStorageId);
        UpdateMemoryStorageText();

    }
    public void OnSdStorageClicked()
    {
        if (GameManager.isInDemoMode)
        {
            return;
        }
        // Refused while the known SD total is 0, for example before any storageSFSO has arrived.
        if (storageSpaceTotal != 0)
        {
            selectedStorageId = 1;
            SmartfoxManager.instance.sfsPublicMessages.mediaSet(selectedStorageId);
            UpdateMemoryStorageText();
        }
    }

    private void ShowImageOnPreview(int index, Texture tex2d)
    {
        // Display the image on the previewImage object
        previewImage.texture = tex2d;
        previewImage.gameObject.SetActive(true);

        // Hide the no image object
        if (noImageObject != null)
        {
            noImageObject.SetActive(false);
        }

        // The index is taken from the downloaded slide, so the labels follow what the server
        // returned rather than local paging.
        currentImageIndex = index;

        // Update the text fields
        if (totalImagesText != null)
        {
            totalImagesText.text = (currentImageIndex + 1).ToString() + "/" + totalImages.ToString();
        }
        Debug.Log("TextutreDownloaded " + index);
    }
    public void DownloadTextureCompleted(int index, string data)
    {
        Debug.Log("TextutreDownloaded data " + index);
        // Runs as a coroutine on this component, so it stops if the object is disabled or
        // destroyed mid-download.
        StartCoroutine(DownloadImage(index, data));
    }
    private void ClearCurrentImage()
    {
        loadingObject.SetActive(false);
        if (noImageObject != null)
        {
            noImageObject.SetActive(true);
        }
        previewImage.gameObject.SetActive(false);
    }
    IEnumerator DownloadImage(int index, string url)
    {
        Debug.Log(index + " " + url);
        loadingObject.SetActive(true);
        using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
        {
            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
            {
                // On failure the spinner is hidden and the placeholder shown, while the previous
                // texture stays in downloadedTexture.
                ClearCurrentImage();
                Debug.Log("preview image" + request.error);
            }
            else
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(request);
                if (downloadedTexture != null)
                {
                    // Destroying the old texture before storing the new one means only one
                    // downloaded texture is held at a time.
                    Destroy(downloadedTexture);
                }
                downloadedTexture = texture;
                loadingObject.SetActive(false);
                ShowImageOnPreview(index, texture);

            }
        }
    }
    private void DownloadTextureFailed()
    {
        ClearCurrentImage();
    }
    public void OnFormatClicked()
    {
        if (GameManager.isInDemoMode)
        {
            return;
        }
        if (selectedStorageId == 0)
        {
            // Both prompts confirm into FormatDConfirmed, which reads selectedStorageId again at
            // confirm time.
            PopupWindowManager.Instance.OpenINAppConfirmationPopup("Do you want to format internal memory ?", FormatDConfirmed, OnFormatCanceled);
        }else
        {
            PopupWindowManager.Instance.OpenINAppConfirmationPopup("Do you want to format sd card ?", FormatDConfirmed, OnFormatCanceled);

        }
    }
    private void FormatDConfirmed()
    {
        if (GameManager.isInDemoMode)
        {
            return;
        }
        // Sends the format command for the storage selected at confirmation; an id other than 0 or
        // 1 sends nothing.
        if (selectedStorageId == 0)
        {
            SmartfoxManager.instance.sendPublicCommand("formatintern");
        }
        else if (selectedStorageId == 1)
        {
            SmartfoxManager.instance.sendPublicCommand("formatsd");
        }
    }
    /// <summary>
    /// Cancelling needs no further action here.
    /// </summary>
    private void OnFormatCanceled()
    {
    }
}
