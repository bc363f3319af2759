/*
 * Routes public messages to MessageHandler instances by handler name. Each handler's isEnabled
 * flag at registration decides the map: enabled handlers go to the broadcast map and the rest to
 * the direct map. Handlers are also kept by concrete type for GetHandler.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities;
using UnityEngine;

namespace Network
{
    public class MessageRouter
    {
        public static MessageRouter Instance
        {
            get
            {
                return instance_;
            }
        }

        private Dictionary<Type, MessageHandler> handlers = new Dictionary<Type, MessageHandler>();
        private Dictionary<string, PublicMessageDelegate> directHandlers = new Dictionary<string, PublicMessageDelegate>();
        private Dictionary<string, PublicMessageDelegate> broadcastHandlers = new Dictionary<string, PublicMessageDelegate>();

        private MessageRouter()
        {
            // This is the only registration, since RegisterHandler is private; Dictionary.Add
            // throws on a second handler of the same type or name.
            RegisterHandler(new RobotTelemetryHandler("robot_telemetry"));
        }

        private void RegisterHandler(MessageHandler handler)
        {
            handlers.Add(handler.GetType(), handler);
            if (handler.isEnabled)
            {
                broadcastHandlers.Add(handler.handlerName, new PublicMessageDelegate(handler.HandleEvent));
                return;
            }
            directHandlers.Add(handler.handlerName, new PublicMessageDelegate(handler.HandleEvent));
        }

        public MessageHandler GetHandler<T>()
        {
            Type type = typeof(T);
            if (handlers.ContainsKey(type))
            {
                return handlers[type];
            }
            Debug.LogError("message not found");
            return null;
        }

        public void DispatchMessage(BaseEvent evt)
        {
            string message = (string)evt.Params["message"];
            if (directHandlers.ContainsKey(message))
            {
                directHandlers[message](evt);
                return;
            }
            // Direct handlers run for every sender, this client included; broadcast handlers skip
            // messages this client sent itself.
            if (!((User)evt.Params["sender"]).IsItMe && broadcastHandlers.ContainsKey(message))
            {
                broadcastHandlers[message](evt);
            }
        }

        private static readonly MessageRouter instance_ = new MessageRouter();

        public delegate void PublicMessageDelegate(BaseEvent evt);
    }
}
