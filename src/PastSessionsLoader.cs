/*
 * Fetches the past-session list from the admin API once, in Awake, and adds one item per session
 * under the content parent. Each item's button plays that session's video through
 * PastSessionVideoManager. The loading indicator is hidden when the request finishes, whether or
 * not it succeeded. Closing hides the panel and moves gamepad selection to the configured
 * highlight object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class PastSessionsLoader : MonoBehaviour
{
    [SerializeField] private GameObject pastSessionItemPrefab;
    [SerializeField] private Transform contentParent;
    [SerializeField] private GameObject loadingObject;
    [SerializeField] private GameObject closeGamepadHighlight;
    [SerializeField] private GameObject closeButtonObject;
    /// <summary>
    /// Items made by the previous load, destroyed at the start of the next one.
    /// </summary>
    List<GameObject> items=new List<GameObject>();
    
    public string[] urls =
    {
       "https://webcdn.ralvelix.example/videos/original_1230.mp4",
       "https://webcdn.ralvelix.example/replay_videos/12243.mp4"
    };
    
    void Awake()
    {
       StartCoroutine(LoadMissions());
       GameStateManager.instace.selectButton(closeButtonObject); 
    }

    public void OnCloseClicked()
    {
        gameObject.SetActive(false);
        if (closeGamepadHighlight != null)
        {
            GameStateManager.instace.selectButton(closeGamepadHighlight);
        }
    }

    IEnumerator LoadMissions()
    {
        
        foreach (var VARIABLE in items)
        {
            Destroy(VARIABLE);
        }
        items.Clear();
        
        using (var www = UnityWebRequest.Get("https://admin.ralvelix.example/admin/apisessions.php?action=getPastSessions"))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log("Error loading active missions");
            }
            else
            {
                var resultString = www.downloadHandler.text;
                var obj = new JSONObject(resultString, -2, false, false);
                // Items are built only when the success number is exactly 1. Any other value
                // leaves the list empty and logs nothing.
                if (obj["success"].n == 1)
                {   
                    for (int i = 0; i < obj["info"].Count; i++)
                    {
                        var info = obj["info"][i];
                        
                        GameObject go = Instantiate(pastSessionItemPrefab, contentParent);
                        PastSessionItem item = go.GetComponent<PastSessionItem>();
                        item.descriptionText.text = info["title"].str;
                        var videoDate = info["created_at"].str;
                        // Backslashes left over from JSON escaping are stripped from the date and
                        // the URL, so "a\/b" becomes "a/b".
                        item.dateText.text = videoDate.Replace("\\", "");
                        item.url = info["video_url"].str;
                        item.url = item.url.Replace("\\", "");
                        // Each lambda captures its own iteration's item, so each button plays its
                        // own URL, read at click time.
                        item.GetComponent<Button>().onClick.AddListener(() => { PastSessionVideoManager.Instance.PlayUrl(item.url); });
                        items.Add(go);
                    }
                }
            }
        }
        loadingObject.SetActive(false);
    }

    public class LoaderState
    {
        public int index;
    }
}
