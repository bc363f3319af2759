/*
 * Fills the mission leaderboard panels from web requests and keeps the shown panel in step across
 * a SmartFox room. Outside a mission, Start disables the component and does nothing else.
 * Otherwise it waits one second and then fetches the mission board, in all and recent variants,
 * once the briefing config and the selected mission exist. It also fetches the current player's
 * pilot board in the same two variants. Each fetch clears its parent, downloads JSON and adds one
 * row per entry, retrying on failure up to a counter shared per board type. Local toggle changes
 * are broadcast as a state code by SendBoardState, and leaderboardState applies a received code to
 * the toggles and panels.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Random = UnityEngine.Random;

public class LoadLeaderBoard : MonoBehaviour
{
    public GameObject leaderBoard;

    public GameObject leaderBoardPilot;

    public GameObject LastRaceObject;

    public Toggle leaderBoardToggle;

    public Toggle leaderBoardPilotToggle;

    public Toggle lastRaceToggle;
    
    public Transform leaderBoardParent;

    public Transform leaderBoardRecentParent;

    public Toggle leaderBoardAll;

    public Toggle leaderBoardRecent;

    public GameObject leaderBoardItemPrefab;

    public GameObject leaderBoardItemCollectionPrefab;

    public GameObject headerLeaderboard;

    public GameObject headerLeaderboardCollection;
    
    /// <summary>
    /// Indexed directly by the avatar number of each mission-board row, so every number the server
    /// sends must be within this array's length.
    /// </summary>
    public Sprite[] AvatarSprites;

    public Transform leaderBoardPilotParent;

    public Transform leaderBoardPilotRecentParent;

    public Toggle leaderBoardPilotAll;

    public Toggle leaderBoardPilotRecent;

    public GameObject leaderBoardPilotItemPrefab;

    /// <summary>
    /// Failure count shared by both mission-board fetches (all and recent); nothing here resets it,
    /// so together they get at most four retries: failures 1 to 4 retry and the fifth stops.
    /// </summary>
    int retryCount;

    /// <summary>
    /// Same limit for the two pilot-board fetches, counted separately from the mission board.
    /// </summary>
    int retryCountPilot;

    bool Syncband;
    // Start is called before the first frame update
    void Start()
    {
        // Outside a mission the panel disables itself before subscribing to any event or starting
        // any fetch.
        if (!GameStateManager.IsMission)
        {
            gameObject.SetActive(false);
            return;
        }
        // Last race is the view shown first.
        lastRaceToggle.isOn = true;
        SmartfoxManager.onAddPilot += ScoreUpdate;
         StartCoroutine(_FetchLeaderboardDetails());
        SmartfoxManager.instance.onLeaderState += leaderboardState;
    }

    /// <summary>
    /// Refreshes every board in single-player only; in multiplayer this handler fetches nothing.
    /// </summary>
    private void ScoreUpdate(int f1, string f2, int f3, int f4)
    {
        if (!GameManager.isMultiplayer)
        { 
                StartCoroutine(_FetchLeaderboardDetails());
         
        }
    }
    IEnumerator _FetchLeaderboardDetails()
    { 
        {
            // The one-second wait runs before every refresh, including the first one from Start.
            yield return new WaitForSeconds(1);
            // With no game mode set, the refresh stops here and no board is requested.
            if(GameStateManager.gameMode=="")
                yield break;
            StartCoroutine(LoadLast());
            // Pilot boards are keyed by the player id; appending "&recent" to the id asks for the
            // recent list.
            StartCoroutine(_FetchLeaderboardPilot(GameManager.GetApiUrl("LeaderboardPilot", GameManager.player_id.ToString()), leaderBoardPilotParent));
            StartCoroutine(_FetchLeaderboardPilot(GameManager.GetApiUrl("LeaderboardPilot",GameManager.player_id+"&recent"), leaderBoardPilotRecentParent));
        }
    }
   

    private void OnDestroy()
    {
        // Removing a handler that was never added, as when Start returned early, has no effect.
        SmartfoxManager.instance.onLeaderState -= leaderboardState;
        SmartfoxManager.onAddPilot -= ScoreUpdate;
    }
    
    IEnumerator LoadLast()
    {
        // Checks each frame until the briefing config and the selected mission are both present;
        // neither is set in this class.
        yield return new WaitUntil(() => ConfigLoader.configData["briefing"] != null &&GameManager.selectedMission!=null);

        if (ConfigLoader.configData["briefing"]==null ||ConfigLoader.configData["briefing"].Count==0)
        {
            Syncband = true;
        }
        // The selected mission id picks the board; "&recent" appended to the id requests the
        // recent variant.
        StartCoroutine(_FetchLeaderboardDetails(GameManager.GetApiUrl("Leaderboard", GameManager.selectedMission.missionId.ToString()), leaderBoardParent));
        StartCoroutine(_FetchLeaderboardDetails(GameManager.GetApiUrl("Leaderboard", GameManager.selectedMission.missionId.ToString()+"&recent"), leaderBoardRecentParent));
    }

    public void SendBoardState()
    {
        // Codes: 0 mission all, 1 mission recent, 2 pilot all, 3 pilot recent, 5 last race; every
        // branch below assigns one, so -1 is never sent.
        int state = -1;
        if (leaderBoardToggle.isOn)
        {
            if (leaderBoardAll.isOn)
            {
                state = 0;
            }
            else
            {
                state = 1;
            }
        }
        else if (leaderBoardPilotToggle.isOn)
        {
            if (leaderBoardPilotAll.isOn)
            {
                state = 2;
            }
            else
            {
                state = 3;
            }
        }
        else
        {
            state = 5;
        }
        ISFSObject data = new SFSObject();
        data.PutInt("state", state);
        // Broadcast to the room as a public message named LeaderState.
        SmartfoxManager.instance.sfs.Send(new PublicMessageRequest("LeaderState", data));
    }

    public void leaderboardState(ISFSObject obj)
    {
        int type = obj.GetInt("state");
        // Hidden first so that only code 5 brings the last race view back.
        LastRaceObject.SetActive(false);
        if (type== 5)
        {
            lastRaceToggle.isOn = true;
            LastRaceObject.SetActive(true);
            leaderBoard.SetActive(false);
            leaderBoardPilot.SetActive(false);
            return;
        }
        // Codes 0 and 1 select the mission board; every other code except 5 falls to the pilot
        // board.
        if (type== 0|| type== 1)
        {
            leaderBoardToggle.isOn = true;
            leaderBoard.SetActive(true);
            leaderBoardPilot.SetActive(false);
            if (type== 0)
            {
                leaderBoardAll.isOn = true;
                leaderBoardParent.gameObject.SetActive(true);
                leaderBoardRecentParent.gameObject.SetActive(false);
            }
            else
            {
                leaderBoardParent.gameObject.SetActive(false);
                leaderBoardRecentParent.gameObject.SetActive(true);
                leaderBoardRecent.isOn = true;
            }
        }
        else
        {
            leaderBoardPilotToggle.isOn = true;
            leaderBoard.SetActive(false);
            leaderBoardPilot.SetActive(true);
            // Code 2 shows the full pilot list; any other code reaching here shows the recent one.
            if (type== 2)
            {
                leaderBoardPilotParent.gameObject.SetActive(true);
                leaderBoardPilotRecentParent.gameObject.SetActive(false);
                leaderBoardPilotAll.isOn = true;
            }
            else
            {
                leaderBoardPilotParent.gameObject.SetActive(false);
                leaderBoardPilotRecentParent.gameObject.SetActive(true);
                leaderBoardPilotRecent.isOn=true;
            }
        }
    }
    public void OnBoardChange()
    {
        // Public observers cannot drive the view; in this class their panels change only through
        // leaderboardState.
        if (GameManager.IsPublicObserver)
        {
            return;
        }
        // Priority: last race, then mission board, otherwise the pilot board.
        if (lastRaceToggle.isOn)
        {
            LastRaceObject.SetActive(true);
            leaderBoard.SetActive(false);
            leaderBoardPilot.SetActive(false);
        }
        else if (leaderBoardToggle.isOn)
        {
            leaderBoard.SetActive(true);
            leaderBoardPilot.SetActive(false);
            LastRaceObject.SetActive(false);
        }
        else
        {
            leaderBoard.SetActive(false);
            leaderBoardPilot.SetActive(true);
            LastRaceObject.SetActive(false);
        }
        // Each local change is broadcast so the room can mirror it.
        SendBoardState();
    }
    public void OnLeaderBoardChange()
    {
        if (GameManager.IsPublicObserver)
        {
            return;
        }
        if (leaderBoardAll.isOn)
        {
            leaderBoardParent.gameObject.SetActive(true);
            leaderBoardRecentParent.gameObject.SetActive(false);
        }
        else
        {
            leaderBoardParent.gameObject.SetActive(false);
            leaderBoardRecentParent.gameObject.SetActive(true);
        }
        SendBoardState();
    }

    public void OnLeaderBoardPilotChange()
    {
        if (GameManager.IsPublicObserver)
        {
            return;
        }
        if (leaderBoardPilotAll.isOn)
        {
            leaderBoardPilotParent.gameObject.SetActive(true);
            leaderBoardPilotRecentParent.gameObject.SetActive(false);
        }
        else
        {
            leaderBoardPilotParent.gameObject.SetActive(false);
            leaderBoardPilotRecentParent.gameObject.SetActive(true);
        }
        SendBoardState();
    }


    /// <summary>
    /// Mission-board loader: clears parent, requests url and on success adds one row per info
    /// entry, using the collection layout in game mode "2".
    /// </summary>
    IEnumerator _FetchLeaderboardDetails(String url, Transform parent)
    {
        // Destroy is deferred to the end of the frame; each retry clears the parent again, so
        // failed attempts leave no stale rows.
        foreach (Transform child in parent)
        {
            Destroy(child.gameObject);
        }

        WWW www = new WWW(url);
        yield return www;
        Debug.Log("mission " + url);
        // An empty error only means the transfer worked; the body must still report success equal
        // to 1.
        if (string.IsNullOrEmpty(www.error))
        {
            JSONObject res = new JSONObject(www.text);

            GameObject item;
            // Game mode "2" switches both the header and the row prefab to the collection layout;
            // headers are toggled on every successful transfer.
            if (GameStateManager.gameMode == "2")
            {
                headerLeaderboard.SetActive(false);
                headerLeaderboardCollection.SetActive(true);
                item = leaderBoardItemCollectionPrefab;
            }
            else
            {
                headerLeaderboard.SetActive(true);
                headerLeaderboardCollection.SetActive(false);
                item = leaderBoardItemPrefab;
            }
            if (res["success"].n == 1)
            {
                for (int i = 0; i < res["info"].Count; i++)
                {
                    var board = Instantiate(item).GetComponent<LeaderBoardItem>();
                    // A missing date string becomes empty text.
                    board.date.text = res["info"][i]["date"].str ?? "";
                    board.rank.text = res["info"][i]["rank"].n.ToString();
                    board.nickName.text = res["info"][i]["nickName"].str;
                    board.avatar.sprite = AvatarSprites[(int)res["info"][i]["avatar"].n];
                    // Duration arrives in seconds; for example 125 gives 125/60 = 2 minutes and
                    // 125%60 = 5, shown as "2:05".
                    int seconds = (int)res["info"][i]["duration"].n;
                    int minutes = seconds / 60;
                    int dSecs = seconds % 60;
                    board.time.text = String.Format("{0:0}:{1:00}", minutes, dSecs);
                    // Passing false keeps the prefab's local layout under the parent instead of
                    // its world position.
                    board.transform.SetParent(parent, false);
                    if (GameStateManager.gameMode == "2")
                    {
                        board.score.text = res["info"][i]["items_collected"].n.ToString();
                        // raceSuccess 1 reads COMPLETE; any other value reads PARTIAL in yellow.
                        if ((int)res["info"][i]["raceSuccess"].n == 1)
                        {
                            board.status.text = "COMPLETE";
                        }
                        else
                        {
                            board.status.text = "PARTIAL";
                            board.status.color = Color.yellow;
                        }
                    }
                    else
                    {
                        board.score.text= res["info"][i]["shield_score"].n.ToString();
                    }
                }
            }
            else
            {
                // The server answered without success, so this counts against the shared limit and
                // retries the same url and parent.
                retryCount++;
                if (retryCount < 5)
                {
                    StartCoroutine(_FetchLeaderboardDetails(url, parent));
                }
            }
        }
        else
        {
            retryCount++;
            if (retryCount < 5)
            {
                StartCoroutine(_FetchLeaderboardDetails(url, parent));
            }
        }
    }
    
    
    /// <summary>
    /// Pilot-board loader with the same clear, request and retry flow, but rows show race name and
    /// shield score and failures count in retryCountPilot.
    /// </summary>
    IEnumerator _FetchLeaderboardPilot(String url, Transform parent)
    {
        foreach (Transform child in parent)
        {
            Destroy(child.gameObject);
        }

        WWW www = new WWW(url);
        yield return www;
        Debug.Log("mission " + url);
        if (string.IsNullOrEmpty(www.error))
        {
            JSONObject res = new JSONObject(www.text);
            if (res["success"].n == 1)
            {

                for (int i = 0; i < res["info"].Count; i++)
                {
                    var board = Instantiate(leaderBoardPilotItemPrefab).GetComponent<LeaderBoardPilotItem>();
                    board.date.text = res["info"][i]["date"].str ?? "";
                    int seconds = (int)res["info"][i]["duration"].n;
                    int minutes = seconds / 60;
                    int dSecs = seconds % 60;
                    // raceSuccess 2 shows a placeholder instead of the formatted duration.
                    if ((int)res["info"][i]["raceSuccess"].n == 2)
                    {
                        board.time.text = "-:--";
                    }
                    else
                    {
                        board.time.text = String.Format("{0:0}:{1:00}", minutes, dSecs);
                    }

                    // A missing race name becomes empty text.
                    board.race.text = res["info"][i]["raceName"].str ?? "";

                    board.score.text = res["info"][i]["shieldScore"].n.ToString();
                    board.transform.SetParent(parent, false);
                }
            }
            else
            {
                retryCountPilot++;
                if (retryCountPilot < 5)
                {
                    StartCoroutine(_FetchLeaderboardPilot(url, parent));
                }
            }
        }
        else
        {
            retryCountPilot++;
            if (retryCountPilot < 5)
            {
                StartCoroutine(_FetchLeaderboardPilot(url, parent));
            }
        }
    }


}
