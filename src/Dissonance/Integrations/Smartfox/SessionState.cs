namespace Dissonance.Integrations.Smartfox
{
    /// <summary>
    /// Receive state kept for one remote avatar.
    /// </summary>
    public class SessionState
    {
        /// <summary>
        /// Message id of the speech last accepted from this avatar; older ones are dropped.
        /// </summary>
        public uint messageId;
    }
}
