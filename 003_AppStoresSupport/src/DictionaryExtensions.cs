/*
 * Returns the value stored for a key, or the caller's fallback when the key is absent.
 */
using System.Collections.Generic;

public static class DictionaryExtensions
{
    public static V GetValueOrDefault<K,V>(this Dictionary<K, V> dict, K key, V defaultValue)
    {
        V retVal;
        if (dict.TryGetValue(key, out retVal)) return retVal;
        return defaultValue;
    }
}
