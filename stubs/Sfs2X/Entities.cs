// Replaces the SmartFox client API's Room and User: each SmartFox client keeps its own view of them, kept up to date by the server's events.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
    /// <summary>
    /// User is an interface in the SmartFox API, implemented by SFSUser; here it is a class with an
    /// internal constructor.
    /// </summary>
    public class User
    {
        readonly Dictionary<string, UserVariable> variables = new Dictionary<string, UserVariable>();

        internal User(int id, string name, bool isItMe)
        {
            Id = id;
            Name = name;
            IsItMe = isItMe;
        }

        public int Id { get; }
        public string Name { get; }
        public bool IsItMe { get; }
        public int PrivilegeId { get; set; }
        public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();

        public UserVariable GetVariable(string name) => variables.TryGetValue(name, out UserVariable v) ? v : null;
        public List<UserVariable> GetVariables() => new List<UserVariable>(variables.Values);

        // Local only; SetUserVariablesRequest sends them. A null value removes the variable.
        public void SetVariable(UserVariable userVariable)
        {
            if (((BaseVariable)userVariable).Value == null) variables.Remove(userVariable.Name);
            else variables[userVariable.Name] = userVariable;
        }
    }

    /// <summary>
    /// Likewise Room is an interface there, implemented by SFSRoom; here a class whose users and
    /// variables change only through internal members.
    /// </summary>
    public class Room
    {
        readonly List<User> users = new List<User>();
        readonly Dictionary<string, RoomVariable> variables = new Dictionary<string, RoomVariable>();

        internal Room(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }
        public string Name { get; }
        // Every room of the stand-in server is a game room.
        public bool IsGame => true;
        public bool IsJoined { get; internal set; }
        public List<User> UserList => new List<User>(users);

        public User GetUserById(int id) => users.Find(u => u.Id == id);
        public bool ContainsUser(User user) => users.Contains(user);
        public RoomVariable GetVariable(string name) => variables.TryGetValue(name, out RoomVariable v) ? v : null;
        public List<RoomVariable> GetVariables() => new List<RoomVariable>(variables.Values);

        internal void AddUser(User user)
        {
            if (!users.Contains(user)) users.Add(user);
        }

        internal void RemoveUser(User user) => users.Remove(user);

        internal void SetVariable(RoomVariable roomVariable)
        {
            if (((BaseVariable)roomVariable).Value == null) variables.Remove(roomVariable.Name);
            else variables[roomVariable.Name] = roomVariable;
        }
    }
}
