/*
 * Keeps two room variables in step with the client: a menu object held in the shared
 * JsonUI.Menu.menuSFSO and a set of text boxes held on the handler. On a change notification each
 * handler rereads its variable from the current room, stores the value and raises its event only
 * when it is a non-null object. Sending wraps an object in a persistent room variable and submits
 * it with a SetRoomVariablesRequest.
 */
using System;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using UnityEngine;

namespace Network
{
    public class MenuRoomVariableHandler : RoomVariableHandler
    {
        public event Action MenuUpdated = delegate { };


        public MenuRoomVariableHandler(string n) : base(n)
        {
        }

        public override void OnRoomVariableChanged()
        {
            // Reads the fixed name jsonMenu rather than roomVariableName; RoomVariableRouter
            // registers this handler under that same name.
            var JSONVariable = SmartfoxManager.instance.myRoom.GetVariable("jsonMenu");
            if (JSONVariable != null)
            {
                JsonUI.Menu.menuSFSO = JSONVariable.GetSFSObjectValue();
                if (JsonUI.Menu.menuSFSO != null)
                {
                    
                    Debug.Log("menu "+ JsonUI.Menu.menuSFSO.ToJson());
                    MenuUpdated();
                }
            }
            
        }

        public override void SendRoomVariable()
        {
            SFSRoomVariable roomVariable = new SFSRoomVariable("jsonMenu", JsonUI.Menu.menuSFSO);
            // Persistent, so the server keeps the variable after the sending user leaves the room.
            roomVariable.IsPersistent = true;
            SmartfoxManager.instance.sfs.Send(new Sfs2X.Requests.SetRoomVariablesRequest(new Sfs2X.Entities.Variables.RoomVariable[] { roomVariable }));
            Debug.Log("test message sent");
        }
    }

    public class TextboxesHandler : RoomVariableHandler
    {
        public ISFSObject Textboxes;

        public event Action TextboxesUpdated = delegate { };


        public TextboxesHandler(string n) : base(n)
        {
        }

        public override void OnRoomVariableChanged()
        {
            var JSONVariable = SmartfoxManager.instance.myRoom.GetVariable(roomVariableName);
            if (JSONVariable != null)
            {
                Textboxes = JSONVariable.GetSFSObjectValue();
                if (Textboxes != null)
                {
                    
                    Debug.Log("textboxes "+ Textboxes.ToJson());
                    TextboxesUpdated();
                }
            }
            
        }

        /// <summary>
        /// Empty; text boxes are published through SendTextboxes instead.
        /// </summary>
        public override void SendRoomVariable()
        {
            
        }

        /// <summary>
        /// Publishes six entries, text1 to text6, on a line at x -7.5 and z 0.5, with y rising by
        /// 0.5 from -3: text1 sits at -3 and text6 at -0.5.
        /// </summary>
        public void SendTextboxes()
        {

            ISFSObject jsonObj = new SFSObject();

            ISFSArray arrayObj = new SFSArray();
            jsonObj.PutSFSArray("texts", arrayObj);

            double start = -3;
            for (int i = 1; i <= 6; i++)
            {
                ISFSObject entry = new SFSObject();
                entry.PutUtfString("id", "text" + i);
                // numbs is static and never reset, so labels keep counting across calls and
                // instances: the first call writes 1 to 6 and the second writes 7 to 12.
                entry.PutUtfString("text", "text  " + numbs);
                numbs++;
                entry.PutBool("enabled", true);
                entry.PutBool("lookAt", true);

                ISFSArray posArray = new SFSArray();
                posArray.AddDouble(-7.5);
                posArray.AddDouble(start);
                posArray.AddDouble(0.5);
                entry.PutSFSArray("position", posArray);

                ISFSArray rotArray = new SFSArray();
                rotArray.AddDouble(0);
                rotArray.AddDouble(0);
                rotArray.AddDouble(0);
                entry.PutSFSArray("rotation", rotArray);

                entry.PutDouble("scale", 1);

                start += 0.5;
                arrayObj.AddSFSObject(entry);


            }

            SFSRoomVariable roomVariable = new SFSRoomVariable(roomVariableName, jsonObj);
            roomVariable.IsPersistent = true;
            SmartfoxManager.instance.sfs.Send(new Sfs2X.Requests.SetRoomVariablesRequest(new Sfs2X.Entities.Variables.RoomVariable[] { roomVariable }));
        }

        private static int numbs = 1;
    }

    
}
