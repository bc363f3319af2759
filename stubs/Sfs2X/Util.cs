// Replaces the SmartFox client API's utilities (ConfigData, ByteArray).
namespace Sfs2X.Util
{
    public class ConfigData
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string Zone { get; set; }
    }

    public class ByteArray
    {
        public ByteArray(byte[] buf) { Bytes = buf; }
        public byte[] Bytes { get; }
    }
}
