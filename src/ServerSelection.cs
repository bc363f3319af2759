/*
 * Fills a TMP dropdown with the locations of the video servers from ServerInfo. It preselects the
 * one whose domain equals GameManager.serverName and copies that server's normal and low
 * thresholds into static fields. Choosing another entry updates the server name and thresholds,
 * and the list refreshes whenever OnServerInfo fires.
 */
using System.Collections.Generic;
using UnityEngine;




using System;
using TMPro;

public class ServerSelection : MonoBehaviour {
    TMP_Dropdown dropdown;

    /// <summary>
    /// Defaults used until a server entry supplies thresholds.
    /// </summary>
    public static int thresholdNormal = 10;
    public static int thresholdLow = 5;
    void Start() {
        ServerInfo.OnServerInfo += Instance_OnServerInfo;
        // Called once directly so that data loaded before this object started is shown too.
        Instance_OnServerInfo();
    }

    private void OnDestroy() {
        ServerInfo.OnServerInfo -= Instance_OnServerInfo;
    }
    private void Instance_OnServerInfo() {
        if (ServerInfo.Instance.servBalanceInfo == null) {
            return;
        }

        JSONObject list = ServerInfo.Instance.servBalanceInfo["info"]["video_servers"];

        List<string> servers = new List<string>(list.Count);

        int selectedIndex = 0;
        for (int i = 0; i < list.Count; i++) {
            string dns = list[i]["domain"].str;
            servers.Add(list[i]["location"].str);

            // selectedIndex is set before the thresholds are read, so a missing threshold keeps
            // the match but leaves the previous thresholds; with no match, index 0 is selected.
            try {
                if (GameManager.serverName == dns) {
                    selectedIndex = i;

                    thresholdNormal = (int)list[i]["threshold"]["normal"].n;
                    thresholdLow = (int)list[i]["threshold"]["low"].n;
                }
            }
            catch (Exception) {

            }
        }

        if (dropdown == null && base.enabled) {
            dropdown = GetComponent<TMP_Dropdown>();
        }

        if (dropdown != null) {
            dropdown.ClearOptions();
            dropdown.AddOptions(servers);
            dropdown.value = selectedIndex;
        }
    }

    /// <summary>
    /// value indexes the same server list the options were built from, and servBalanceInfo must
    /// already be loaded.
    /// </summary>
    public void OnValueChanged(int value) {
        JSONObject list = ServerInfo.Instance.servBalanceInfo["info"]["video_servers"];

        GameManager.serverName = list[value]["domain"].str;

        thresholdNormal = (int)list[value]["threshold"]["normal"].n;
        thresholdLow = (int)list[value]["threshold"]["low"].n;
    }
}
