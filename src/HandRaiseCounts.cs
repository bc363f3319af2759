/*
 * Shows four room counters: crew, observers, unmuted voices and raised hands. They are refreshed
 * on each "cockpitSeatsCount" message, which is subscribed in Start and unsubscribed in OnDestroy.
 */
using TMPro;
using UnityEngine;
using Sfs2X.Core;
using Sfs2X.Entities.Data;

public class HandRaiseCounts : MonoBehaviour
{
    [SerializeField]
    private TMP_Text crewCountText;
    [SerializeField]
    private TMP_Text observerCountText;
    [SerializeField]
    private TMP_Text activeVoiceCountText;
    [SerializeField]
    private TMP_Text handRaiseCountText;

    // Start is called before the first frame update
    void Start()
    {
        Network.MessageDispatcher.Instance.AddMessageListener("cockpitSeatsCount", OnCockpitUpdate);
    }
    private void OnDestroy()
    {
        Network.MessageDispatcher.Instance.RemoveMessageListener("cockpitSeatsCount", OnCockpitUpdate);
    }
    private void OnCockpitUpdate(BaseEvent e)
    {
        ISFSObject data = (ISFSObject)e.Params["data"];
        int privateCrewCnt = 0;
        // "privateCrewCnt" is optional and counts as 0 when absent, while the other four keys are
        // read without a presence check.
        if (data.ContainsKey("privateCrewCnt"))
        {
            privateCrewCnt = data.GetInt("privateCrewCnt");
        }
        // The displayed crew count is the sum of both fields, so crewCnt 3 and privateCrewCnt 2
        // show "5".
        crewCountText.text = (data.GetInt("crewCnt")+ privateCrewCnt).ToString();
        observerCountText.text = (data.GetInt("observerCnt")).ToString();
        activeVoiceCountText.text = data.GetInt("unmutedCnt").ToString();
        handRaiseCountText.text = data.GetInt("handRaiseCnt").ToString();
    }
}
