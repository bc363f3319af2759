/*
 * Wires this object's Button so each click stops the past-session video and brings the menus back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class ClosePastSession : MonoBehaviour
{
    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(PastSessionVideoManager.Instance.StopPlayback);
    }
}
