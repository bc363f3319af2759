// Replaces the SmartFox client API's room and user variables.
using System;
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Variables
{
    /// <summary>
    /// Unlike the Variable of the SmartFox client API, this stub's interface has no GetDoubleValue,
    /// so a double value has no public typed getter here.
    /// </summary>
    public interface Variable
    {
        string Name { get; }
        bool GetBoolValue();
        int GetIntValue();
        string GetStringValue();
        ISFSObject GetSFSObjectValue();
    }

    public interface UserVariable : Variable { }

    public interface RoomVariable : Variable { }

    // Values are null, bool, int, double, string, ISFSObject or ISFSArray; GetBool/Int/StringValue on another type throw InvalidCastException.
    public abstract class BaseVariable : Variable
    {
        protected BaseVariable(string name, object val)
        {
            if (!(val == null || val is bool || val is int || val is double || val is string || val is ISFSObject || val is ISFSArray))
                throw new ArgumentException("Unsupported variable type: " + val.GetType().Name + " (" + name + ")");
            Name = name;
            Value = val;
        }

        public string Name { get; }
        internal object Value { get; }

        public bool GetBoolValue() => (bool)Value;
        public int GetIntValue() => (int)Value;
        public string GetStringValue() => (string)Value;
        public ISFSObject GetSFSObjectValue() => Value as ISFSObject;
    }

    public class SFSUserVariable : BaseVariable, UserVariable
    {
        public SFSUserVariable(string name, object val) : base(name, val) { }
    }

    public class SFSRoomVariable : BaseVariable, RoomVariable
    {
        public SFSRoomVariable(string name, object val) : base(name, val) { }
        public bool IsPersistent { get; set; }
    }
}
