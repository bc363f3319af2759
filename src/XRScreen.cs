using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using System;
using UnityEngine;
using Network;

public class XRScreen
{
    static XRScreen instance = null;
    public static XRScreen Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new XRScreen();
            }

            return instance;
        }
    }

    public Vector3 position = new Vector3(0, 0, 1);
    public float scale = 1;

    public event Action reciveData = () => { };


    private XRScreen()
    {
        Network.MessageDispatcher.Instance.AddMessageListener("xrscreen", Received);
        SmartfoxManager.onUserEnterRoom += OnUserEnterRoom;
    }

    public void SetPosition(Vector3 _position)
    {
        position = _position;
        //inform people with the same viewing rights to update thir screen position
        Send();
    }

    public void SetScale(float _scale)
    {
        scale = _scale;
        //inform people with the same viewing rights to update thir screen scale
        Send();
    }



    public void Send()
    {
        ISFSObject obj = new SFSObject();

        //position
        obj.PutFloat("x", position.x);
        obj.PutFloat("y", position.y);
        obj.PutFloat("z", position.z);

        //scale
        obj.PutFloat("s", scale);


        Network.MessageDispatcher.Instance.SendPublicMessageWithData("xrscreen", obj);
    }

    public void Received(BaseEvent evt)
    {
        //my messages need to be ignored
        if (((User)evt.Params["sender"]).IsItMe)
            return;

        ISFSObject obj = (SFSObject)evt.Params["data"];

        position.x = obj.GetFloat("x");
        position.y = obj.GetFloat("y");
        position.z = obj.GetFloat("z");

        scale = obj.GetFloat("s");

        reciveData.Invoke();
    }

    //Inform users joining the room about the current screen
    void OnUserEnterRoom(User user)
    {
        if (GameManager.iAmLeft)
        {
            Send();
        }
    }

}
