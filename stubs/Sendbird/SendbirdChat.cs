// Stand-in for the Sendbird Chat SDK: initialisation, connection and open channels. Own code written from the
// project's callers. No network: every call answers as an unreachable service does, its callback getting no
// result and a connection error.
using System;

namespace Sendbird.Chat
{
    public enum SbLogLevel { Info }

    public class SbInitParams
    {
        public string AppId { get; }
        public SbLogLevel LogLevel { get; }
        public string AppVersion { get; }

        public SbInitParams(string appId, SbLogLevel logLevel, string appVersion)
        {
            AppId = appId;
            LogLevel = logLevel;
            AppVersion = appVersion;
        }
    }

    public class SbError
    {
        public int ErrorCode { get; }
        public string ErrorMessage { get; }

        public SbError(int errorCode, string errorMessage)
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        internal static SbError Unreachable() => new SbError(800120, "Connection failed: the chat service cannot be reached.");
    }

    public class SbUser
    {
    }

    public class SbOpenChannelCreateParams
    {
        public string Name { get; set; }
        public string CustomType { get; set; }
    }

    public class SbOpenChannel
    {
        public void Enter(Action<SbError> handler) => handler?.Invoke(SbError.Unreachable());
    }

    public static class SendbirdChat
    {
        /// <summary>The parameters of the last Init; null before it.</summary>
        public static SbInitParams InitParams { get; private set; }

        public static bool Init(SbInitParams initParams)
        {
            InitParams = initParams;
            return true;
        }

        /// <summary>Answers at once with no user and a connection error.</summary>
        public static void Connect(string userId, Action<SbUser, SbError> handler) => handler?.Invoke(null, SbError.Unreachable());

        public static class OpenChannel
        {
            public static void CreateChannel(SbOpenChannelCreateParams createParams, Action<SbOpenChannel, SbError> handler) =>
                handler?.Invoke(null, SbError.Unreachable());
        }
    }
}
