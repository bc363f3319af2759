using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;

/// <summary>
/// Sends comments and reactions to the left seat, and also to the right seat when GameManager.activeSct is set.
/// </summary>
public class LiveCommentsManager : MonoBehaviour
{
    public static LiveCommentsManager instance;
    public LiveComments leftSeat, rightSeat;

    private void Awake()
    {
        instance = this;
    }

    IEnumerator ShowMessage()
    {
        while (true)
        {
            ShowComment("TestName", "message time dsa das dsa dsa sda last " + Time.time);
            yield return new WaitForSeconds(3);
        }
    }

    private void OnEnable()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowComment(string username, string message)
    {
        leftSeat.ShowComment(username, message);
        // The right seat gets a copy only when GameManager.activeSct is set.
        if (GameManager.activeSct)
        {
            rightSeat.ShowComment(username, message);

        }
    }

    public void ShowReaction(ISFSObject data)
    {
        leftSeat.ShowReaction(data);
        if (GameManager.activeSct)
        {
            rightSeat.ShowReaction(data);

        }
    }
}
