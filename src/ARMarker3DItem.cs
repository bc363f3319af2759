/*
 * Drives one 3D marker in the scene. It spins about Y at 20 degrees a second and glides to new
 * local positions. It shows a description on every text field, toggles a selection object, and
 * fetches its image texture at Start when imageUrl is set. Each move starts from wherever the
 * object currently is, so moves can be chained or interrupted.
 */
using Mapbox.Unity.Map;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

public class ARMarker3DItem : MonoBehaviour
{
    public TMP_Text[] descriptionText;
    public string imageUrl;
    public Renderer objectRender;
    public Renderer imageRenderer;
    public GameObject selectObject;
    public Color emisiveColor;
    public Color normalColor;
    public int id;

    Vector3 targetPos;
    Vector3 sourcePos;
    float targetStartTime;
    bool isTargetMove = false;

    void Awake()
    {
        sourcePos = targetPos = transform.localPosition;
    }

    void Start()
    {
        if (!string.IsNullOrEmpty(imageUrl))
        {
            StartCoroutine(LoadImage(imageUrl));
        }
    }

    public void ChangeDescription(string description)
    {
        for (int i = 0; i < descriptionText.Length; i++)
        {
            descriptionText[i].text = description;
        }
    }

    /// <summary>
    /// Restarts the glide from the current position, so calling it during a move redirects from
    /// where the object is now.
    /// </summary>
    public void TargetChangePosition(Vector3 targetPos)
    {
        targetStartTime = 0;
        sourcePos = transform.localPosition;
        this.targetPos = targetPos;

        isTargetMove = true;
    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(new Vector3(0, 20 * Time.deltaTime, 0));

        // targetStartTime counts seconds and Lerp clamps it to 1, so each move takes about one
        // second and ends exactly at the target once the count passes 1.
        if (isTargetMove && targetStartTime <= 1)
        {
            targetStartTime += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(sourcePos, targetPos, targetStartTime);
        }
    }

    public void SelectMarker(bool isSelect)
    {
        if (isSelect)
        {
            selectObject.SetActive(true);
        }
        else
            selectObject.SetActive(false);
    }

    IEnumerator LoadImage(string url)
    {
        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url))
        {
            yield return www.SendWebRequest();

            // On failure the error is only logged and the renderer keeps whatever texture it had.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                var texture = DownloadHandlerTexture.GetContent(www);
                imageRenderer.material.mainTexture = texture;
            }
        }
    }
}
