/*
 * Process-wide singleton that fetches the client's IP and the list of video servers. Load starts
 * both requests without waiting on either, so they may finish in any order. The IP result goes
 * into GameManager.serverName, and the server list is stored in servBalanceInfo, after which
 * OnServerInfo fires. Selecting the private server switches both URLs to paths under
 * GameManager.baseServerUrl.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

using System;

public class ServerInfo
{

    public JSONObject servBalanceInfo;

    private ServerInfo() { }

    public static readonly ServerInfo instance = new ServerInfo();
    public static ServerInfo Instance
    {
        get
        {
            return instance;
        }
    }

    public void Load()
    {
        Debug.Log("load server");
        loadIp();
        loadServer();
    }

    /// <summary>
    /// Initialised with an empty delegate, so it can be raised when nothing has subscribed.
    /// </summary>
    public static event Action OnServerInfo = delegate { };

    /// <summary>
    /// Never reset, so once three failures have accumulated across all loads, no further retries
    /// happen.
    /// </summary>
    int tryCount;
    async void loadServer()
    {
        string formUrl = GameManager.serversLocationUrl;
        if(ServerSettingsPopup.privateServerSelected == 1)
        {
            formUrl = GameManager.baseServerUrl + "admin/apisessions.php?action=getServersLocation";
        }
        using (UnityWebRequest www = UnityWebRequest.Get(formUrl))
        {
            await www.SendWebRequest();
            
            if (www.isNetworkError || www.isHttpError)
            {
                tryCount++;
                Debug.Log("servers" + www.error);
                // A failure retries at once with a new request; with tryCount starting at 0, this
                // allows at most three attempts in total.
                if (tryCount < 3)
                {
                    loadServer();
                }
            }
            else
            {
                JSONObject jsonResult = new JSONObject(www.downloadHandler.text, -2, false, false);

                // The whole response is kept, not just its info section, and the event fires only
                // on success.
                if ((int)jsonResult["success"].n == 1)
                {
                    servBalanceInfo = jsonResult;
                    OnServerInfo();
                }
                else
                {
                    Debug.Log("Error ");
                }
            }
        }
    }

    async void loadIp()
    {
        string formUrl = GameManager.ipAddressUrl;
        if (ServerSettingsPopup.privateServerSelected == 1)
        {
            formUrl = GameManager.baseServerUrl + "ipcheck.php";
        }
        using (UnityWebRequest www = UnityWebRequest.Get(formUrl))
        {
            await www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log("servers" + www.error);
                
            }
            else
            {
                JSONObject jsonResult = new JSONObject(www.downloadHandler.text, -2, false, false);

                if ((int)jsonResult["success"].n == 1)
                {
                    // The "ip" field becomes the server name that ServerSelection matches against
                    // each server's domain.
                    GameManager.serverName = jsonResult["ip"].str;
                }
                else
                {
                    Debug.Log("Error " + jsonResult["error"].str);
                }
            }
        }
    }
}
