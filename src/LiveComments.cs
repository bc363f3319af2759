/*
 * Shows a chat log and reaction icons on one seat's screen. ShowComment prepends a line with the
 * name in bold, so the newest comment is at the top. ShowReaction turns each of six reaction icons
 * on when its count in the SFS object is at least 1 and passes the same flags to the reaction
 * animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Sfs2X.Entities.Data;

public class LiveComments : MonoBehaviour
{
    public ScrollRect chatScrollView;
    public Text chatText;

    public GameObject angryObject, hahaObject, likeObject, loveObject, sadObject, wowObject;
    public ScreenAnimation reactionAnimation;


    /// <summary>
    /// Posts a comment with a timestamp every three seconds until the coroutine is stopped.
    /// </summary>
    IEnumerator ShowMessage()
    {
        while(true)
        {
            ShowComment("TestName", "message time dsa das dsa dsa sda last " + Time.time);
            yield return new WaitForSeconds(3);
        }
    }

    public void ShowComment(string username, string message)
    {
        chatText.text = "<b>" + username + ":</b> " + message + "\n" + chatText.text;
    }

    public void ShowReaction(ISFSObject data)
    {
        var angry = data.GetInt("reactions_angry") >= 1;
        var haha = data.GetInt("reactions_haha") >= 1;
        var like = data.GetInt("reactions_like") >= 1;
        var love = data.GetInt("reactions_love") >= 1;
        var pride = data.GetInt("reactions_pride");
        var sad = data.GetInt("reactions_sad") >= 1;
        var thankful = data.GetInt("reactions_thankful");
        var wow = data.GetInt("reactions_wow") >= 1;

        angryObject.SetActive(angry);
        hahaObject.SetActive(haha);
        likeObject.SetActive(like);
        loveObject.SetActive(love);
        sadObject.SetActive(sad);
        wowObject.SetActive(wow);

        // The arguments follow a different order from the SetActive calls above: angry, like,
        // love, haha, wow, sad.
        reactionAnimation.ShowFeedback(angry, like, love, haha, wow, sad);
    }
}
