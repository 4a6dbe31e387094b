/*
 * Bulk-fill helpers for IDictionary, plus a null-tolerant lookup and a sorted copy. The AddRange
 * overloads and AddRangeSwitched use Add, so a duplicate key throws partway through and leaves the
 * earlier items in place. SetRange uses the indexer instead and overwrites. The params overload
 * passes its array on to the flat key/value overload.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace QUADATO.Harness.Common.Extensions
{
    public static class DictionaryExtensions
    {
        [DebuggerStepThrough]
        public static TValue TryGet<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key)
        {
            // Returns default(TValue) for a null dictionary or a missing key, so a stored default
            // value looks the same as an absent key.
            return dict != null && dict.TryGetValue(key, out TValue value) ? value : default(TValue);
        }

        [DebuggerStepThrough]
        public static void AddRange<K, T>(this IDictionary<K, T> dict, IEnumerable<KeyValuePair<K, T>> what)
        {
            foreach (KeyValuePair<K, T> item in what)
            {
                dict.Add(item.Key, item.Value);
            }
        }

        [DebuggerStepThrough]
        public static void AddRangeIfNotExists<K, T>(this IDictionary<K, T> dict, IEnumerable<KeyValuePair<K, T>> what)
        {
            // The filter is turned into a list before anything is added, so every key is checked
            // against the dictionary as it was before the call. Two items in 'what' that share a
            // new key both pass the filter, and the second Add throws.
            dict.AddRange(what.Where(kvp => !dict.ContainsKey(kvp.Key)).ToList());
        }

        /// <summary>
        /// Converts <see cref="IEnumerable{T}"/> to <see cref="IDictionary{K, T}"/> using lambda expression to get key from value.
        /// </summary>
        [DebuggerStepThrough]
        public static void AddRange<K, T>(this IDictionary<K, T> dict, IEnumerable<T> what, Func<T, K> keySelector)
        {
            foreach (T item in what)
            {
                // The key comes from the item, so two items that map to the same key make Add
                // throw.
                dict.Add(keySelector.Invoke(item), item);
            }
        }

        /// <summary>
        /// Converts sum of (key, value,...) elements into dictionary
        /// </summary>
        [DebuggerStepThrough]
        public static void AddRange<T>(this IDictionary<T, T> dict, params T[] what)
        {
            // The cast is needed. Without it, a T[] argument binds to this params overload again
            // and recurses forever.
            dict.AddRange((IEnumerable<T>)what);
        }

        /// <summary>
        /// Converts <see cref="IEnumerable{T}"/> to <see cref="IDictionary{TK, TV}"/> expecting first value as key first as value ( (key, value, key, value).
        /// </summary>
        [DebuggerStepThrough]
        public static void AddRange<T>(this IDictionary<T, T> dict, IEnumerable<T> what)
        {
            var seq = what.ToArray();
            // The sequence is read as alternating key and value. For example, {"a","1","b","2"}
            // adds a→1 and b→2, while five elements throw before anything is added.
            if (seq.Length % 2 != 0)
            {
                throw new ArgumentOutOfRangeException("Sum of values should be even ({0}) !".FormatMe(seq.Length), innerException: null);
            }
            for (int i = 0; i < seq.Length; i += 2)
            {
                dict.Add(seq[i], seq[i + 1]);
            }
        }

        [DebuggerStepThrough]
        public static void SetRange<K, T>(this IDictionary<K, T> dict, IEnumerable<KeyValuePair<K, T>> what)
        {
            foreach (KeyValuePair<K, T> item in what)
            {
                // The indexer replaces an existing value instead of throwing, so the last pair
                // with a given key wins.
                dict[item.Key] = item.Value;
            }
        }

        [DebuggerStepThrough]
        public static void AddRangeSwitched<K, T>(this IDictionary<K, T> dict, IEnumerable<KeyValuePair<T, K>> what)
        {
            foreach (KeyValuePair<T, K> pair in what)
            {
                // Each pair is reversed so its value becomes the key. Repeated values in 'what'
                // therefore throw on Add.
                dict.Add(pair.Value, pair.Key);
            }
        }

        [DebuggerStepThrough]
        public static SortedDictionary<TK, TD> ToSortedDictionary<TK, TD>(this IDictionary<TK, TD> dict)
        {
            // Copies the entries into a new SortedDictionary ordered by the default comparer of
            // TK.
            return new SortedDictionary<TK, TD>(dict);
        }
    }
}
