// Stand-in for the native platform bridge: the host app's plug-in through which the Unity player
// hands events to the native side of a mobile build (PhotoButton sends "imageCapture" so the host
// captures the picture). There is no native host here. Plain state: every event sent is kept, in
// order, in SentEvents, so a run or a test can see it.
using System.Collections.Generic;

public static class NativeBridge
{
    /// <summary>One event handed to the native side: its name and its payload (may be null).</summary>
    public class NativeEvent
    {
        public string Name { get; }
        public string Payload { get; }

        public NativeEvent(string name, string payload)
        {
            Name = name;
            Payload = payload;
        }
    }

    public static readonly List<NativeEvent> SentEvents = new List<NativeEvent>();

    public static void SendEvent(string eventName, string payload)
    {
        SentEvents.Add(new NativeEvent(eventName, payload));
    }
}
