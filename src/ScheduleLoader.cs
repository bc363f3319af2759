/*
 * Fills a scroll list with schedule rows each time the panel is enabled. The coroutine destroys
 * the rows from the last load, fetches the schedule from the API, and instantiates one prefab per
 * entry under contentParent. Each row is tracked in scheduleItemList so the next load can remove
 * it. Enabling the panel gives gamepad focus to the close button, and closing hides the panel and
 * hands focus to closeGamepadHighlight.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ScheduleLoader : MonoBehaviour
{
    [SerializeField]
    GameObject scheduleItemPrefab;
    [SerializeField]
    Transform contentParent;

    [SerializeField]
    Sprite activeSprite;

    [SerializeField] GameObject closeGamepadHighlight;

    private void OnEnable()
    {
        StartCoroutine(loadSchedulerData());

        // Focus moves to the close button right away, before the request finishes.
        GameStateManager.instace.selectButton(closeButtonObject);
    }

    public void OnCloseClicked()
    {
        gameObject.SetActive(false);
        if (closeGamepadHighlight != null)
            GameStateManager.instace.selectButton(closeGamepadHighlight);
    }


    [SerializeField] GameObject closeButtonObject;

    List<GameObject> scheduleItemList = new List<GameObject>();

    /// <summary>
    /// Old rows are removed before the request, so a failed request leaves the list empty rather
    /// than stale.
    /// </summary>
    IEnumerator loadSchedulerData()
    {
        // clear old
        foreach (var item in scheduleItemList)
        {
            Destroy(item);
        }
        scheduleItemList.Clear();


        string formUrl = GameManager.GetApiUrl("ScheduleLoader", "");

        using (UnityWebRequest www = UnityWebRequest.Get(formUrl))
        {
            yield return www.SendWebRequest();

            // Network or HTTP failures are only logged, and no rows are built.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log("Error loading active missions");
            }
            else
            {

                JSONObject jsonResult = new JSONObject(www.downloadHandler.text, -2, false, false);

                // The response must carry success equal to 1 and an info array, whose elements
                // supply mode, date and time strings.
                if (jsonResult["success"].n == 1f)
                {

                    for (int i = 0; i < jsonResult["info"].Count; i++)
                    {
                        JSONObject mission = jsonResult["info"][i];

                        GameObject obj = Instantiate(scheduleItemPrefab, contentParent);

                        ScheduleItem scheduleItem = obj.GetComponent<ScheduleItem>();

                        scheduleItem.modeText.text = mission["scheduled_mode"].str;
                        scheduleItem.dateText.text = mission["scheduled_date"].str;
                        scheduleItem.timeText.text = mission["scheduled_time"].str;

                        // Any status other than exactly "SCHEDULED" swaps in activeSprite and
                        // resizes the icon to it; scheduled rows keep the prefab's icon.
                        if (mission["scheduled_status"].str != "SCHEDULED")
                        {
                            scheduleItem.iconImage.sprite = activeSprite;
                            scheduleItem.iconImage.SetNativeSize();


                        }


                        scheduleItemList.Add(obj);
                    }
                }
            }
        }
    }
}
