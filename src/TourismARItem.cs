/*
 * Drives a spinning tourism marker. Load sets the title on every description label and stores the
 * image URL and the place id. Start downloads that image and applies it as imageRenderer's main
 * texture. While enabled, the marker listens to MapControl.onDronePlayerChangeEvent and lights
 * objectRender's emission colour only when the event's id equals its own. SetHighlighted sets the
 * same two states directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.Networking;

public class TourismARItem : MonoBehaviour
{
    public TMP_Text[] descriptionText;
    public string imageUrl;
    public Renderer imageRenderer;
    public Renderer objectRender;
    public Color emisiveColor;
    public int id;

    private void Awake()
    { 
        
    }

    // Start is called before the first frame update
    void Start()
    {
        // The download uses imageUrl as it stands when Start runs, so Load has to be called before
        // then for its URL to be fetched.
        StartCoroutine(GetTexture(imageUrl));
    }

   
    private void OnEnable()
    {
        // The subscription follows the enable state, so disabled markers ignore selection changes.
        MapControl.onDronePlayerChangeEvent += OnSelectionChanged;
    }
    private void OnDisable()
    {
        MapControl.onDronePlayerChangeEvent -= OnSelectionChanged;
    }

    public void Load(string titleStr,string url, int id)
    {
        this.imageUrl = url;

        for (int i = 0; i < descriptionText.Length; i++)
        {
            descriptionText[i].text = titleStr;
        }

        this.id = id;
    }

    public void SetDescription(string text)
    {
        for (int i = 0; i < descriptionText.Length; i++)
        {
            descriptionText[i].text = text;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Turns 20 degrees per second about the Y axis, independent of frame rate.
        transform.Rotate(new Vector3(0, 20 * Time.deltaTime, 0));
    }

    IEnumerator GetTexture(string url)
    {

        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url))
        {
            yield return www.SendWebRequest();
            
            // On failure the error is only logged and the renderer keeps its current texture.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                Texture2D myTexture = DownloadHandlerTexture.GetContent(www);
                imageRenderer.material.mainTexture  = myTexture;
            }
        }
    }

    public void OnSelectionChanged(int mapId)
    {
        Debug.Log("Tour OnSelected" + mapId);
        if (mapId == id)
        {
            objectRender.material.SetColor("_EmissionColor", emisiveColor);
        }
        else
        {
            // Black emission turns the glow off for every marker whose id does not match.
            objectRender.material.SetColor("_EmissionColor", Color.black);
        }
    }

    public void SetHighlighted(bool isSelcted)
    {
        if (isSelcted)
        {
            objectRender.material.SetColor("_EmissionColor", emisiveColor);
        }
        else
        {
            objectRender.material.SetColor("_EmissionColor", Color.black);
        }
    }
}
