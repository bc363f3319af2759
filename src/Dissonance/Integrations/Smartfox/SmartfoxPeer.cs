/*
 * Holds the numeric player id for one peer.
 */
namespace Dissonance.Integrations.Smartfox
{
    public class SmartfoxPeer
    {
        public uint PlayerId;
    }
}
