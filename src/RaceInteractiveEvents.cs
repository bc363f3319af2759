/*
 * Each reaction button sends a short code through SendHeckleMessage. That method plays a click and
 * wraps the pilot name, a fixed PublicObserver tag, the room id and the code in a requestData
 * object. It then sends this as a $Admin.TwitchEmo extension request, but only while a room is
 * joined.
 */
using UnityEngine;
using Sfs2X.Entities.Data;

public class RaceInteractiveEvents : MonoBehaviour
{
    public void ShieldFrontClicked()
    {
        SendHeckleMessage("sf");
    }

    public void ShieldBackClicked()
    {
        SendHeckleMessage("sb");
    }

    public void ShieldLeftClicked()
    {
        SendHeckleMessage("sl");
    }

    public void ShieldRightClicked()
    {
        SendHeckleMessage("sr");
    }

    public void HappyClicked()
    {
        SendHeckleMessage("ha");
    }

    public void LikeClicked()
    {
        SendHeckleMessage("th");
    }

    private void SendHeckleMessage(string raceEvent)
    {
        Debug.Log("sending  " + raceEvent);
        SoundManager.instance.PlayButtonClick();
        ISFSObject objOut = new SFSObject();

        ISFSObject twitchAction = new SFSObject();
        twitchAction.PutUtfString("twN", GameManager.pilotName);
        twitchAction.PutUtfString("twA", "PublicObserver");
        twitchAction.PutInt("srId", GameManager.GS_room_Id);
        twitchAction.PutUtfString("ret", raceEvent);

        objOut.PutSFSObject("requestData", twitchAction);


        // The click sound has already played even when no room is joined; only the network send is
        // skipped.
        if (SmartfoxManager.instance.myRoom != null)
        {
            Network.MessageDispatcher.Instance.SendExtensionRequest("$Admin.TwitchEmo", objOut);
        }
    }

}
