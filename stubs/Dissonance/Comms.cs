// Stand-in for the Dissonance voice chat library (comms side): the DissonanceComms component, the player states
// and the room and player channel sets. Own code written from the project's callers. Plain state: no microphone
// is captured and no voice is played; players and their speaking state follow what the network reports.
using System;
using System.Collections.Generic;
using System.Linq;
using Dissonance.Audio.Codecs;
using Dissonance.Networking;
using UnityEngine;

namespace Dissonance
{
    /// <summary>
    /// The voice chat component. At Start it finds the <see cref="ICommsNetwork"/> on its own GameObject and
    /// initialises it with the local player name, the channel sets and the codec settings; from then on the
    /// network's reports keep <see cref="Players"/> up to date: SpeechStarted adds a remote player, SpeechStopped
    /// removes it, SpeakerStarted/SpeakerStopped set its speaking state. Nothing is captured, so the local player
    /// never speaks and no voice frame is handed to the network.
    /// </summary>
    public class DissonanceComms : MonoBehaviour
    {
        static readonly CodecSettings DefaultCodec = new CodecSettings(Codec.Opus, 960, 48000);

        readonly List<VoicePlayerState> players = new List<VoicePlayerState>();
        ICommsNetwork network;

        /// <summary>Name of the local player; a new unique name is given at Start when none was set.</summary>
        public string LocalPlayerName { get; set; }
        public bool IsMuted { get; set; }
        public Rooms Rooms { get; } = new Rooms();
        public RoomChannelSet RoomChannels { get; } = new RoomChannelSet();
        public PlayerChannelSet PlayerChannels { get; } = new PlayerChannelSet();
        /// <summary>The local player first, then every remote player the network reported.</summary>
        public IReadOnlyList<VoicePlayerState> Players => players;

        public event Action<VoicePlayerState> PlayerJoined;
        public event Action<VoicePlayerState> PlayerLeft;
        public event Action<VoicePlayerState> PlayerStartedSpeaking;
        public event Action<VoicePlayerState> PlayerStoppedSpeaking;

        public VoicePlayerState FindPlayer(string playerName) => players.FirstOrDefault(p => p.Name == playerName);

        void Start()
        {
            if (string.IsNullOrEmpty(LocalPlayerName))
                LocalPlayerName = Guid.NewGuid().ToString();
            players.Insert(0, new VoicePlayerState(LocalPlayerName, true));

            network = GetComponent<ICommsNetwork>();
            if (network == null)
            {
                Debug.LogError("Cannot find a voice network component on the DissonanceComms object");
                return;
            }
            network.SpeechStarted += (name, codec, position) => Join(name);
            network.SpeechStopped += Leave;
            network.SpeakerStarted += name => SetSpeaking(name, true);
            network.SpeakerStopped += name => SetSpeaking(name, false);
            network.PacketReceived += packet => Join(packet.SenderPlayerId);
            network.Initialize(LocalPlayerName, Rooms, PlayerChannels, RoomChannels, DefaultCodec);
        }

        VoicePlayerState Join(string name)
        {
            var player = FindPlayer(name);
            if (player != null)
                return player;
            player = new VoicePlayerState(name, false);
            players.Add(player);
            PlayerJoined?.Invoke(player);
            return player;
        }

        void Leave(string name)
        {
            var player = FindPlayer(name);
            if (player == null || player.IsLocalPlayer)
                return;
            SetSpeaking(name, false);
            players.Remove(player);
            PlayerLeft?.Invoke(player);
        }

        void SetSpeaking(string name, bool speaking)
        {
            var player = Join(name);
            if (player.IsSpeaking == speaking)
                return;
            player.IsSpeaking = speaking;
            if (speaking)
                PlayerStartedSpeaking?.Invoke(player);
            else
                PlayerStoppedSpeaking?.Invoke(player);
        }
    }

    /// <summary>One player in the voice session. Amplitude stays 0, as no voice is decoded.</summary>
    public class VoicePlayerState
    {
        public string Name { get; }
        public bool IsLocalPlayer { get; }
        public bool IsSpeaking { get; internal set; }
        public float Amplitude { get; }
        public float VoiceAmplitude => Amplitude;

        internal VoicePlayerState(string name, bool isLocal)
        {
            Name = name;
            IsLocalPlayer = isLocal;
        }
    }

    /// <summary>The rooms the local player listens to (handed to the network; the project never fills it).</summary>
    public class Rooms
    {
    }

    public class RoomName
    {
        public string Name { get; }

        public RoomName(string name) { Name = name; }

        public override string ToString() => Name;
    }

    public class RoomConfig
    {
        public bool Positional { get; }
        public float AmplitudeMultiplier { get; }

        public RoomConfig(bool positional, float amplitudeMultiplier)
        {
            Positional = positional;
            AmplitudeMultiplier = amplitudeMultiplier;
        }
    }

    /// <summary>An open transmission to a room; disposing it closes it.</summary>
    public class RoomChannel : IDisposable
    {
        readonly RoomChannelSet set;

        public RoomName Room { get; }
        public RoomConfig Config { get; }
        public bool IsOpen => set.Contains(this);

        internal RoomChannel(RoomChannelSet set, RoomName room, RoomConfig config)
        {
            this.set = set;
            Room = room;
            Config = config;
        }

        public void Dispose() => set.Close(this);
    }

    /// <summary>The rooms the local player transmits to. Opened/Closed fire for every channel opened or closed.</summary>
    public class RoomChannelSet
    {
        readonly List<RoomChannel> channels = new List<RoomChannel>();

        public int Count => channels.Count;

        public event Action<RoomName, RoomConfig> Opened;
        public event Action<RoomName, RoomConfig> Closed;

        public RoomChannel Open(string roomName, bool positional = false, float amplitudeMultiplier = 1f)
        {
            var channel = new RoomChannel(this, new RoomName(roomName), new RoomConfig(positional, amplitudeMultiplier));
            channels.Add(channel);
            Opened?.Invoke(channel.Room, channel.Config);
            return channel;
        }

        public bool Close(RoomChannel channel)
        {
            if (!channels.Remove(channel))
                return false;
            Closed?.Invoke(channel.Room, channel.Config);
            return true;
        }

        public bool Contains(RoomChannel channel) => channels.Contains(channel);
    }

    /// <summary>An open transmission to one player; disposing it closes it.</summary>
    public class PlayerChannel : IDisposable
    {
        readonly PlayerChannelSet set;

        public string TargetId { get; }
        public bool IsOpen => set.Contains(this);

        internal PlayerChannel(PlayerChannelSet set, string targetId)
        {
            this.set = set;
            TargetId = targetId;
        }

        public void Dispose() => set.Close(this);
    }

    /// <summary>The players the local player transmits to directly.</summary>
    public class PlayerChannelSet
    {
        readonly List<PlayerChannel> channels = new List<PlayerChannel>();

        public int Count => channels.Count;

        public PlayerChannel Open(string playerName)
        {
            var channel = new PlayerChannel(this, playerName);
            channels.Add(channel);
            return channel;
        }

        public bool Close(PlayerChannel channel) => channels.Remove(channel);

        public bool Contains(PlayerChannel channel) => channels.Contains(channel);
    }
}
