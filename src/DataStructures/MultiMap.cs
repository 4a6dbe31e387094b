using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Extensions;

namespace QUADATO.Harness.Common.DataStructures
{
    /// <summary>
    /// Multimap class. This implementation is merely a composition over a Dictionary<TSource, List<TTarget>>.
    /// @see https://stackoverflow.com/questions/3908180/c-sharp-what-is-a-multidictionarytkey-tvalue-equivalent-are-there-any-peer-re
    /// </summary>
    /// <typeparam name="TSource"></typeparam>
    /// <typeparam name="TTarget"></typeparam>
    public class MultiMap<TSource, TTarget> : IDictionary<TSource, TTarget>
    {
        /// <summary>
        /// Underlying dictionary data structure. The list is constructed iteratively and
        /// its absence should always be handled gracefully.
        /// </summary>
        private readonly Dictionary<TSource, List<TTarget>> _dictionary = new Dictionary<TSource, List<TTarget>>();

        /// <summary>
        /// Constructs a MultiMap instance without elements.
        /// </summary>
        public MultiMap()
        {
        }

        /// <summary>
        /// Constructs a MultiMap instance initially filled with the key/value pairs.
        /// </summary>
        /// <param name="initializer"></param>
        public MultiMap(IEnumerable<KeyValuePair<TSource, TTarget>> initializer)
        {
            // Duplicate key/value pairs in the initializer throw through Add.
            initializer.ForEach(Add);
        }

        /// <summary>
        /// Property for accessing the core data structure, a list of key/value pairs.
        /// </summary>
        public IEnumerable<KeyValuePair<TSource, TTarget>> Expansion
        {
            get { return _dictionary.SelectMany(ExpandMapping); }
        }

        /// <summary>
        /// Get a list of all mappings for given key (by equality), which match the
        /// given predicate. The predicate is applied to the value of each mapping only.
        ///
        /// Note that this indexer might return an empty list, hence the entire list of all
        /// TTarget objects should be checked for occurrence--not merely for existence--of the key.
        /// </summary>
        /// <param name="key">Key to look for. Entries matching (by equality)
        /// are included in the returned collection.</param>
        /// <param name="predicate">Function taking a mapping's value and returning a bool, if
        /// the particular mapping should be included in the return value or not.</param>
        /// <returns></returns>
        public IEnumerable<TTarget> this[TSource key, Func<TTarget, bool> predicate]
        {
            get
            {
                // This walks every mapping of every key rather than doing a dictionary lookup, so
                // cost grows with the total number of mappings.
                return Expansion.Where(kvp => kvp.Key.Equals(key)).Select(kvp => kvp.Value).Where(predicate);
            }
        }

        /// <summary>
        /// Convert a key-list mapping to a list of the corresponding key-value pairs.
        /// </summary>
        /// <param name="mapping"></param>
        /// <returns></returns>
        private static IEnumerable<KeyValuePair<TSource, TTarget>> ExpandMapping(
            KeyValuePair<TSource, List<TTarget>> mapping)
        {
            return mapping.Value.Select(v => new KeyValuePair<TSource, TTarget>(mapping.Key, v));
        }

        public IEnumerator<KeyValuePair<TSource, TTarget>> GetEnumerator()
        {
            return Expansion.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(KeyValuePair<TSource, TTarget> item)
        {
            Add(item.Key, item.Value);
        }

        public void Clear()
        {
            _dictionary.Clear();
        }

        public bool Contains(KeyValuePair<TSource, TTarget> item)
        {
            var valueList = _dictionary.TryGet(item.Key);
            // A missing key yields a null list, which converts to false.
            return (valueList?.Contains(item.Value)).ToBool();
        }

        public void CopyTo(KeyValuePair<TSource, TTarget>[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException();
            }

            // For example, an array of length 10 with arrayIndex 7 leaves 3 slots; four mappings
            // throw.
            int availableLength = array.Length - arrayIndex;
            var elements = Expansion.ToArray();

            if (availableLength < elements.Length)
            {
                throw new ArgumentException("Available length is {0}, but needs to be {1} at least."
                        .FormatMe(availableLength, elements.Length)
                );
            }

            for (int i = 0; i < elements.Length; i++)
            {
                array[i + arrayIndex] = elements[i];
            }
        }

        public bool Remove(KeyValuePair<TSource, TTarget> item)
        {
            var valueList = _dictionary.TryGet(item.Key);
            // Removing the last value leaves the key with an empty list, so ContainsKey still
            // returns true for it.
            return (valueList?.Remove(item.Value)).ToBool();
        }

        /// <summary>
        /// Counts individual key/value mappings, not keys, and enumerates them all on every call.
        /// </summary>
        public int Count => Expansion.Count();

        public bool IsReadOnly => false;

        public bool ContainsKey(TSource key)
        {
            return _dictionary.ContainsKey(key);
        }

        public void Add(TSource key, TTarget value)
        {
            // A key holds each value at most once; adding the same pair again throws rather than
            // being ignored.
            var valueList = _dictionary.TryGet(key);
            if (valueList == null)
            {
                _dictionary.Add(key, new List<TTarget> { value });
            }
            else if (!valueList.Contains(value))
            {
                valueList.Add(value);
            }
            else
            {
                throw new ArgumentException("A mapping of the source to the target already exists!");
            }
        }

        public bool Remove(TSource key)
        {
            return _dictionary.Remove(key);
        }

        public bool TryGetValue(TSource key, out TTarget value)
        {
            var valueList = _dictionary.TryGet(key);
            // Only the first value of the key is returned; a stored null or default value reports
            // false.
            value = valueList.EmptyIfNull().FirstOrDefault();
            return !EqualityComparer<TTarget>.Default.Equals(value, default(TTarget));
        }

        public TTarget this[TSource key]
        {
            get
            {
                if (TryGetValue(key, out var result))
                {
                    return result;
                }

                throw new ArgumentException("The specified key is not present in the multimap!");
            }
            // Setting appends another value instead of replacing, and throws if that exact value
            // is already mapped.
            set { Add(key, value); }
        }

        public ICollection<TSource> Keys => _dictionary.Keys;

        /// <summary>
        /// Returns a new list each call, so changes to it do not reach the map.
        /// </summary>
        public ICollection<TTarget> Values => Expansion.Select(kvp => kvp.Value).ToList();
    }
}
