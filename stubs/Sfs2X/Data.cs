// Replaces the SmartFox client API's data containers (SFSObject, SFSArray): every value keeps the type it was put with.
using System.Collections.Generic;
using Sfs2X.Protocol.Serialization;
using Sfs2X.Util;

namespace Sfs2X.Entities.Data
{
    /// <summary>
    /// Only these typed accessors exist here. The real ISFSObject also has others, such as GetLong
    /// and PutLong.
    /// </summary>
    public interface ISFSObject
    {
        bool ContainsKey(string key);
        string ToJson();
        bool GetBool(string key);
        byte GetByte(string key);
        int GetInt(string key);
        float GetFloat(string key);
        double GetDouble(string key);
        string GetUtfString(string key);
        int[] GetIntArray(string key);
        ByteArray GetByteArray(string key);
        ISFSObject GetSFSObject(string key);
        ISFSArray GetSFSArray(string key);
        void PutBool(string key, bool val);
        void PutByte(string key, byte val);
        void PutInt(string key, int val);
        void PutFloat(string key, float val);
        void PutDouble(string key, double val);
        void PutUtfString(string key, string val);
        void PutText(string key, string val);
        void PutBoolArray(string key, bool[] val);
        void PutIntArray(string key, int[] val);
        void PutFloatArray(string key, float[] val);
        void PutByteArray(string key, ByteArray val);
        void PutSFSObject(string key, ISFSObject val);
        void PutSFSArray(string key, ISFSArray val);
    }

    // A getter of another type than the stored one throws InvalidCastException; a missing key gives the type's default.
    public class SFSObject : ISFSObject
    {
        internal readonly Dictionary<string, object> Items = new Dictionary<string, object>();

        T Get<T>(string key) => Items.TryGetValue(key, out object v) ? (T)v : default(T);

        public bool ContainsKey(string key) => Items.ContainsKey(key);
        public string ToJson() => DefaultSFSDataSerializer.ToJson(this);
        public bool GetBool(string key) => Get<bool>(key);
        public byte GetByte(string key) => Get<byte>(key);
        public int GetInt(string key) => Get<int>(key);
        public float GetFloat(string key) => Get<float>(key);
        public double GetDouble(string key) => Get<double>(key);
        public string GetUtfString(string key) => Get<string>(key);
        public int[] GetIntArray(string key) => Get<int[]>(key);
        public ByteArray GetByteArray(string key) => Get<ByteArray>(key);
        public ISFSObject GetSFSObject(string key) => Get<ISFSObject>(key);
        public ISFSArray GetSFSArray(string key) => Get<ISFSArray>(key);
        public void PutBool(string key, bool val) => Items[key] = val;
        public void PutByte(string key, byte val) => Items[key] = val;
        public void PutInt(string key, int val) => Items[key] = val;
        public void PutFloat(string key, float val) => Items[key] = val;
        public void PutDouble(string key, double val) => Items[key] = val;
        public void PutUtfString(string key, string val) => Items[key] = val;
        public void PutText(string key, string val) => Items[key] = val;
        public void PutBoolArray(string key, bool[] val) => Items[key] = val;
        public void PutIntArray(string key, int[] val) => Items[key] = val;
        public void PutFloatArray(string key, float[] val) => Items[key] = val;
        public void PutByteArray(string key, ByteArray val) => Items[key] = val;
        public void PutSFSObject(string key, ISFSObject val) => Items[key] = val;
        public void PutSFSArray(string key, ISFSArray val) => Items[key] = val;
    }

    /// <summary>
    /// Only these few members exist here. The real ISFSArray also has further Add and Get methods,
    /// such as AddInt.
    /// </summary>
    public interface ISFSArray
    {
        int Count { get; }
        int Size();
        string ToJson();
        bool IsNull(int index);
        int GetInt(int index);
        float GetFloat(int index);
        double GetDouble(int index);
        string GetUtfString(int index);
        ISFSObject GetSFSObject(int index);
        void AddDouble(double val);
        void AddUtfString(string val);
        void AddSFSObject(ISFSObject val);
    }

    // Same typing as SFSObject; an index out of range throws.
    public class SFSArray : ISFSArray
    {
        internal readonly List<object> Items = new List<object>();

        T Get<T>(int index) => (T)Items[index];

        public int Count => Items.Count;
        public int Size() => Items.Count;
        public string ToJson() => DefaultSFSDataSerializer.ToJson(this);
        public bool IsNull(int index) => Items[index] == null;
        public int GetInt(int index) => Get<int>(index);
        public float GetFloat(int index) => Get<float>(index);
        public double GetDouble(int index) => Get<double>(index);
        public string GetUtfString(int index) => Get<string>(index);
        public ISFSObject GetSFSObject(int index) => Get<ISFSObject>(index);
        public void AddDouble(double val) => Items.Add(val);
        public void AddUtfString(string val) => Items.Add(val);
        public void AddSFSObject(ISFSObject val) => Items.Add(val);
    }
}
