/*
 * Mirrors the videostreams room variable. A change notification rereads it into StreamsObject and
 * raises StreamsUpdated, and SendStreams publishes a fixed layout of six streams as a persistent
 * room variable.
 */
using System;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using UnityEngine;

namespace Network
{
    public class VideoStreamsHandler : RoomVariableHandler
    {
        public ISFSObject StreamsObject;

        public event Action StreamsUpdated = delegate { };


        public VideoStreamsHandler(string n) : base(n)
        {
        }

        /// <summary>
        /// Expects a joined room; nothing is stored or raised when the variable is missing or is
        /// not an object.
        /// </summary>
        public override void OnRoomVariableChanged()
        {
            var JSONVariable = SmartfoxManager.instance.myRoom.GetVariable(roomVariableName);
            if (JSONVariable != null)
            {
                StreamsObject = JSONVariable.GetSFSObjectValue();
                if (StreamsObject != null)
                {
                    
                    Debug.Log("stream "+ StreamsObject.ToJson());
                    StreamsUpdated();
                }
            }
            
        }

        /// <summary>
        /// Empty; streams are published through SendStreams instead.
        /// </summary>
        public override void SendRoomVariable()
        {
            
        }

        /// <summary>
        /// Writes stream1 to stream6 at x -7.5 and z 0.5 with zero rotation and scale 1, with y
        /// rising from -3 in steps of 0.5: stream1 sits at -3 and stream6 at -0.5.
        /// </summary>
        public void SendStreams (double[] areas)
        {

            ISFSObject jsonObj = new SFSObject();

            ISFSArray arrayObj = new SFSArray();
            jsonObj.PutSFSArray("streams", arrayObj);

            double start = -3;
            for (int i = 1; i <= 6; i++)
            {
                ISFSObject entry = new SFSObject();
                arrayObj.AddSFSObject(entry);

                entry.PutUtfString("key", "stream" + i);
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
            }
            
            SFSRoomVariable roomVariable = new SFSRoomVariable(roomVariableName, jsonObj);
            roomVariable.IsPersistent = true;
            SmartfoxManager.instance.sfs.Send(new Sfs2X.Requests.SetRoomVariablesRequest(new Sfs2X.Entities.Variables.RoomVariable[] { roomVariable }));
        }
    }

    
}
