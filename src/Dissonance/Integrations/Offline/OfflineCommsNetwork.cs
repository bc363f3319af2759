using System;
using System.Collections.Generic;
using Dissonance.Audio.Playback;
using Dissonance.Extensions;
using Dissonance.Networking;
using JetBrains.Annotations;
using UnityEngine;

namespace Dissonance.Integrations.Offline
{
    /// <summary>
    /// A networking integration which is entirely offline, useful for testing/debugging with voice
    /// </summary>
    /// <remarks>
    /// This network integration works by sending all voice to itself, removing a large amount
    /// of latency when compared to other networked tests.
    /// </remarks>
    public class OfflineCommsNetwork
        : MonoBehaviour, ICommsNetwork
    {
        #region network api

        public int PacketCount { get; private set; }

        public ConnectionMode Mode
        {
            get
            {
                return ConnectionMode.Client;
            }
        }

        public ConnectionState State
        {
            get
            {
                return ConnectionState.Connected;
            }
        }

        private readonly List<RemoteChannel> _channelList = new List<RemoteChannel>();
        private readonly Queue<byte[]> _bufferOwnership = new Queue<byte[]>();

        #endregion

        #region room state
        private bool _inRoom, _started;
        private uint _packetId;
        private readonly Queue<VoicePacket> _bufferedPackets = new Queue<VoicePacket>(128);
        private CodecSettings? _codecSettings;
        private bool _codecSettingsSent;

        public void Initialize(string playerName, Rooms rooms, PlayerChannelSet playerChannels, RoomChannelSet roomChannels, CodecSettings codec)
        {
	        // Stored here and announced through SpeechStarted on the next Update.
	        _codecSettings = codec;
            
            _channelList.Add(new RemoteChannel("Loopback", ChannelType.Player, new PlaybackOptions(false, 1f, SpeakerMode.None)));
            // A single flag with no per-room count, so any close clears it.
            roomChannels.Opened += (r, c) => _inRoom = true;
            // Closing resets to the pre-start state: pending packets are dropped, ids restart at
            // 0, and the 5-packet wait applies again.
            roomChannels.Closed += (r, c) =>
            {
                if (_started)
                    SpeakerStopped?.Invoke("Loopback");
                _bufferedPackets.Clear();
                _started = false;
                _inRoom = false;
                _packetId = 0;
            };
        }
        #endregion

        #region send/receive

        public event Action<ConnectionState> StateChanged;

        public event Action<string, CodecSettings, Vector3> SpeechStarted;
        public event Action<VoicePacket> PacketReceived;
        public event Action<string> SpeechStopped;

        public event Action<string> SpeakerStarted;
        public event Action<string> SpeakerStopped;

        public event Action<RoomEvent> RoomJoined;
        public event Action<RoomEvent> RoomLeft;

        public event Action<TextMessage> TextReceived;

        public void SendVoiceData([NotNull] ArraySegment<byte> value)
        {
            if (!_inRoom)
                return;

            //Copy packet out into array of perfect length
            var buffer = value.Resize(_bufferOwnership.Count > 0 ? _bufferOwnership.Dequeue() : new byte[1024]);
            PacketCount++;

            _bufferedPackets.Enqueue(new VoicePacket("Loopback", SpeakerMode.None, 1f, false, buffer, _packetId++, _channelList));
        }

        public void SendText([CanBeNull] string data, ChannelType channelType, [CanBeNull] string recipient)
        {
            //Text not supported at this time
        }

        #endregion

        #region unity lifecycle

        void Update()
        {
            CheckStart();

            // Packets are held until SpeechStarted has been raised with the codec settings.
            if (_codecSettingsSent)
                ProcessPackets();
        }

        void CheckStart()
        {
            if (_codecSettingsSent)
                return;

            //Don't start until we've got a codec settings
            if (!_codecSettings.HasValue)
                return;

            SpeechStarted?.Invoke("Loopback", _codecSettings.Value, Vector3.zero);
            _codecSettingsSent = true;
        }

        #endregion
        
        void ProcessPackets()
        {
            //Don't process if we're not in a room
            if (!_inRoom)
                return;

            //Don't process if we haven't already started and the buffer holds too few packets
            //(wait for a couple of packets to avoid underrun at the start)
            if (!_started && _bufferedPackets.Count < 5)
                return;

            // SpeakerStarted is raised once, before the first batch is delivered.
            if (!_started)
            {
                SpeakerStarted?.Invoke("Loopback");

                _started = true;
            }

            // Once started, every buffered packet is flushed in the same frame.
            while (_bufferedPackets.Count > 0)
            {
                var packet = _bufferedPackets.Dequeue();

                PacketReceived?.Invoke(packet);
                // The array goes back to the pool once PacketReceived returns and may be
                // overwritten by a later send, so handlers must not keep the frame past the call.
                _bufferOwnership.Enqueue(packet.EncodedAudioFrame.Array);
            }
        }
    }
}
