/*
 * A minimal MessageHandler that logs the events it receives and, on SendTest, sends its own
 * handler name as a public command.
 */
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using UnityEngine.XR;

namespace Network
{
    public class TestMessageHandler : MessageHandler
    {
        public TestMessageHandler(string n) : base(n)
        {
            isEnabled = true;
        }
        public override void HandleEvent(BaseEvent evt)
        {
            Debug.Log("test message received");
        }

        public override void SendTest()
        {
            Debug.Log("test message sent");
            SmartfoxManager.instance.sendPublicCommand(handlerName);
        }
    }
}
