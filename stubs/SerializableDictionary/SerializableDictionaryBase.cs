// Stand-in for the base classes of the "Serializable Dictionary" asset that src/SerializableDictionary.cs builds on.
// Own code written from that caller: a Dictionary that can copy itself to key and value arrays (the form Unity
// serializes) and back, the values kept in storage entries that the subclass reads and writes.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>A holder for one value in the serialized value array.</summary>
[Serializable]
public class StorageEntry<T>
{
    public T value;
}

[Serializable]
public abstract class SerializableDictionaryBase<TKey, TValue, TValueStorage> : Dictionary<TKey, TValue>
{
    TKey[] m_keys;
    TValueStorage[] m_values;

    protected SerializableDictionaryBase() { }

    protected SerializableDictionaryBase(IDictionary<TKey, TValue> dict) : base(dict) { }

#pragma warning disable SYSLIB0051 // the caller's constructor passes binary-serialization state on
    protected SerializableDictionaryBase(SerializationInfo info, StreamingContext context) : base(info, context) { }
#pragma warning restore SYSLIB0051

    protected abstract TValue GetValueAt(TValueStorage[] storage, int index);
    protected abstract void SetValueAt(TValueStorage[] storage, int index, TValue value);

    /// <summary>Copies the entries into the key and value arrays.</summary>
    public void OnBeforeSerialize()
    {
        m_keys = new TKey[Count];
        m_values = new TValueStorage[Count];
        var i = 0;
        foreach (var pair in this)
        {
            m_keys[i] = pair.Key;
            SetValueAt(m_values, i++, pair.Value);
        }
    }

    /// <summary>Rebuilds the entries from the key and value arrays.</summary>
    public void OnAfterDeserialize()
    {
        if (m_keys == null || m_values == null || m_keys.Length != m_values.Length)
            return;
        Clear();
        for (var i = 0; i < m_keys.Length; i++)
            this[m_keys[i]] = GetValueAt(m_values, i);
        m_keys = null;
        m_values = null;
    }
}
