/*
 * Relays Dissonance voice through the Smartfox connection in both directions. Initialize stores
 * the player name, rooms and channel sets, subscribes to room open and close, and builds the
 * single "Global" channel that every received packet is tagged with. SendVoiceData prefixes each
 * encoded frame with a 17-byte header holding a speaking flag, message id, packet id and UTC
 * timestamp, then passes it to SmartfoxManager. ReceiveVoiceData reads that header back, keeps a
 * session state and a speaking flag for each avatar id, and raises the speaker and packet events.
 * Room events drive the message and packet counters, and Update mirrors the local speaker's
 * amplitude to AvatarDataSender.
 */
using System;
using System.Collections.Generic;
using Dissonance.Audio.Codecs;
using Dissonance.Networking;
using Dissonance.Audio.Playback;
using Dissonance.Extensions;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Dissonance;

namespace Dissonance.Integrations.Smartfox
{
    /// <summary>
    /// Networking implementation relaying voice through the Smartfox server connection
    /// </summary>
    public class SmartfoxDissonanceNetwork
        : MonoBehaviour, ICommsNetwork, IVoiceTransport
    {
	    //Unique id of this message, incremented every time we enter a new room so we can differentiate two sets of messages and resume listening to messages
	    private uint _messageId = 0;

	    //Incrementing packet ID, reset every room switch
	    private uint _packetId = 0;

	    private string _localPlayerName;

        private List<RemoteChannel> _globalChannel;

        public Text voiceLatencyText;

	    /// <summary>
	    /// Name of the player on the local client
	    /// </summary>
        public string PlayerName { get; private set; }

	    /// <summary>
	    /// The rooms this client should be placed in
	    /// </summary>
        public Rooms RoomSet { get; private set; }

	    /// <summary>
	    /// Channels to place other users in
	    /// </summary>
        public PlayerChannelSet PlayerChannels { get; private set; }

	    /// <summary>
	    /// Channels it's possible to transmit to
	    /// </summary>
        public RoomChannelSet RoomChannels { get; private set; }

        public CodecSettings Codec { get; private set; }

	    //Is the voice system running, only valid after Initialize()
        public bool IsInitialized { get; private set; }

	    //CHecks if a room is transmitting
	    private bool _isSpeaking = false;
        private uint _lastRemoteSession;

        private ConnectionMode _mode;

        public event Action<ConnectionState> StateChanged;

        public event Action<string, CodecSettings, Vector3> SpeechStarted;
        public event Action<string> SpeechStopped;

        public event Action<VoicePacket> PacketReceived;
        public event Action<TextMessage> TextReceived;

        public event Action<string> SpeakerStarted;
        public event Action<string> SpeakerStopped;

        public event Action<RoomEvent> RoomJoined;
        public event Action<RoomEvent> RoomLeft;

		private DissonanceComms voipPlayer;

        protected virtual void OnInitialized()
	    {
	    }

	    public ConnectionState State
	    {
		    get { return ConnectionState.Connected; }
	    }

	    public ConnectionMode Mode
	    {
		    get { return _mode; }
	    }

        /// <inheritdoc />
        void ICommsNetwork.Initialize([NotNull] string playerName, [NotNull] Rooms rooms, [NotNull] PlayerChannelSet playerChannels, [NotNull] RoomChannelSet roomChannels, CodecSettings codec)
        {
            // Argument checks run before any field is assigned, so a null argument throws and
            // leaves the component uninitialized.
            if (playerName == null)
                throw new ArgumentNullException("playerName");
            if (rooms == null)
                throw new ArgumentNullException("rooms");
            if (playerChannels == null)
                throw new ArgumentNullException("playerChannels");
            if (roomChannels == null)
                throw new ArgumentNullException("roomChannels");
		    
            PlayerName = playerName;
            RoomSet = rooms;
            PlayerChannels = playerChannels;
            RoomChannels = roomChannels;
            Codec = codec;
            // OnInitialized runs before IsInitialized turns true, so an override still sees the
            // flag as false.
            OnInitialized();
            IsInitialized = true;

		    //Listen to room state events
			roomChannels.Opened += OpenedRoom;
			// Room open and close drive the message and packet counters written into every
			// outgoing header.
			roomChannels.Closed += ClosedRoom;

            PlaybackOptions playbackOptions = new PlaybackOptions(false, 1f, SpeakerMode.None);
            // Every packet raised by ReceiveVoiceData carries this one-entry channel list, so all
            // remote voice arrives on the Global player channel.
            RemoteChannel remoteChannel = new RemoteChannel("Global", ChannelType.Player, playbackOptions);
            _globalChannel = new List<RemoteChannel>();
            _globalChannel.Add(remoteChannel);
            voipPlayer = GetComponent<DissonanceComms>();
            
            // Publishes this game object through a static field of PerformenceTest.
            PerformenceTest.dissonace = this.gameObject;
        }

        public void RaiseSpeechStarted(string avatarID, CodecSettings codecSettings, Vector3 serverPosition)
        {
            // The event is raised before the avatar id is recorded as the local player name.
            SpeechStarted?.Invoke(avatarID, codecSettings, serverPosition);

            _localPlayerName = avatarID;
        }

        public void RaiseSpeechStopped(string avatarID)
        {
            SpeechStopped?.Invoke(avatarID);
        }

        private void OpenedRoom(RoomName room, [NotNull] RoomConfig config)
        {
	        if (room == null)
		        throw new ArgumentNullException("room");
	        if (config == null)
		        throw new ArgumentNullException("config");

            // Packet ids restart at zero for each opened room. The message id only increments when
            // no room was open, so a second Open without a Close keeps the current id. For
            // example, Open gives id 1, then Close, then Open gives id 2.
            _packetId = 0;

            if (!_isSpeaking)
                _messageId++;

            _isSpeaking = true;
        }

        private void ClosedRoom(RoomName room, [NotNull] RoomConfig config)
        {
	        if (room == null)
		        throw new ArgumentNullException("room");
	        if (config == null)
		        throw new ArgumentNullException("config");

            // Clearing the flag lets the next OpenedRoom increment the message id, and it makes
            // later outgoing packets carry a zero in byte 0.
            _isSpeaking = false;
        }
        /// <summary>
        /// Each Set helper copies the value's bytes into the array at offset in BitConverter's host
        /// byte order, advances offset by the value's size and returns the value unchanged.
        /// </summary>
        float SetFloatData(float value, byte[] array, ref int offset)
        {
            System.Buffer.BlockCopy(BitConverter.GetBytes(value), 0, array, offset, sizeof(float));
            offset += sizeof(float);
            return value;
        }
        long SetLongData(long value, byte[] array, ref int offset)
        {
            System.Buffer.BlockCopy(BitConverter.GetBytes(value), 0, array, offset, sizeof(long));
            offset += sizeof(long);
            return value;
        }


        uint SetUIntData(uint value, byte[] array, ref int offset)
        {
            System.Buffer.BlockCopy(BitConverter.GetBytes(value), 0, array, offset, sizeof(uint));
            offset += sizeof(uint);
            return value;
        }

        //Buffer for a voice packet that will be disposed when it has been transmitted
        public void SendVoiceData([NotNull] ArraySegment<byte> value)
        {    
            // Nothing is sent until GameManager.logintype is set. When accessLevel is set, sending
            // is also held back until the game has loaded.
            if (GameManager.logintype == false)
                return;

            if(GameManager.accessLevel && GameManager.Gameloaded == false)
                return;

            // ToBinary packs the UTC time and its kind into one long, which ReceiveVoiceData turns
            // back into a date with DateTime.FromBinary.
            long currenTime = DateTime.UtcNow.ToBinary();

            // The header is 1 flag byte, two 4-byte ids and an 8-byte timestamp, 17 bytes in all.
            // A 40-byte frame gives a 57-byte array, with the audio starting at index 17.
            byte[] sendData = new byte[value.Count + 9 + 8];

            sendData[0] = (byte)(_isSpeaking ? 1 : 0);

            int offset = 1;

            // This field order must match the reads in ReceiveVoiceData: message id at index 1,
            // packet id at 5 and timestamp at 9.
            SetUIntData((uint)_messageId, sendData, ref offset);
            SetUIntData((uint)_packetId, sendData, ref offset);
            SetLongData(currenTime, sendData, ref offset);


            System.Buffer.BlockCopy(value.Array, value.Offset, sendData, offset, value.Count);

            // The packet id is also passed separately to SendAudioCommand as an int.
            SmartfoxManager.instance.SendAudioCommand((int)_packetId, sendData,false);
            
            // The id is incremented only after a send, so packets dropped by the login checks do
            // not use up ids.
            _packetId++;
        }

        #region Messages

        private struct MyPacket
        {
	        public VoicePacket voicePacket;
	        public UInt32 channelSession;
        }

        protected Dictionary<int, SessionState> sessionStates 
            = new Dictionary<int, SessionState>();

        List<MyPacket> packetBuffer = new List<MyPacket>();

        HashSet<int> speakingAvatars = new HashSet<int>();


        public void ReceiveVoiceData(int userID, byte[] value, int avatarID)
        {
            // Anything shorter than the 17-byte header is ignored, and an array of exactly 17
            // bytes yields an empty audio frame.
            if (value == null || value.Length < 9 + 8)
                return;

            SessionState userDeserializer = new SessionState();

            // A session state is created the first time an avatar id is seen and is kept in
            // sessionStates afterwards.
            if (sessionStates.TryGetValue(avatarID, out userDeserializer) == false)
            {
                userDeserializer = new SessionState();
                sessionStates.Add(avatarID, userDeserializer);
            }

            string id = avatarID.ToString()??"";
            //unpack values
            byte[] audioValue = new byte[value.Length - 9 - 8];

            int offset = 1;

            uint inputMessageID = BitConverter.ToUInt32(value, offset);
            offset += sizeof(uint);
            uint inputpacketID = BitConverter.ToUInt32(value, offset);
            offset += sizeof(uint);
            long sentTimeStamp = BitConverter.ToInt64(value, offset);
            offset += sizeof(long);

            TimeSpan latency = DateTime.UtcNow - DateTime.FromBinary(sentTimeStamp);

            // Packets from an older message than the one stored for this avatar are dropped. For
            // example, with 3 stored, an incoming 2 returns here.
            if (inputMessageID < userDeserializer.messageId)
                return;


            // A new message id ends the current speech before a new one starts, so SpeakerStopped
            // fires before SpeakerStarted. The speaking state is tracked separately for each
            // avatar.
            if(speakingAvatars.Contains(avatarID) && inputMessageID != userDeserializer.messageId)
            {
                SpeakerStopped(id);
                speakingAvatars.Remove(avatarID);
            }

            // Trace: avatar 7, speaking under message 3, receives message 4. It is stopped and
            // removed above, then re-added here with message id 4 and started again. A packet with
            // the same id skips both blocks, and the stored id only changes here.
            if (!speakingAvatars.Contains(avatarID))
            {
                speakingAvatars.Add(avatarID);
                userDeserializer.messageId = inputMessageID;
                SpeakerStarted(id);
            }

            // The audio is copied into its own array, so the packet holds no reference to the
            // incoming buffer.
            System.Buffer.BlockCopy(value, offset, audioValue,0, audioValue.Length);

            ArraySegment<byte> encodedAudio = new ArraySegment<byte>(audioValue);

            // The avatar id string serves as the speaker name, matching the speaker events, and
            // the sender's packet id is passed through unchanged.
            VoicePacket voPacket = new VoicePacket(id, SpeakerMode.None, 1f, false, encodedAudio, inputpacketID, _globalChannel); ;

            PacketReceived(voPacket);
        }

        public void SendText(string data, ChannelType type, [CanBeNull] string recipient)
        {
            Debug.Log("send text  " + data + "  " + type.ToString() + "   " + recipient);
        }

        private void Start()
        {

        }

        private void Update()
        {
            // The amplitude is only updated after login and falls back to 0 while the local player
            // is not speaking. If the player cannot be found, the previous value stays.
            if (GameManager.logintype == false)
                return;

            // set voice  amplitude
            if (voipPlayer != null && voipPlayer.LocalPlayerName != null)
            {
                VoicePlayerState voicePlayer = voipPlayer.FindPlayer(voipPlayer.LocalPlayerName);
                if (voicePlayer != null)
                {
                    if (voicePlayer.IsSpeaking)
                    {
                        AvatarDataSender.voiceAplitude = voicePlayer.VoiceAmplitude;
                    }
                    else
                    {
                        AvatarDataSender.voiceAplitude = 0;
                    }
                }
            }
        }

        #endregion
    }
}
