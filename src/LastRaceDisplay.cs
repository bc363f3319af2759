/*
 * Rebuilds a list of last-race results for the current player and selected mission from the
 * "LastRace" API. It fetches on start and again after each SoMissionFinish event that comes with
 * no network error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LastRaceDisplay : MonoBehaviour
{
    [SerializeField] private GameObject LastRaceItemPrefab;
    [SerializeField] private Transform  listParent;

    void Start() {
        SmartfoxManager.SoMissionFinish += SmartfoxManager_SoMissionFinish;
        StartCoroutine(UpdateRaceTime());
    }

    void OnDestroy() {
        SmartfoxManager.SoMissionFinish -= SmartfoxManager_SoMissionFinish;
    }

    /// <summary>
    /// The event's arguments are ignored; the whole list is fetched again.
    /// </summary>
    void SmartfoxManager_SoMissionFinish(int id, string pilotName, int duration, int rank) {
        if (!GameManager.fcNetworkError) {
            StartCoroutine(UpdateRaceTime());
        }
    }

    IEnumerator UpdateRaceTime() {
        // Old rows are destroyed before the request, so a failed request or a success value other
        // than 1 leaves the list empty.
        foreach (Transform child in listParent) {
            Destroy(child.gameObject);
        }
        string raceListUrl = "LastRace";
        // The player id is passed as the first query value and missionId is appended to it.
        var    www         = new WWW(GameManager.GetApiUrl(raceListUrl, GameManager.player_id + "&missionId=" + GameManager.selectedMission.missionId));
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            JSONObject dataNode = new JSONObject(www.text);
            if (dataNode["success"].i == 1) {
                for (int i = 0; i < dataNode["info"].Count; i++) {
                    LastRaceItem item = Instantiate(LastRaceItemPrefab).GetComponent<LastRaceItem>();
                    int          time = (int)dataNode["info"][i]["duration"].i;
                    // Duration is whole seconds shown as m:ss. For example, 125 gives 2 and 5,
                    // shown as 2:05.
                    int          minutes = (int)(time / 60);
                    int          seconds = (int)(time % 60);
                    item.time.text = string.Format("{0:0}:{1:00}", minutes, seconds);
                    // Rank comes from the row's position in the response, so the server's order
                    // decides it.
                    item.rank.text = (i + 1).ToString() ?? "";
                    item.nickName.text = dataNode["info"][i]["pilotName"].str;
                    item.rings.text = dataNode["info"][i]["ringsCollected"].i.ToString() ?? "";
                    item.transform.SetParent(listParent, false);
                }
            }
        }
    }
}
