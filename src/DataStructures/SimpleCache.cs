using System;
using System.Linq;
using System.Collections.Generic;
using QUADATO.Harness.Common.Threading.Collections;
using QUADATO.Harness.Common.Extensions;

namespace QUADATO.Harness.Common.DataStructures {
    /// <summary>
    /// Cache, that stores values for a given key as weak reference. 
    /// 
    /// The cache is an ThreadingLock therefore all of its methods are thread-safe.
    /// </summary>
    /// <typeparam name="TKey">The key type</typeparam>
    /// <typeparam name="TValue">The value type</typeparam>
    public class SimpleCache<TKey, TValue> : ThreadingLock where TValue : class
    {
        /// <summary>
        /// dictionary for storing value of the object with the given key.
        /// </summary>
        protected IDictionary<TKey, WeakReference> innerDict;
      
        /// <summary>
        /// default constructor.
        /// </summary>
        public SimpleCache()
        {
            innerDict = new Dictionary<TKey, WeakReference>();
        }

        /// <summary>
        /// constructor with initializing size.
        /// </summary>
        /// <param name="capacity"></param>
        public SimpleCache(int capacity)
        {
            innerDict = new Dictionary<TKey, WeakReference>(capacity);
        }

        /// <summary>
        /// constructor with custom equality comparer.
        /// </summary>
        /// <param name="equalityComparer"></param>
        public SimpleCache(IEqualityComparer<TKey> equalityComparer)
        {
            innerDict = new Dictionary<TKey, WeakReference>(equalityComparer);
        }

        /// <summary>
        /// copy constructor.
        /// </summary>
        /// <param name="cache"></param>
        public SimpleCache(SimpleCache<TKey, TValue> cache)
        {
            cache.Locker.EnterReadLock();
            try
            {
                innerDict = new Dictionary<TKey, WeakReference>(cache.innerDict);
            }
            finally{ 
                cache.Locker.ExitReadLock();
            }
        }

        /// <summary>
        /// constructor with initial size and custom equality comparer.
        /// </summary>
        /// <param name="capacity"></param>
        /// <param name="equalityComparer"></param>
        public SimpleCache(int capacity, IEqualityComparer<TKey> equalityComparer)
        {
            innerDict = new Dictionary<TKey, WeakReference>(capacity, equalityComparer);
        }

        /// <summary>
        /// copy constructor.
        /// </summary>
        /// <param name="cache"></param>
        /// <param name="equalityComparer"></param>
        public SimpleCache(SimpleCache<TKey, TValue> cache, IEqualityComparer<TKey> equalityComparer)
        {
            cache.Locker.EnterReadLock();
            try
            {
                innerDict = new Dictionary<TKey, WeakReference>(cache.innerDict, equalityComparer);
            }
            finally
            {
                cache.Locker.ExitReadLock();
            }
        }

        /// <summary>
        /// adds the object to the cache only if the given key does not exists and returns the
        /// value for the key.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public TValue TryAdd(TKey key, TValue value)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            // The upgradeable read lock lets the lookup and the later write through the indexer
            // happen without another writer slipping in between; only one thread may hold it at a
            // time.
            locker.EnterUpgradeableReadLock();
            try
            {
                TValue existingValue = GetValue(key);
                // A live value wins over the new one, so an existing entry is never replaced.
                if (existingValue != null) { return existingValue; }
                // A null value here goes through Remove instead of being stored.
                this[key] = value;
                return value;
            }
            finally
            {
                locker.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// add `pairs` to the cache. Only not existing keys will be added.
        /// </summary>
        /// <param name="pairs"></param>
        public void TryAddRange(IEnumerable<KeyValuePair<TKey, TValue>> pairs)
        {
            pairs.ThrowIfNullOrNullElements("pairs");
            // Null keys are rejected before any lock is taken, so a bad pair leaves the cache
            // unchanged.
            if (pairs.Any(pair => pair.Key == null))
            {
                throw new ArgumentException("Incorrect KeyValuePair item.", new ArgumentNullException("Key"));
            }
            locker.EnterUpgradeableReadLock();
            try
            {
                // This filter is lazy: it is evaluated once by Any and again in the loop, both
                // under the same lock, so both passes see the same keys. A duplicate key inside
                // pairs is set more than once, and the last value wins.
                var pairsToAdd = pairs.Where(pair => !innerDict.ContainsKey(pair.Key));
                if (!pairsToAdd.Any())
                {
                    return;
                }
                // The write lock is taken while the upgradeable lock is held, which is the only
                // upgrade path that ReaderWriterLockSlim-style locks allow.
                locker.EnterWriteLock();
                try
                {
                    foreach (var pair in pairsToAdd)
                    {
                        SetValue(pair.Key, pair.Value);
                    }
                }
                finally
                {
                    locker.ExitWriteLock();
                }
            }
            finally
            {
                locker.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Removes the given key and its associated value from the Cache. 
        /// Return false, if the key is not presented.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Remove(TKey key)
        {
            locker.EnterUpgradeableReadLock();
            try
            {
                // RemoveExisting takes the write lock itself, so the existence check and the
                // removal stay atomic under the held upgradeable lock.
                return innerDict.ContainsKey(key) ? RemoveExisting(key) : false;
            }
            finally
            {
                locker.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// removes the key, which has to be presented in the cache.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        protected bool RemoveExisting(TKey key)
        {
            locker.EnterWriteLock();
            try
            {
                // OnRemove receives the stored target, as from Clear; it is null if already
                // collected.
                OnRemove(key, (TValue)innerDict[key].Target);
                return innerDict.Remove(key);
            }
            finally
            {
                locker.ExitWriteLock();
            }
        }

        /// <summary>
        /// the method is called each time, an item is removed from the cache.
        /// This could be due to a Remove or Clear call.
        /// The method is not called from the Constructor of the cache.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        protected virtual void OnRemove(TKey key, TValue value)
        {
        }

        /// <summary>
        /// the method is called each time a new item is added to the cache with SetValue(TKey key, TValue value);
        /// The method is not called from the constructor of the cache.
        /// </summary>
        /// <param name="value"></param>
        protected virtual void OnAdd(TValue value)
        {
        }

        /// <summary>
        /// this is the indexer, which provides access to the values in the cache. When the
        /// value is null, it is identical to using Remove(TKey key).
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public TValue this[TKey key]
        {
            get
            {
                // GetValue only reads, so a shared read lock is enough and several readers may run
                // in parallel.
                locker.EnterReadLock();
                try
                {
                    // calls GetValue instead of directly get the value for inheritance reason
                    return GetValue(key);
                }
                finally
                {
                    locker.ExitReadLock();
                }
            }
            set
            {
                // calls SetValue directly for performance reason if the value is null, Remove(TKey key) 
                //is identical.
                if(value != null){
                    locker.EnterWriteLock();
                    try
                    {
                        SetValue(key, value);
                    }
                    finally
                    {
                        locker.ExitWriteLock();
                    }
                } else {
                    Remove(key);
                }
            }
        }

        /// <summary>
        /// retrieve the given value from the cache. Because the value is stored as weak reference,
        /// the value could not be available. In this case null is returned.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        protected virtual TValue GetValue(TKey key)
        {
            // A key that is present but whose target was collected also yields null, so callers
            // cannot tell "missing" from "collected".
            if (!innerDict.ContainsKey(key)) { return default(TValue); }
            return (TValue)innerDict[key].Target;
        }

        /// <summary>
        /// stores the given value as weak reference for the given key.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        protected void SetValue(TKey key, TValue value)
        {
            // Replacing the entry drops the old WeakReference; OnAdd runs while the caller's write
            // lock is held.
            innerDict[key] = new WeakReference(value);
            OnAdd(value);
        }

        /// <summary>
        /// returns the number of the elements in the cache.
        /// It could be the number of items stored incl. some items, which were already collected
        /// by the GC, or only the items, which are still available.
        /// 
        /// For more exact number use GetSnapshotAndCollect().Count followed by a GetSnapshot().Count.
        /// </summary>
        public int Count
        {
            // Read without a lock, and it counts collected entries too until ClearCollected or
            // GetSnapshotAndCollect removes them.
            get { return innerDict.Count; }
        }

        /// <summary>
        /// deletes all entries in the cache.
        /// </summary>
        public void Clear()
        {
            locker.EnterUpgradeableReadLock();
            try
            {
                // The early return avoids taking the write lock, and calling OnRemove, when there
                // is nothing to clear.
                if (innerDict.Count == 0) { return; }
                locker.EnterWriteLock();
                try
                {
                    foreach (KeyValuePair<TKey, WeakReference> item in innerDict)
                    {
                        // Each OnRemove runs before the dictionary is emptied, so overrides can
                        // still look at the entries.
                        OnRemove(item.Key, (TValue)item.Value.Target);
                    }
                    innerDict.Clear();
                }
                finally
                {
                    locker.ExitWriteLock();
                }
            } finally
            {
                locker.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// try to retrieve all values for the given keys. The method retrieve all available values
        /// and set the missing keys to missingKeys result parameter.
        /// </summary>
        /// <param name="keys"></param>
        /// <param name="values"></param>
        /// <param name="missingKeys"></param>
        /// <returns></returns>
        public bool TryGetValues(IEnumerable<TKey> keys, out List<TValue> values, out List<TKey> missingKeys)
        {
            values = new List<TValue>();
            missingKeys = new List<TKey>();
            // Null or empty keys count as success, with two empty lists.
            if(keys == null || !keys.Any()){ return true;}
            locker.EnterReadLock();
            try
            {
                foreach (var key in keys)
                {
                    var value = GetValue(key);
                    if (value != null)
                    {
                        values.Add(value);
                    } else
                    {
                        missingKeys.Add(key);
                    }
                }
            }
            finally
            {
                locker.ExitReadLock();
            }
            // True only when every key had a live value; values then holds one entry per key, in
            // key order.
            return missingKeys.Count == 0;
        }

        /// <summary>
        /// try to retrieve all given values from the cache for the given keys. In case a value
        /// for the given key is not available, the given value will be set. It returns the set
        /// of the available values for the given keys. The order in the returns set is identical
        /// to the order in the given entries.
        /// </summary>
        /// <param name="entries"></param>
        /// <returns></returns>
        public TValue[] GetOrAdd(IEnumerable<KeyValuePair<TKey, TValue>> entries)
        {
            // Null or empty input returns an empty array without touching the lock.
            if(entries == null || !entries.Any()){ return new TValue[]{}; }
            // Enter the Upgradeable Read Lock in order to write values for the missing entries
            locker.EnterUpgradeableReadLock();
            try
            {
                // The input is copied once so it is enumerated only one time, and the indices stay
                // stable between the read and write passes.
                KeyValuePair<TKey, TValue>[] arrayEntries = entries.ToArray();
                TValue[] results = new TValue[arrayEntries.Length];
                List<int> indicesWithoutValue = new List<int>();
                // read all vallues, which are already available
                for (int i = 0; i < arrayEntries.Length; i++)
                {
                    TValue value = GetValue(arrayEntries[i].Key);
                    if (value != null)
                    {
                        results[i] = value;
                    } else
                    {
                        indicesWithoutValue.Add(i);
                    }
                }
                // if all available or there are missing values, which has to be set
                if (indicesWithoutValue.Count > 0)
                {
                    // enter the write mode
                    locker.EnterWriteLock();
                    try
                    {
                        foreach (var index in indicesWithoutValue)
                        {
                            var entry = arrayEntries[index];
                            SetValue(entry.Key, entry.Value);
                            // A null entry value is stored as a WeakReference to null and returned
                            // as null; it does not remove the key as the indexer does.
                            results[index] = entry.Value;
                        }
                    }
                    finally
                    {
                        locker.ExitWriteLock();
                    }
                }
                return results;
            }
            finally
            {
                locker.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Drops entries whose targets were collected. Keys are copied with ToList because
        /// RemoveExisting changes the dictionary during the loop.
        /// </summary>
        public void ClearCollected()
        {
            locker.EnterUpgradeableReadLock();
            try
            {
                foreach(TKey key in this.innerDict.Keys.ToList())
                {
                    var weakRef = this.innerDict[key];
                    if (!weakRef.IsAlive)
                    {
                        RemoveExisting(key);
                    }
                }
            }finally
            {
                locker.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// returns the snapshot of all available items.  The method does not modify the cache, it only 
        /// skips entries, which already got collected by the GC.
        /// </summary>
        /// <returns></returns>
        public Dictionary<TKey, TValue> GetSnapshot()
        {
            var dictionary = new Dictionary<TKey, TValue>();
            locker.EnterReadLock();
            try
            {
                // Keys are copied so the loop reads a fixed set; the value is read once into a
                // local so a collection between the check and the Add cannot put a null in the
                // result.
                foreach (TKey key in this.innerDict.Keys.ToList())
                {
                    var value = (TValue)(this.innerDict[key]).Target;
                    if (value != null)
                    {
                        dictionary.Add(key, value);
                    }
                }
            }finally
            {
                locker.ExitReadLock();
            }
            return dictionary;
        }

        /// <summary>
        /// returns the snapshot of all available items.  The method does modify the cache, because it
        /// removes all items, which already got collected. 
        /// </summary>
        /// <returns></returns>
        public Dictionary<TKey, TValue> GetSnapshotAndCollect()
        {
            var dictionary = new Dictionary<TKey, TValue>();
            locker.EnterUpgradeableReadLock();
            try
            {
                foreach (TKey key in this.innerDict.Keys.ToList())
                {
                    var value = (TValue)(this.innerDict[key]).Target;
                    if (value == null)
                    {
                        // Removal happens under the upgradeable lock through RemoveExisting, which
                        // takes the write lock for each key.
                        RemoveExisting(key);
                    }
                    else
                    {
                        dictionary.Add(key, value);
                    }
                }
            }finally
            {
                locker.ExitUpgradeableReadLock();
            }
            return dictionary;
        }
    }
}
