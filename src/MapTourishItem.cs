/*
 * Holds one map list entry: its button sprite, number label and a texture downloaded from
 * imageUrl.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class MapTourishItem : MonoBehaviour
{
    [SerializeField] Image _image;
    [SerializeField] Sprite _buttonSelected;
    [SerializeField] Sprite _buttonNormal;
    public Button mapButton;
    public Text numberText; 
    public RawImage locationImage; 
    public string description;  
    public string placeName;

    public string imageUrl;
    public Texture imageTexture;
    private void Start()
    {
        // imageUrl is read only here, so a URL that Load sets after Start has run is never
        // fetched.
        StartCoroutine(LoadImageFromURL(imageUrl));
    }
    public void Load(string titleStr, string url)
    {
        imageUrl = url;
        numberText.text = titleStr;
    }

    /// <summary>
    /// True shows the selected sprite, false the normal one.
    /// </summary>
    public void ClickButton(bool a)
    {
        if (a)
        {
            _image.sprite = _buttonSelected;
        }
        else
        {
            _image.sprite = _buttonNormal;
        }
    }
    IEnumerator LoadImageFromURL(string imageUrl)
    {
        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(imageUrl))
        {
            yield return www.SendWebRequest();

            // On failure the error is logged and imageTexture keeps its previous value.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(www);
                // The texture is only stored here; it is not assigned to locationImage.
                imageTexture = texture;
            }
        }
    }
}
