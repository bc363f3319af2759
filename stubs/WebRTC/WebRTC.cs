// Stand-in for the Unity WebRTC package and the Ant Media WebRTC SDK built on it: media tracks, track events and
// the AntPlayer that plays a stream from an Ant Media server. Own code written from the project's callers.
// Plain state, no network: the server is never reached, so a player's websocket never connects and no track arrives.
using System;
using System.Collections;
using UnityEngine;

namespace Unity.WebRTC
{
    public static class WebRTC
    {
        /// <summary>The coroutine that keeps received video textures updated; it runs for as long as its owner.</summary>
        public static IEnumerator Update()
        {
            while (true)
                yield return new WaitForEndOfFrame();
        }
    }

    public class MediaStream
    {
    }

    public abstract class MediaStreamTrack
    {
    }

    public class VideoStreamTrack : MediaStreamTrack
    {
        /// <summary>Raised with the texture each received video frame is drawn into.</summary>
        public event Action<Texture> OnVideoReceived;
    }

    public class AudioStreamTrack : MediaStreamTrack
    {
    }

    public class RTCTrackEvent
    {
        public MediaStreamTrack Track { get; }

        public RTCTrackEvent(MediaStreamTrack track) { Track = track; }
    }

    public static class AudioSourceExtension
    {
        /// <summary>Routes a received audio track through the source; here nothing is played.</summary>
        public static void SetTrack(this AudioSource source, AudioStreamTrack track) { }
    }
}

namespace Unity.WebRTC.AntMedia.SDK
{
    /// <summary>
    /// Plays one stream of an Ant Media server over a websocket signalling connection. The server is never
    /// reached: <see cref="WebSocketIsConnected"/> stays false, so Play and Receive have nothing to act on and no
    /// notification or track is raised.
    /// </summary>
    public class AntPlayer
    {
        public string StreamId { get; }
        public string ServerUrl { get; }
        public bool IsClosed { get; private set; }

        public AntPlayer(string streamId, MonoBehaviour owner, string serverUrl, string token)
        {
            StreamId = streamId;
            ServerUrl = serverUrl;
        }

        public void handleNotification(Action<string> handler) { }

        public void Receive(Action<RTCTrackEvent> onTrack) { }

        public bool WebSocketIsConnected() => false;

        public void Play() { }

        public void SendBitrateMeasurement() { }

        public void Close() => IsClosed = true;
    }
}
