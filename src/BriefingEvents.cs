using System;

/// <summary>
/// Events of the briefing (mission) room. hideReadyButtonEvent asks the mission menu to hide its
/// ready button; it starts with an empty handler so it can be raised with no listener.
/// </summary>
public static class BriefingEvents
{
    public static event Action hideReadyButtonEvent = delegate { };
}
