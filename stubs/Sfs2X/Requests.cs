// Replaces the SmartFox client API's requests; SmartFox.Send hands them to the in-process GameServer.
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Requests
{
    public interface IRequest { }

    public class LoginRequest : IRequest
    {
        internal readonly string UserName, ZoneName;

        // The stand-in server checks neither the password nor the parameters.
        public LoginRequest(string userName, string password, string zoneName, ISFSObject parameters)
        {
            UserName = userName;
            ZoneName = zoneName;
        }
    }

    public class JoinRoomRequest : IRequest
    {
        internal readonly object Id;

        // An int id or a string name.
        public JoinRoomRequest(object id) { Id = id; }
    }

    public class PublicMessageRequest : IRequest
    {
        internal readonly string Message;
        internal readonly ISFSObject Params;
        internal readonly Room Room;

        // Without a room it goes to the last joined room.
        public PublicMessageRequest(string message, ISFSObject parameters = null, Room targetRoom = null)
        {
            Message = message;
            Params = parameters;
            Room = targetRoom;
        }
    }

    public class PrivateMessageRequest : IRequest
    {
        internal readonly string Message;
        internal readonly int RecipientId;
        internal readonly ISFSObject Params;

        public PrivateMessageRequest(string message, int recipientId, ISFSObject parameters = null)
        {
            Message = message;
            RecipientId = recipientId;
            Params = parameters;
        }
    }

    public class ExtensionRequest : IRequest
    {
        internal readonly string Cmd;
        internal readonly ISFSObject Params;
        internal readonly Room Room;

        // Without a room it goes to the zone extension, which the stand-in passes on to the last joined room. UDP is not distinguished.
        public ExtensionRequest(string extCmd, ISFSObject parameters, Room room = null, bool useUDP = false)
        {
            Cmd = extCmd;
            Params = parameters ?? new SFSObject();
            Room = room;
        }
    }

    public class SetRoomVariablesRequest : IRequest
    {
        internal readonly List<RoomVariable> Variables;

        // Sets them in the last joined room.
        public SetRoomVariablesRequest(ICollection<RoomVariable> roomVariables)
        {
            Variables = new List<RoomVariable>(roomVariables);
        }
    }

    public class SetUserVariablesRequest : IRequest
    {
        internal readonly List<UserVariable> Variables;

        public SetUserVariablesRequest(ICollection<UserVariable> userVariables)
        {
            Variables = new List<UserVariable>(userVariables);
        }
    }
}
