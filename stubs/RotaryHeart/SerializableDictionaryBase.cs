// Stand-in for RotaryHeart.Lib.SerializableDictionary.SerializableDictionaryBase (RotaryHeart's Serializable Dictionary asset).
using System;
using System.Collections.Generic;

namespace RotaryHeart.Lib.SerializableDictionary
{
    [Serializable]
    public class SerializableDictionaryBase<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
