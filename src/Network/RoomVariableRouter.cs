/*
 * Holds one handler per room variable and calls it when that variable changes. Handlers are
 * created in the constructor and keyed twice: by type for GetHandler and by variable name for
 * dispatch. The delegates take no arguments, so each handler rereads its own variable from the
 * room.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Core;
using UnityEngine;

namespace Network
{
    public class RoomVariableRouter
    {
        public static RoomVariableRouter Instance
        {
            get
            {
                return instance_;
            }
        }

        private Dictionary<Type, RoomVariableHandler> handlers = new Dictionary<Type, RoomVariableHandler>();
        private Dictionary<string, RoomVarDelegate> roomVarHandlers = new Dictionary<string, RoomVarDelegate>();

        private RoomVariableRouter()
        {
            RegisterHandler(new MenuRoomVariableHandler("jsonMenu"));
            RegisterHandler(new TextboxesHandler("textboxes"));
            RegisterHandler(new VideoStreamsHandler("videostreams"));
            RegisterHandler(new ArStateHandler("cockpitobjects"));
            RegisterHandler(new ArObjectsHandler("arobjects"));
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated type or variable name, so each handler class and
        /// each name can be registered only once.
        /// </summary>
        private void RegisterHandler(RoomVariableHandler handler)
        {
            handlers.Add(handler.GetType(), handler);
            roomVarHandlers.Add(handler.roomVariableName, new RoomVarDelegate(handler.OnRoomVariableChanged));
        }

        public RoomVariableHandler GetHandler<T>()
        {
            Type type = typeof(T);
            if (handlers.ContainsKey(type))
            {
                return handlers[type];
            }
            Debug.LogError("message not found");
            return null;
        }

        public void DispatchRoomVarChanges(BaseEvent evt)
        {
            // Changed names with no registered handler are ignored.
            var changedVars = (List<string>)evt.Params["changedVars"];
            foreach (string varName in changedVars)
            {
                if (roomVarHandlers.ContainsKey(varName))
                {
                    roomVarHandlers[varName]();
                }
            }
        }

        /// <summary>
        /// Calls every handler whether or not its variable changed, so each one reloads the current
        /// room value.
        /// </summary>
        public void InvokeAllRoomVarHandlers()
        {
            foreach (string varName in roomVarHandlers.Keys)
            {
                roomVarHandlers[varName]();
            }
        }

        private static readonly RoomVariableRouter instance_ = new RoomVariableRouter();

        public delegate void RoomVarDelegate();
    }
}
