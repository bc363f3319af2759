// Stand-in for the Dissonance voice chat library (networking side): the network contract that the project's
// integrations (OfflineCommsNetwork, SmartfoxDissonanceNetwork) implement, the voice packet and channel types,
// codec settings and the ArraySegment helper. Own code written from the project's callers; no audio is encoded.
using System;
using System.Collections.Generic;
using Dissonance.Audio.Codecs;
using Dissonance.Audio.Playback;
using UnityEngine;

namespace Dissonance
{
    public enum ChannelType { Player, Room }

    /// <summary>How local voice is encoded: the codec, samples per frame and sample rate.</summary>
    public struct CodecSettings
    {
        public Codec Codec { get; }
        public uint FrameSize { get; }
        public int SampleRate { get; }

        public CodecSettings(Codec codec, uint frameSize, int sampleRate)
        {
            Codec = codec;
            FrameSize = frameSize;
            SampleRate = sampleRate;
        }
    }

    /// <summary>A text message that the network received.</summary>
    public struct TextMessage
    {
        public string Sender;
        public ChannelType RecipientType;
        public string Recipient;
        public string Message;
    }

    /// <summary>A player entering or leaving a room, as the network reports it.</summary>
    public struct RoomEvent
    {
        public string PlayerName;
        public string Room;
        public bool Joined;
    }
}

namespace Dissonance.Audio.Codecs
{
    public enum Codec : byte { Opus }
}

namespace Dissonance.Audio.Playback
{
    public enum SpeakerMode { None }

    /// <summary>How a received voice is played: positional or not, and its volume multiplier.</summary>
    public struct PlaybackOptions
    {
        public bool IsPositional { get; }
        public float AmplitudeMultiplier { get; }
        public SpeakerMode Mode { get; }

        public PlaybackOptions(bool isPositional, float amplitudeMultiplier, SpeakerMode mode)
        {
            IsPositional = isPositional;
            AmplitudeMultiplier = amplitudeMultiplier;
            Mode = mode;
        }
    }
}

namespace Dissonance.Networking
{
    public enum ConnectionMode { Client }

    public enum ConnectionState { Connected }

    /// <summary>The transport under <see cref="DissonanceComms"/>: it is initialised once by the comms object,
    /// is handed the local encoded voice frames, and reports remote speakers and their packets.</summary>
    public interface ICommsNetwork
    {
        ConnectionMode Mode { get; }
        ConnectionState State { get; }

        event Action<ConnectionState> StateChanged;
        event Action<string, CodecSettings, Vector3> SpeechStarted;
        event Action<VoicePacket> PacketReceived;
        event Action<string> SpeechStopped;
        event Action<string> SpeakerStarted;
        event Action<string> SpeakerStopped;
        event Action<RoomEvent> RoomJoined;
        event Action<RoomEvent> RoomLeft;
        event Action<TextMessage> TextReceived;

        void Initialize(string playerName, Rooms rooms, PlayerChannelSet playerChannels, RoomChannelSet roomChannels, CodecSettings codec);
        void SendVoiceData(ArraySegment<byte> value);
        void SendText(string data, ChannelType channelType, string recipient);
    }

    /// <summary>A channel through which a voice packet reached this client.</summary>
    public struct RemoteChannel
    {
        public string TargetName { get; }
        public ChannelType Type { get; }
        public PlaybackOptions Options { get; }

        public RemoteChannel(string targetName, ChannelType type, PlaybackOptions options)
        {
            TargetName = targetName;
            Type = type;
            Options = options;
        }
    }

    /// <summary>One encoded voice frame from one speaker.</summary>
    public struct VoicePacket
    {
        public string SenderPlayerId { get; }
        public SpeakerMode Mode { get; }
        public float AmplitudeMultiplier { get; }
        public bool Positional { get; }
        public ArraySegment<byte> EncodedAudioFrame { get; }
        public uint SequenceNumber { get; }
        public List<RemoteChannel> Channels { get; }

        public VoicePacket(string senderPlayerId, SpeakerMode mode, float amplitudeMultiplier, bool positional, ArraySegment<byte> encodedAudioFrame, uint sequence, List<RemoteChannel> channels)
        {
            SenderPlayerId = senderPlayerId;
            Mode = mode;
            AmplitudeMultiplier = amplitudeMultiplier;
            Positional = positional;
            EncodedAudioFrame = encodedAudioFrame;
            SequenceNumber = sequence;
            Channels = channels;
        }
    }
}

namespace Dissonance.Extensions
{
    public static class ArraySegmentExtensions
    {
        /// <summary>Copies the segment to the start of <paramref name="destination"/> and returns the segment of that
        /// array holding the copy (same length as the source).</summary>
        public static ArraySegment<byte> Resize(this ArraySegment<byte> segment, byte[] destination)
        {
            if (destination == null)
                throw new ArgumentNullException(nameof(destination));
            if (segment.Count > destination.Length)
                throw new ArgumentException("Destination array is too small for the segment", nameof(destination));
            Buffer.BlockCopy(segment.Array, segment.Offset, destination, 0, segment.Count);
            return new ArraySegment<byte>(destination, 0, segment.Count);
        }
    }
}
