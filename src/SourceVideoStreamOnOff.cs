/*
 * Shows and toggles a shared video stream on/off flag. Clicks flip the flag and broadcast it as
 * "s" (1 or 0) in a "start_stop_stream" public message, and engineers' clicks are ignored. Every
 * client, engineers included, updates its label from that message.
 */
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SourceVideoStreamOnOff : MonoBehaviour
{
    [SerializeField]
    Button button;
    [SerializeField]
    TMP_Text buttonText;

    /// <summary>
    /// Starts true, so the label logic treats the stream as on until a click or a message changes
    /// it.
    /// </summary>
    private bool streamOn = true;

    void Start()
    {
        if (!GameManager.engineer)
        {
            button.onClick.AddListener(OnClick);
        }
        Network.MessageDispatcher.Instance.AddMessageListener("start_stop_stream", OnStreamChange);
    }

    void OnDestroy()
    {
        Network.MessageDispatcher.Instance.RemoveMessageListener("start_stop_stream", OnStreamChange);
    }

    

    void OnClick()
    {
        if (GameManager.engineer)
        {
            return;
        }

        streamOn = !streamOn;
        SetButtonText();
        SFSObject data = new SFSObject();
        data.PutInt("s",streamOn?1:0);
        Debug.Log("stream on/off");
        Network.MessageDispatcher.Instance.SendPublicMessageWithData("start_stop_stream", data);
    }

    void OnStreamChange(BaseEvent evt)
    {
        var sender = (User)evt.Params["sender"];
        var data = (SFSObject)evt.Params["data"];
        int me = data.GetInt("s");

        // Any value other than 1 is treated as off.
        streamOn = me == 1;
        SetButtonText();

    }

    void SetButtonText()
    {
        buttonText.text = streamOn ? "ON" : "OFF";
    }
}
