// Replaces the SmartFox client API's events (BaseEvent, SFSEvent, EventListenerDelegate).
using System.Collections.Generic;

namespace Sfs2X.Core
{
    public delegate void EventListenerDelegate(BaseEvent evt);

    public class BaseEvent
    {
        public BaseEvent(string type, IDictionary<string, object> args)
        {
            Type = type;
            Params = args;
        }

        public string Type { get; }
        public IDictionary<string, object> Params { get; }
    }

    public class SFSEvent : BaseEvent
    {
        public const string CONNECTION = "connection";
        public const string CONNECTION_LOST = "connectionLost";
        public const string LOGIN = "login";
        public const string LOGIN_ERROR = "loginError";
        public const string UDP_INIT = "udpInit";
        public const string ROOM_ADD = "roomAdd";
        public const string ROOM_REMOVE = "roomRemove";
        public const string ROOM_JOIN = "roomJoin";
        public const string ROOM_JOIN_ERROR = "roomJoinError";
        public const string USER_ENTER_ROOM = "userEnterRoom";
        public const string USER_EXIT_ROOM = "userExitRoom";
        public const string ROOM_VARIABLES_UPDATE = "roomVariablesUpdate";
        public const string USER_VARIABLES_UPDATE = "userVariablesUpdate";
        public const string PUBLIC_MESSAGE = "publicMessage";
        public const string PRIVATE_MESSAGE = "privateMessage";
        public const string EXTENSION_RESPONSE = "extensionResponse";

        public SFSEvent(string type, IDictionary<string, object> args) : base(type, args) { }
    }
}
