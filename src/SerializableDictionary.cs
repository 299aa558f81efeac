using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dictionary in a form Unity can serialize; the base of the Dict* and *DataCollection maps.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IDictionary, ISerializationCallbackReceiver
{
    // The form the engine serializes: keys and values as parallel lists.
    [SerializeField]
    private List<TKey> keys = new List<TKey>();
    [SerializeField]
    private List<TValue> values = new List<TValue>();

    /// <summary>
    /// The map itself as a plain dictionary, so changes through it are seen here.
    /// </summary>
    public Dictionary<TKey, TValue> AsDictionary
    {
        get { return this; }
    }

    // A JSON mapper fills the map through IDictionary with text keys and values, e.g. "3" and 5
    // for a DictInt_Int; both are converted to the map's types.
    void IDictionary.Add(object key, object value)
    {
        Add(ConvertTo<TKey>(key), ConvertTo<TValue>(value));
    }

    object IDictionary.this[object key]
    {
        get { return this[ConvertTo<TKey>(key)]; }
        set { this[ConvertTo<TKey>(key)] = ConvertTo<TValue>(value); }
    }

    public void OnBeforeSerialize()
    {
        keys = new List<TKey>(Keys);
        values = new List<TValue>(Values);
    }

    /// <summary>
    /// Rebuilds the map from the lists; a key without a value (a value type the engine can't
    /// serialize) is left out.
    /// </summary>
    public void OnAfterDeserialize()
    {
        Clear();
        for (int i = 0; i < keys.Count && i < values.Count; i++)
            this[keys[i]] = values[i];
    }

    private static T ConvertTo<T>(object value)
    {
        if (value == null)
            return default(T);
        if (value is T)
            return (T)value;
        return (T)Convert.ChangeType(value is IConvertible ? value : value.ToString(), typeof(T));
    }
}
