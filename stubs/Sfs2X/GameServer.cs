// Stands in for the SmartFoxServer 2X game server: a plain in-process server, static and shared by every SmartFox client of the process.
using System;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Protocol.Serialization;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X
{
    // Any zone accepts any login; a room is made on its first join; room and user variables are stored and their
    // updates sent to the room; an extension request is passed on to the room's other users as an extension response.
    public static class GameServer
    {
        class Session
        {
            public SmartFox Client;
            public string Zone, Name;
            public int UserId;
            public readonly Dictionary<string, UserVariable> Vars = new Dictionary<string, UserVariable>();
            public readonly List<ServerRoom> Rooms = new List<ServerRoom>();
            public ServerRoom LastRoom => Rooms.Count > 0 ? Rooms[Rooms.Count - 1] : null;
        }

        class ServerRoom
        {
            public int Id;
            public string Name, Zone;
            public readonly List<Session> Users = new List<Session>();
            public readonly Dictionary<string, RoomVariable> Vars = new Dictionary<string, RoomVariable>();
        }

        class Outbox : List<(SmartFox to, Func<BaseEvent> evt)>
        {
            public void Post(Session s, Func<BaseEvent> evt) => Add((s.Client, evt));
        }

        static readonly object gate = new object();
        static readonly Dictionary<SmartFox, Session> sessions = new Dictionary<SmartFox, Session>();
        static readonly List<ServerRoom> rooms = new List<ServerRoom>();
        static int lastUserId;

        // Forgets every client, user and room; clients still around count as disconnected, without an event.
        public static void Reset()
        {
            lock (gate)
            {
                foreach (SmartFox client in sessions.Keys) client.IsConnected = false;
                sessions.Clear();
                rooms.Clear();
                lastUserId = 0;
            }
        }

        /// <summary>
        /// Drops the user at once. SmartFoxServer 2X can first send the user a moderator message
        /// and disconnect after a delay.
        /// </summary>
        public static void Kick(User user) => Run(outbox =>
        {
            foreach (Session s in sessions.Values)
                if (s.UserId == user.Id)
                {
                    Drop(s, "kick", outbox);
                    return;
                }
        });

        // Events are collected under the lock and posted after it, so a listener that fires at once may send again.
        static void Run(Action<Outbox> op)
        {
            var outbox = new Outbox();
            lock (gate) op(outbox);
            foreach (var (to, evt) in outbox) to.Post(evt);
        }

        static SFSEvent Ev(string type, params (string key, object value)[] args)
        {
            var p = new Dictionary<string, object>();
            foreach (var (key, value) in args) p[key] = value;
            return new SFSEvent(type, p);
        }

        static object Copy(object value) => DefaultSFSDataSerializer.Clone(value);
        static UserVariable Copy(UserVariable v) => new SFSUserVariable(v.Name, Copy(((BaseVariable)v).Value));
        static RoomVariable Copy(RoomVariable v) => new SFSRoomVariable(v.Name, Copy(((BaseVariable)v).Value));

        internal static void Connect(SmartFox client, ConfigData cfg) => Run(outbox =>
        {
            if (sessions.ContainsKey(client)) return;
            var s = new Session { Client = client, Zone = cfg.Zone };
            sessions[client] = s;
            client.IsConnected = true;
            outbox.Post(s, () => Ev(SFSEvent.CONNECTION, ("success", true)));
        });

        internal static void Disconnect(SmartFox client, string reason) => Run(outbox =>
        {
            if (sessions.TryGetValue(client, out Session s)) Drop(s, reason, outbox);
        });

        internal static void InitUDP(SmartFox client) => Run(outbox =>
        {
            // Always reports success, whereas the real client's UDP_INIT can carry success false
            // when the UDP handshake fails.
            if (sessions.TryGetValue(client, out Session s)) outbox.Post(s, () => Ev(SFSEvent.UDP_INIT, ("success", true)));
        });

        internal static void Handle(SmartFox client, IRequest request) => Run(outbox =>
        {
            if (!sessions.TryGetValue(client, out Session s)) return;
            if (request is LoginRequest login)
            {
                Login(s, login, outbox);
                return;
            }
            if (s.UserId == 0) return;
            switch (request)
            {
                case JoinRoomRequest r: Join(s, r, outbox); break;
                case SetRoomVariablesRequest r: SetRoomVariables(s, r, outbox); break;
                case SetUserVariablesRequest r: SetUserVariables(s, r, outbox); break;
                case PublicMessageRequest r: PublicMessage(s, r, outbox); break;
                case PrivateMessageRequest r: PrivateMessage(s, r, outbox); break;
                case ExtensionRequest r: Extension(s, r, outbox); break;
            }
        });

        static void Drop(Session s, string reason, Outbox outbox)
        {
            sessions.Remove(s.Client);
            foreach (ServerRoom room in s.Rooms.ToArray()) Leave(s, room, false, outbox);
            SmartFox c = s.Client;
            c.IsConnected = false;
            outbox.Post(s, () =>
            {
                c.MySelf = null;
                c.Users.Clear();
                c.Rooms.Clear();
                return Ev(SFSEvent.CONNECTION_LOST, ("reason", reason));
            });
        }

        static void Login(Session s, LoginRequest r, Outbox outbox)
        {
            if (s.UserId != 0)
            {
                outbox.Post(s, () => Ev(SFSEvent.LOGIN_ERROR, ("errorMessage", "Already logged in as " + s.Name)));
                return;
            }
            s.UserId = ++lastUserId;
            s.Name = string.IsNullOrEmpty(r.UserName) ? "Guest#" + s.UserId : r.UserName;
            // Any zone name is accepted as it is. The real server answers a zone it does not have
            // with LOGIN_ERROR.
            if (!string.IsNullOrEmpty(r.ZoneName)) s.Zone = r.ZoneName;
            SmartFox c = s.Client;
            int id = s.UserId;
            string name = s.Name;
            outbox.Post(s, () =>
            {
                c.Users.Clear();
                c.Rooms.Clear();
                c.MySelf = c.Users[id] = new User(id, name, true);
                return Ev(SFSEvent.LOGIN, ("user", c.MySelf));
            });
        }

        // Joining leaves the last joined room first, as the real client does by default. An int id that names no room makes it.
        static void Join(Session s, JoinRoomRequest r, Outbox outbox)
        {
            ServerRoom room = rooms.Find(x => x.Zone == s.Zone && (r.Id is int id ? x.Id == id : x.Name == r.Id as string));
            // Unlike SmartFoxServer 2X, which replies ROOM_JOIN_ERROR when the room does not
            // exist, a missing room is created here, whether it was named by id or by name.
            if (room == null)
            {
                int id = r.Id is int n ? n : NextRoomId();
                room = new ServerRoom { Id = id, Name = r.Id as string ?? "Room " + id, Zone = s.Zone };
                rooms.Add(room);
            }
            if (room.Users.Contains(s))
            {
                outbox.Post(s, () => Ev(SFSEvent.ROOM_JOIN_ERROR, ("errorMessage", "User " + s.Name + " is already joined in Room " + room.Name)));
                return;
            }
            if (s.LastRoom != null) Leave(s, s.LastRoom, true, outbox);
            room.Users.Add(s);
            s.Rooms.Add(room);

            SmartFox c = s.Client;
            int rid = room.Id;
            string rname = room.Name;
            var vars = new List<RoomVariable>();
            foreach (RoomVariable v in room.Vars.Values) vars.Add(Copy(v));
            var members = new List<Func<User>>();
            foreach (Session m in room.Users) members.Add(Viewer(m, c));
            outbox.Post(s, () =>
            {
                var view = new Room(rid, rname) { IsJoined = true };
                foreach (RoomVariable v in vars) view.SetVariable(v);
                foreach (Func<User> m in members) view.AddUser(m());
                c.Rooms[rid] = view;
                return Ev(SFSEvent.ROOM_JOIN, ("room", view));
            });
            foreach (Session o in room.Users)
            {
                if (o == s) continue;
                Func<User> joiner = Viewer(s, o.Client);
                outbox.Post(o, () =>
                {
                    if (!o.Client.Rooms.TryGetValue(rid, out Room view)) return null;
                    User u = joiner();
                    view.AddUser(u);
                    return Ev(SFSEvent.USER_ENTER_ROOM, ("user", u), ("room", view));
                });
            }
        }

        // Snapshot of user m with its variables, for the view of client c.
        static Func<User> Viewer(Session m, SmartFox c)
        {
            int id = m.UserId;
            string name = m.Name;
            var vars = new List<UserVariable>();
            foreach (UserVariable v in m.Vars.Values) vars.Add(Copy(v));
            return () =>
            {
                User u = c.ViewUser(id, name);
                foreach (UserVariable v in vars) u.SetVariable(v);
                return u;
            };
        }

        static int NextRoomId()
        {
            int max = 0;
            foreach (ServerRoom r in rooms) max = Math.Max(max, r.Id);
            return max + 1;
        }

        static void Leave(Session s, ServerRoom room, bool toSelf, Outbox outbox)
        {
            room.Users.Remove(s);
            s.Rooms.Remove(room);
            int rid = room.Id, uid = s.UserId;
            var targets = new List<Session>(room.Users);
            if (toSelf) targets.Add(s);
            foreach (Session o in targets)
            {
                SmartFox c = o.Client;
                outbox.Post(o, () =>
                {
                    if (!c.Rooms.TryGetValue(rid, out Room view) || !c.Users.TryGetValue(uid, out User u)) return null;
                    view.RemoveUser(u);
                    if (u.IsItMe)
                    {
                        view.IsJoined = false;
                        c.Rooms.Remove(rid);
                    }
                    return Ev(SFSEvent.USER_EXIT_ROOM, ("user", u), ("room", view));
                });
            }
        }

        static void SetRoomVariables(Session s, SetRoomVariablesRequest r, Outbox outbox)
        {
            ServerRoom room = s.LastRoom;
            if (room == null) return;
            var names = new List<string>();
            foreach (RoomVariable v in r.Variables)
            {
                names.Add(v.Name);
                if (((BaseVariable)v).Value == null) room.Vars.Remove(v.Name);
                else room.Vars[v.Name] = Copy(v);
            }
            int rid = room.Id;
            foreach (Session o in room.Users)
            {
                SmartFox c = o.Client;
                var vars = r.Variables.ConvertAll(Copy);
                outbox.Post(o, () =>
                {
                    if (!c.Rooms.TryGetValue(rid, out Room view)) return null;
                    foreach (RoomVariable v in vars) view.SetVariable(v);
                    return Ev(SFSEvent.ROOM_VARIABLES_UPDATE, ("room", view), ("changedVars", new List<string>(names)));
                });
            }
        }

        // Goes to the user and to every user who shares a room with it.
        static void SetUserVariables(Session s, SetUserVariablesRequest r, Outbox outbox)
        {
            var names = new List<string>();
            foreach (UserVariable v in r.Variables)
            {
                names.Add(v.Name);
                if (((BaseVariable)v).Value == null) s.Vars.Remove(v.Name);
                else s.Vars[v.Name] = Copy(v);
            }
            var targets = new List<Session> { s };
            foreach (ServerRoom room in s.Rooms)
                foreach (Session o in room.Users)
                    if (!targets.Contains(o)) targets.Add(o);
            int uid = s.UserId;
            foreach (Session o in targets)
            {
                SmartFox c = o.Client;
                var vars = r.Variables.ConvertAll(Copy);
                outbox.Post(o, () =>
                {
                    if (!c.Users.TryGetValue(uid, out User u)) return null;
                    foreach (UserVariable v in vars) u.SetVariable(v);
                    return Ev(SFSEvent.USER_VARIABLES_UPDATE, ("user", u), ("changedVars", new List<string>(names)));
                });
            }
        }

        static ServerRoom Target(Session s, Room room) => room == null ? s.LastRoom : s.Rooms.Find(x => x.Id == room.Id);

        // To the whole room, sender included.
        static void PublicMessage(Session s, PublicMessageRequest r, Outbox outbox)
        {
            ServerRoom room = Target(s, r.Room);
            if (room == null) return;
            int rid = room.Id, uid = s.UserId;
            string name = s.Name;
            foreach (Session o in room.Users)
            {
                SmartFox c = o.Client;
                object data = Copy(r.Params);
                outbox.Post(o, () =>
                {
                    if (!c.Rooms.TryGetValue(rid, out Room view)) return null;
                    return Ev(SFSEvent.PUBLIC_MESSAGE, ("sender", c.ViewUser(uid, name)), ("message", r.Message), ("room", view), ("data", data));
                });
            }
        }

        // To the recipient and back to the sender.
        static void PrivateMessage(Session s, PrivateMessageRequest r, Outbox outbox)
        {
            Session to = null;
            foreach (Session o in sessions.Values)
                if (o.UserId == r.RecipientId && o.Zone == s.Zone) to = o;
            if (to == null) return;
            int uid = s.UserId;
            string name = s.Name;
            foreach (Session o in to == s ? new[] { s } : new[] { to, s })
            {
                SmartFox c = o.Client;
                object data = Copy(r.Params);
                outbox.Post(o, () => Ev(SFSEvent.PRIVATE_MESSAGE, ("sender", c.ViewUser(uid, name)), ("message", r.Message), ("data", data)));
            }
        }

        // Passed on to the room's other users: that is how a second client plays the drone, the admin or another seat.
        static void Extension(Session s, ExtensionRequest r, Outbox outbox)
        {
            // On SmartFoxServer 2X the zone or room Extension receives the request, and nobody
            // else hears of it unless that Extension sends a response. Here no handler runs at
            // all.
            ServerRoom room = Target(s, r.Room);
            if (room == null) return;
            foreach (Session o in room.Users)
            {
                if (o == s) continue;
                object data = Copy(r.Params);
                outbox.Post(o, () => Ev(SFSEvent.EXTENSION_RESPONSE, ("cmd", r.Cmd), ("params", data)));
            }
        }
    }
}
