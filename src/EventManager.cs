/*
 * Routes events by type: handlers subscribed under an event type T go into a per-type list, and
 * publishing a T calls each handler in that list in subscription order, on the caller's thread.
 * Code usually shares one bus through the lazily created Instance. Lookups use the compile-time
 * type argument, so an event published as a base type reaches only that type's handlers. Handlers
 * receive IEvent and must cast it to read the payload classes below.
 */
using System;
using System.Collections.Generic;

public class EventBus
{
    private static EventBus instance;
    
    //This dictionary contains eent handles for each event
    private readonly Dictionary<Type, List<Action<IEvent>>> eventHandleDictionary;

    /// <summary>
    /// Creates the shared bus on first access. Buses built directly with the constructor keep their
    /// own separate handler table.
    /// </summary>
    public static EventBus Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new EventBus();
            }
            return instance;
        }
    }

    public EventBus()
    {
        eventHandleDictionary = new Dictionary<Type, List<Action<IEvent>>>();
    }

    /// <summary>
    /// The same handler can be added more than once, and it then runs once per registration.
    /// </summary>
    public void Subscribe<T>(Action<IEvent> eventHandle) where T : IEvent
    {
        if (!HasListener<T>())
        {
            AddNewListener<T>();
        }
        GetEventListeners<T>().Add(eventHandle);
    }

    /// <summary>
    /// Removes one registration of the handler. The type's list stays in the table even when it
    /// becomes empty.
    /// </summary>
    public void Unsubscribe<T>(Action<IEvent> eventHandle) where T : IEvent
    {
        if (!HasListener<T>())
        {
            return;
        }
        GetEventListeners<T>().Remove(eventHandle);
    }

    /// <summary>
    /// Notification the event happens.
    /// </summary>
    public void Publish<T>(T notification) where T : IEvent
    {
        List<Action<IEvent>> eventHandles = GetEventListeners<T>();
        // Null means nobody ever subscribed to this type, so publishing does nothing.
        if (eventHandles == null)
        {
            return;
        }
        foreach (var eventHandle in eventHandles)
        {
            eventHandle.Invoke(notification);
        }
    }

    private void AddNewListener<T>() where T : IEvent
    {
        eventHandleDictionary.Add(typeof(T), new List<Action<IEvent>>());
    }

    private List<Action<IEvent>> GetEventListeners<T>()
    {
        if (eventHandleDictionary.TryGetValue(typeof(T), out var listener))
        {
            return listener;
        }
        return null;
    }

    private bool HasListener<T>()
    {
        return eventHandleDictionary.ContainsKey(typeof(T));
    }

}

public class MissionSelectedEvent : IEvent
{
    public string missionName;
}
public class BoolEvent : IEvent
{
    public bool flag;
}
public class EmptyEvent : IEvent
{
}
