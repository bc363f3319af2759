// Replaces the SmartFox client API's serializer: JSON text of SFSObject/SFSArray, and the copy a value gets on its way through the server.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using Sfs2X.Entities.Data;
using Sfs2X.Util;

namespace Sfs2X.Protocol.Serialization
{
    /// <summary>
    /// Unlike the SmartFox client API's serializer, which encodes objects to its binary protocol
    /// and decodes them back, this stub is a static class that only writes JSON text and copies
    /// values; nothing is ever read back from bytes.
    /// </summary>
    public static class DefaultSFSDataSerializer
    {
        internal static string ToJson(object value)
        {
            var sb = new StringBuilder();
            Write(sb, value);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object v)
        {
            switch (v)
            {
                case null: sb.Append("null"); break;
                case bool b: sb.Append(b ? "true" : "false"); break;
                case string s: WriteString(sb, s); break;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); break;
                case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); break;
                case IFormattable n: sb.Append(n.ToString(null, CultureInfo.InvariantCulture)); break;
                case ByteArray ba: Write(sb, ba.Bytes); break;
                case SFSObject o:
                    sb.Append('{');
                    bool first = true;
                    foreach (var kv in o.Items)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteString(sb, kv.Key);
                        sb.Append(':');
                        Write(sb, kv.Value);
                    }
                    sb.Append('}');
                    break;
                case SFSArray a: WriteList(sb, a.Items); break;
                case IEnumerable e: WriteList(sb, e); break;
                default: WriteString(sb, v.ToString()); break;
            }
        }

        static void WriteList(StringBuilder sb, IEnumerable items)
        {
            sb.Append('[');
            bool first = true;
            foreach (object item in items)
            {
                if (!first) sb.Append(',');
                first = false;
                Write(sb, item);
            }
            sb.Append(']');
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            sb.Append('"');
        }

        // Each receiver gets its own deep copy, as if the value had been sent over the wire.
        internal static object Clone(object v)
        {
            switch (v)
            {
                case SFSObject o:
                    var co = new SFSObject();
                    foreach (var kv in o.Items) co.Items[kv.Key] = Clone(kv.Value);
                    return co;
                case SFSArray a:
                    var ca = new SFSArray();
                    foreach (object item in a.Items) ca.Items.Add(Clone(item));
                    return ca;
                case ByteArray ba: return new ByteArray((byte[])ba.Bytes?.Clone());
                case Array arr: return arr.Clone();
                default: return v;
            }
        }
    }
}
