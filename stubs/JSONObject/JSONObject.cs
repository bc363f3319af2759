// Stand-in for the asset-store library "JSONObject": own code written from the project's callers (not the library's source); parsing is done by Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// One JSON value: an object (ordered keys), an array, a string, a number, a bool or null.
/// Reading a missing key or index gives null. The typed readers are lenient, because the backend
/// sends numbers both as numbers and as strings: <see cref="str"/> of a number is its text, and
/// <see cref="n"/>/<see cref="i"/>/<see cref="b"/> of a string parse it.
/// </summary>
public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL, BAKED }

    public Type type = Type.NULL;
    /// <summary>Children of an OBJECT or ARRAY, in order; null for other kinds.</summary>
    public List<JSONObject> list;
    /// <summary>Keys of an OBJECT, parallel to <see cref="list"/>; null for other kinds.</summary>
    public List<string> keys;

    string text;        // STRING value
    double number;      // NUMBER value
    long integer;       // NUMBER value when isInteger
    bool isInteger;
    bool boolean;       // BOOL value

    public JSONObject() : this(Type.OBJECT) { }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.OBJECT || t == Type.ARRAY)
        {
            list = new List<JSONObject>();
            if (t == Type.OBJECT) keys = new List<string>();
        }
    }

    /// <summary>Parses JSON text. maxDepth, storeExcessLevels and strict are accepted and ignored;
    /// text that is empty or not valid JSON gives a NULL node.</summary>
    public JSONObject(string str, int maxDepth = -2, bool storeExcessLevels = false, bool strict = false)
    {
        JToken token = null;
        if (!string.IsNullOrWhiteSpace(str))
        {
            try { token = Parse(str); }
            catch (JsonException e) { Console.Error.WriteLine("JSONObject: invalid JSON (" + e.Message + ")"); }
        }
        Fill(token);
    }

    JSONObject(JToken token) { Fill(token); }

    static JToken Parse(string json)
    {
        // As JToken.Parse, but strings that look like dates stay strings.
        using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
        {
            JToken token = JToken.ReadFrom(reader);
            while (reader.Read())
                if (reader.TokenType != JsonToken.Comment)
                    throw new JsonReaderException("Additional text after the JSON value.");
            return token;
        }
    }

    void Fill(JToken token)
    {
        switch (token?.Type ?? JTokenType.Null)
        {
            case JTokenType.Object:
                type = Type.OBJECT; list = new List<JSONObject>(); keys = new List<string>();
                foreach (JProperty p in ((JObject)token).Properties()) { keys.Add(p.Name); list.Add(new JSONObject(p.Value)); }
                break;
            case JTokenType.Array:
                type = Type.ARRAY; list = new List<JSONObject>();
                foreach (JToken c in (JArray)token) list.Add(new JSONObject(c));
                break;
            case JTokenType.Integer:
                type = Type.NUMBER;
                object v = ((JValue)token).Value;
                if (v is long l) { integer = l; number = l; isInteger = true; }
                else if (v is int iv) { integer = iv; number = iv; isInteger = true; }
                else { number = (double)token; integer = ToLong(number); }   // BigInteger
                break;
            case JTokenType.Float:
                type = Type.NUMBER; number = (double)token; integer = ToLong(number);
                break;
            case JTokenType.Boolean:
                type = Type.BOOL; boolean = (bool)token;
                break;
            case JTokenType.Null:
            case JTokenType.Undefined:
                type = Type.NULL;
                break;
            default:    // String, and anything else Newtonsoft gives as text
                type = Type.STRING; text = (string)token;
                break;
        }
    }

    static long ToLong(double d)
    {
        if (double.IsNaN(d)) return 0;
        if (d >= long.MaxValue) return long.MaxValue;
        if (d <= long.MinValue) return long.MinValue;
        return (long)d;
    }

    // ---- reading ----

    /// <summary>The string; for a number or bool its JSON text; null for null, objects and arrays.</summary>
    public string str
    {
        get
        {
            switch (type)
            {
                case Type.STRING: return text;
                case Type.NUMBER: return NumberText();
                case Type.BOOL: return boolean ? "true" : "false";
                default: return null;
            }
        }
    }

    /// <summary>The number as float; a string is parsed (invariant culture), a bool is 1 or 0, else 0.</summary>
    public float n { get { return (float)Double(); } }

    /// <summary>The number as long (truncated); a string is parsed, a bool is 1 or 0, else 0.</summary>
    public long i
    {
        get
        {
            if (type == Type.NUMBER) return isInteger ? integer : ToLong(number);
            if (type == Type.STRING && long.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long l)) return l;
            return ToLong(Double());
        }
    }

    /// <summary>The bool; a number is true when not 0, a string when "true" or "1".</summary>
    public bool b
    {
        get
        {
            switch (type)
            {
                case Type.BOOL: return boolean;
                case Type.NUMBER: return number != 0;
                case Type.STRING:
                    string t = text?.Trim();
                    return string.Equals(t, "true", StringComparison.OrdinalIgnoreCase) || t == "1";
                default: return false;
            }
        }
    }

    double Double()
    {
        switch (type)
        {
            case Type.NUMBER: return isInteger ? integer : number;
            case Type.BOOL: return boolean ? 1 : 0;
            case Type.STRING:
                return double.TryParse(text?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0;
            default: return 0;
        }
    }

    /// <summary>Number of children of an object or array; 0 for other kinds.</summary>
    public int Count { get { return list == null ? 0 : list.Count; } }

    /// <summary>The value under key of an object; null when absent or not an object.</summary>
    public JSONObject this[string key]
    {
        get
        {
            if (type != Type.OBJECT || key == null) return null;
            int at = keys.IndexOf(key);
            return at < 0 ? null : list[at];
        }
    }

    /// <summary>The child at index of an array (or object, in key order); null when out of range.</summary>
    public JSONObject this[int index]
    {
        get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
    }

    public bool HasField(string name)
    {
        return type == Type.OBJECT && name != null && keys.Contains(name);
    }

    // ---- building ----

    /// <summary>Appends an element; a NULL node becomes an array first.</summary>
    public void Add(JSONObject obj)
    {
        if (type == Type.NULL) { type = Type.ARRAY; list = new List<JSONObject>(); }
        if (list == null) throw new InvalidOperationException("JSONObject: Add on a " + type + " value");
        list.Add(obj ?? new JSONObject(Type.NULL));
    }

    /// <summary>Appends a number field; a NULL node becomes an object first.</summary>
    public void AddField(string name, int val)
    {
        if (type == Type.NULL) { type = Type.OBJECT; list = new List<JSONObject>(); keys = new List<string>(); }
        if (type != Type.OBJECT) throw new InvalidOperationException("JSONObject: AddField on a " + type + " value");
        var node = new JSONObject(Type.NUMBER) { integer = val, number = val, isInteger = true };
        keys.Add(name);
        list.Add(node);
    }

    // ---- printing ----

    /// <summary>Compact JSON text of this value.</summary>
    public override string ToString()
    {
        var sb = new StringBuilder();
        Print(sb);
        return sb.ToString();
    }

    string NumberText()
    {
        if (isInteger) return integer.ToString(CultureInfo.InvariantCulture);
        if (double.IsNaN(number) || double.IsInfinity(number)) return "null";
        if (number == Math.Floor(number) && Math.Abs(number) < 1e15) return ((long)number).ToString(CultureInfo.InvariantCulture);
        return number.ToString("R", CultureInfo.InvariantCulture);
    }

    void Print(StringBuilder sb)
    {
        switch (type)
        {
            case Type.OBJECT:
                sb.Append('{');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0) sb.Append(',');
                    sb.Append(JsonConvert.ToString(keys[k])).Append(':');
                    list[k].Print(sb);
                }
                sb.Append('}');
                break;
            case Type.ARRAY:
                sb.Append('[');
                for (int k = 0; k < list.Count; k++)
                {
                    if (k > 0) sb.Append(',');
                    list[k].Print(sb);
                }
                sb.Append(']');
                break;
            case Type.STRING: sb.Append(JsonConvert.ToString(text)); break;
            case Type.NUMBER: sb.Append(NumberText()); break;
            case Type.BOOL: sb.Append(boolean ? "true" : "false"); break;
            default: sb.Append("null"); break;
        }
    }
}
