/*
 * Abstract holder whose nested protected HashSet subclass adds the serialization constructor
 * needed by ISerializable subclasses. That constructor passes deserialization state straight to
 * the base set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

public abstract class CollectionHolder
{
    /// <summary>
    /// Empty abstract base with only a protected constructor, so only derived types can create
    /// instances.
    /// </summary>
    public abstract class HolderBase
    {
        protected HolderBase() { }
    }

    //_____________________________
    #region Protected classes
    protected class HashSet<TValue> : System.Collections.Generic.HashSet<TValue>
    {
        public HashSet() { }
        // Unity doesn't call this, but it's required for ISerializable subclasses:
        public HashSet(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    #endregion
}
