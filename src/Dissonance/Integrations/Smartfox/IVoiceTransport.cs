using Dissonance.Networking;
using UnityEngine;

namespace Dissonance.Integrations.Smartfox
{
    /// <summary>
    /// The side of the voice network that the server connection feeds: voice frames and speakers
    /// arriving from other users, and the codec this client sends with.
    /// </summary>
    public interface IVoiceTransport
    {
        CodecSettings Codec { get; }

        void ReceiveVoiceData(int userID, byte[] value, int avatarID);

        void RaiseSpeechStarted(string avatarID, CodecSettings codecSettings, Vector3 serverPosition);

        void RaiseSpeechStopped(string avatarID);
    }
}
