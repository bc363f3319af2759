/*
 * Shows each status string raised by CockpitLoader's WebRTC player, such as loading or video
 * error, in a TMP text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WebRTCPlayerStatusReceiver : MonoBehaviour
{
    [SerializeField]
    private TMP_Text text;

    void Start()
    {
        CockpitLoader.webRTCPlayer.OnEvent += receive;
    }

    void receive(string s)
    {
        text.text = s;
    }
}
