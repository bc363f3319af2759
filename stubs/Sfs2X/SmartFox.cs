// Replaces the SmartFox client API's SmartFox client: requests go to the in-process GameServer, its events come back through the listeners.
using System;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X
{
    public class SmartFox
    {
        readonly Dictionary<string, EventListenerDelegate> listeners = new Dictionary<string, EventListenerDelegate>();
        readonly Queue<Func<BaseEvent>> queue = new Queue<Func<BaseEvent>>();

        // This client's view of the users and the joined rooms, by id.
        internal readonly Dictionary<int, User> Users = new Dictionary<int, User>();
        internal readonly Dictionary<int, Room> Rooms = new Dictionary<int, Room>();

        public string Version => "1.8.0";
        public string ConnectionMode => "socket";
        // Off by default: events fire at once, inside the call that caused them. On: they wait for ProcessEvents().
        public bool ThreadSafeMode { get; set; }
        public bool IsConnected { get; internal set; }
        public User MySelf { get; internal set; }

        public void Connect(ConfigData cfg) => GameServer.Connect(this, cfg);
        public void Disconnect() => GameServer.Disconnect(this, "manual");
        public void InitUDP(string udpHost, int udpPort) => GameServer.InitUDP(this);
        public void Send(IRequest request) => GameServer.Handle(this, request);

        public void AddEventListener(string eventType, EventListenerDelegate listener)
        {
            lock (listeners)
            {
                listeners.TryGetValue(eventType, out EventListenerDelegate d);
                listeners[eventType] = d + listener;
            }
        }

        public void RemoveEventListener(string eventType, EventListenerDelegate listener)
        {
            lock (listeners)
            {
                if (listeners.TryGetValue(eventType, out EventListenerDelegate d)) listeners[eventType] = d - listener;
            }
        }

        public void RemoveAllEventListeners()
        {
            lock (listeners) listeners.Clear();
        }

        // Runs the events queued before the call; those raised meanwhile wait for the next call. A throwing listener leaves the rest queued.
        public void ProcessEvents()
        {
            int n;
            lock (queue) n = queue.Count;
            for (int i = 0; i < n; i++)
            {
                Func<BaseEvent> next;
                lock (queue)
                {
                    if (queue.Count == 0) return;
                    next = queue.Dequeue();
                }
                Fire(next);
            }
        }

        // The event is built when it fires: that is when this client's view of rooms and users takes the change.
        internal void Post(Func<BaseEvent> evt)
        {
            if (ThreadSafeMode)
            {
                lock (queue) queue.Enqueue(evt);
            }
            else
            {
                Fire(evt);
            }
        }

        void Fire(Func<BaseEvent> build)
        {
            BaseEvent evt = build();
            if (evt == null) return;
            EventListenerDelegate d;
            lock (listeners) listeners.TryGetValue(evt.Type, out d);
            d?.Invoke(evt);
        }

        internal User ViewUser(int id, string name)
        {
            if (!Users.TryGetValue(id, out User user)) Users[id] = user = new User(id, name, false);
            return user;
        }
    }
}
