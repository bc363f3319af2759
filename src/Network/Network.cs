/*
 * Handlers receive SmartFox events, and the haptics handler turns them into a C# event, while its
 * static helpers build and send haptic patterns. HandleEvent takes the object stored under the
 * "data" parameter and passes it to HapticReceived subscribers. Each send helper builds one object
 * holding a three-entry array under "right" or "left" and sends it as the "haptics" command
 * through SmartfoxManager.instance.
 */
using System;
using UnityEngine;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;

namespace Network
{
    public abstract class MessageHandler
    {
        public string handlerName;
        public bool isEnabled;

        public abstract void SendTest();

        public abstract void HandleEvent(BaseEvent evt);
        public MessageHandler(string handlerName)
        {
            this.handlerName = handlerName;
        }
    }

    public class HapticsHandler : MessageHandler
    {
        /// <summary>
        /// Starts with an empty handler, so raising it with no subscribers needs no null check.
        /// </summary>
        public event Action<ISFSObject> HapticReceived = (_) => { };

        public HapticsHandler(string handlerName) : base(handlerName)
        {
            // Only the flag is set here; HandleEvent does not read it.
            isEnabled = false;
        }

        public override void HandleEvent(BaseEvent evt)
        {
            UnityEngine.Debug.Log("Haptics message received");


            // The explicit cast throws if the data parameter holds another type, while a null
            // value passes through to subscribers.
            ISFSObject data = (SFSObject)evt.Params["data"];

            HapticReceived(data);
        }

        public override void SendTest()
        {
            UnityEngine.Debug.Log("test message sent");
        }

        public static void SendRightHaptics()
        {
            ISFSObject sfsObj = new SFSObject();
            ISFSArray haptics = new SFSArray();
            sfsObj.PutSFSArray("right", haptics);

            // Adds three identical entries; the right pattern differs from the left one only in
            // duration, 1000 against 200.
            for (int i = 0; i < 3; i++)
            {
                ISFSObject sfsHaptic = new SFSObject();
                sfsHaptic.PutInt("frequnecy", 70);
                sfsHaptic.PutInt("amplitude", 50);
                sfsHaptic.PutInt("duration", 1000);
                sfsHaptic.PutInt("delay", 100);
                haptics.AddSFSObject(sfsHaptic);
            }

            UnityEngine.Debug.Log("Haptics  " + sfsObj.ToJson());
            SmartfoxManager.instance.sendCommand("haptics", sfsObj);
        }

        public static void SendLeftHaptics()
        {
            ISFSObject sfsObj = new SFSObject();
            ISFSArray haptics = new SFSArray();
            sfsObj.PutSFSArray("left", haptics);

            for (int i = 0; i < 3; i++)
            {
                ISFSObject sfsHaptic = new SFSObject();
                sfsHaptic.PutInt("frequnecy", 70);
                sfsHaptic.PutInt("amplitude", 50);
                sfsHaptic.PutInt("duration", 200);
                sfsHaptic.PutInt("delay", 100);
                haptics.AddSFSObject(sfsHaptic);
            }

            UnityEngine.Debug.Log("Haptics  " + sfsObj.ToJson());
            SmartfoxManager.instance.sendCommand("haptics", sfsObj);
        }

        struct Haptic
        {
            public int frequency;
            public int amplitude;
            public int duration;
            public int delay;

        }
    }
}
