/*
 * Represents one map icon. Load sets its number and type, SetSelect swaps its sprite, and Start
 * downloads an optional image into imageTexture for ARMarkerMap's detail panel. The chosen sprite
 * depends on selection first, then on marker type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

public class ARMarkerMapItem : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    private Image _buttonImage;
    [SerializeField]
    private Sprite _buttonSelected;
    [SerializeField]
    private Sprite buttonNormal;
    [SerializeField]
    private Sprite buttonGroundUnit;
    [SerializeField]
    private Sprite buttonAdmin;
    [SerializeField]
    private Sprite buttonHighlight;

    public Text numberText;


    /// <summary>
    /// Only SetSelect changes this flag. UI focus changes soloSelected instead, so focus alone
    /// never shows the selected sprite.
    /// </summary>
    private bool _isSelected;
    private bool soloSelected;
    private int markerType;

    public string description;
    public string placeName;
	public string imageUrl;
	public Texture imageTexture;

    public MarkerInfo marker;

  
    private void Awake()
    {
        _buttonImage = GetComponent<Image>();
    }
    private void Start() {
        if (!string.IsNullOrEmpty(imageUrl))
		{
			StartCoroutine(DownloadImage(imageUrl));
		}
    }
    // Remotely download the image into a texture
	IEnumerator DownloadImage(string imageUri)
	{
		// Download the image
		using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(imageUri))
		{
			yield return www.SendWebRequest();
			// On failure the error is logged and imageTexture stays null, which ARMarkerMap treats
			// as having no photo.
			if(www.isNetworkError || www.isHttpError)
			{
				Debug.Log(www.error);
			}
			else
			{
				Texture2D tex = DownloadHandlerTexture.GetContent(www);

				imageTexture = tex;
			}
		}
	}
    public void Load(string titleStr, int t)
    {
        numberText.text = titleStr;
        

        //Type
        markerType = t;

        // Types 0 and 1 use buttonAdmin, and types 3 and 4 use buttonGroundUnit. Any other type
        // keeps the prefab's sprite until UpdateSprite runs, which maps type 2 to buttonNormal and
        // every other type to buttonAdmin.
        if(markerType == 0 || markerType == 1)
        {
            _buttonImage.sprite = buttonAdmin;
        }else if(markerType == 3 || markerType == 4){
            _buttonImage.sprite = buttonGroundUnit;
        }
    }

    public void SetSelect(bool isSelect)
    {
        _isSelected = isSelect;

        UpdateSprite();


    }

    void UpdateSprite()
    {
        if(_isSelected){
           _buttonImage.sprite = _buttonSelected; 
        }else{
            if(markerType == 2)
            {
                _buttonImage.sprite = buttonNormal;
            }else if(markerType == 3 || markerType == 4)
            {
                _buttonImage.sprite = buttonGroundUnit;
            }else
            {
                _buttonImage.sprite = buttonAdmin;
            }
            
        }
    }
    /// <summary>
    /// Losing focus redraws the sprite from the stored selection and type.
    /// </summary>
    public void OnDeselect(BaseEventData eventData)
    {
        soloSelected = false;
        UpdateSprite();

    }

    public void OnSelect(BaseEventData eventData)
    {
        soloSelected = true;


        
    }
}
