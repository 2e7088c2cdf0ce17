/*
 * Key-value pair Unity can serialize through the properties' backing fields, so inspector lists of
 * pairs work as lookup tables.
 */
using System;
using UnityEngine;

[Serializable]
public class SerializedPair<TKey, TValue>
{
    [field: SerializeField] public TKey Key { get; private set; }
    [field: SerializeField] public TValue Value { get; private set; }

    public override string ToString()
    {
        return $"Key: {Key}, Value: {Value}";
    }
}
