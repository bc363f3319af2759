/*
 * Concrete dictionary over SerializableDictionaryBase that keeps each value inside a TValueStorage
 * wrapper and reads and writes it through the wrapper's value field.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Runtime.Serialization;

[Serializable]
public class SerializableDictionary<TKey, TValue, TValueStorage> : SerializableDictionaryBase<TKey, TValue, TValueStorage>
    where TValueStorage : StorageEntry<TValue>, new()
{
    public SerializableDictionary() : base() { }
    public SerializableDictionary(IDictionary<TKey, TValue> dict) : base(dict) { }
    protected SerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }

    protected override TValue GetValueAt(TValueStorage[] storage, int index) { return storage[index].value; }

    protected override void SetValueAt(TValueStorage[] storage, int index, TValue value) {
        // Each write creates a fresh wrapper, allowed by the new() constraint, so whatever wrapper
        // was at that index is replaced rather than changed.
        storage[index] = new TValueStorage();
        storage[index].value = value;
    }
}
