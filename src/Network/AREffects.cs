/*
 * Two handlers each keep the latest object value of one named SmartFox room variable and announce
 * non-null updates through an event. When OnRoomVariableChanged is called, the handler looks the
 * variable up in SmartfoxManager.instance.myRoom by roomVariableName. It stores the object in its
 * public field, logs it as JSON, then raises its event, so listeners read the field from inside
 * the event.
 */
using System;

using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using UnityEngine;

namespace Network
{
    public class ArObjectsHandler : RoomVariableHandler
    {
        public ISFSObject arObjects;

        public event Action ArObjectsChanged = () => { };

        public ArObjectsHandler(string roomVariableName) : base(roomVariableName)
        {
        }

        public override void OnRoomVariableChanged()
        {
            RoomVariable roomVariable = SmartfoxManager.instance.myRoom.GetVariable(roomVariableName);
            if (roomVariable != null)
            {
                // The field is assigned before the null check, so a variable holding no object
                // sets arObjects to null without raising ArObjectsChanged. A missing variable
                // leaves the field unchanged.
                arObjects = roomVariable.GetSFSObjectValue();

                if (arObjects != null)
                {
                    Debug.Log("arobjects " + arObjects.ToJson());
                    ArObjectsChanged();
                }
            }
        }

        public override void SendRoomVariable()
        {
        }
    }

    public class ArStateHandler : RoomVariableHandler
    {
        public ISFSObject arState;

        public event Action ArStateChanged = () => { };

        public ArStateHandler(string roomVariableName) : base(roomVariableName)
        {
        }

        public override void OnRoomVariableChanged()
        {
            RoomVariable roomVariable = SmartfoxManager.instance.myRoom.GetVariable(roomVariableName);
            if (roomVariable != null)
            {
                // As with arObjects, a null value overwrites arState but raises no ArStateChanged.
                arState = roomVariable.GetSFSObjectValue();
                if (arState != null)
                {
                    UnityEngine.Debug.Log(" " + arState.ToJson()); //debug print of the entitty
                    ArStateChanged();
                }
            }
        }

        public override void SendRoomVariable()
        {
        }
    }
}
