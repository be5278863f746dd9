using System;
using System.Collections.Generic;

/// <summary>
/// Dictionary used for the API arguments (key -> value of the posted form).
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
    public SerializableDictionary() { }
    public SerializableDictionary(IDictionary<TKey, TValue> source) : base(source) { }
}
