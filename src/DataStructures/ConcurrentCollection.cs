using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace QUADATO.Harness.Common.DataStructures
{
    /// <summary>
    /// A thread safe collection of items with an implicite return of the collection as an enumerable.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ConcurrentCollection<T> : IEnumerable<T>
    {
        private readonly List<T> _list;
        private readonly List<T> _removedList;
        private readonly ManualResetEvent _collectionNotEmpty;

        /// <summary>
        /// Creates a new instance of a thread-safe collection.
        /// </summary>
        public ConcurrentCollection()
        {
            _list = new List<T>();
            _removedList = new List<T>();
            _collectionNotEmpty = new ManualResetEvent(false);
        }

        /// <summary>
        /// Adds an item to the collection.
        /// </summary>
        /// <param name="item"></param>
        public void Add(T item)
        {
            lock (_list)
            {
                _list.Add(item);
                UpdateCollectionEmptyState();
            }
        }

        /// <summary>
        /// Removes an item from the collection.
        /// </summary>
        /// <param name="item"></param>
        public void Remove(T item)
        {
            // Removal is only queued here and takes effect at the next enumeration, so Remove does
            // not wait for the list lock held during an exclusive walk.
            lock (_removedList)
            {
                _removedList.Add(item);
            }
        }

        /// <summary>
        /// Remove all items from the collection.
        /// </summary>
        public void Clear()
        {
            lock (_list)
            {
                _list.Clear();
                UpdateCollectionEmptyState();
            }
        }

        /// <summary>
        /// Update the collection's empty state which is used to
        /// notify threads that the collection can be processed.
        /// </summary>
        private void UpdateCollectionEmptyState()
        {
            // The event stays set while items exist, so waiting enumerators pass through without
            // blocking; an empty list resets it.
            if (_list.Count == 0)
            {
                _collectionNotEmpty.Reset();
            }
            else
            {
                _collectionNotEmpty.Set();
            }
        }

        /// <summary>
        /// Removes elements that have been removed since the last update.
        /// </summary>
        private void CleanupRemoved()
        {
            lock (_removedList)
            {
                if (_removedList.Count > 0)
                {
                    foreach (var element in _removedList)
                    {
                        _list.Remove(element);
                    }
                    _removedList.Clear();
                }
                UpdateCollectionEmptyState();
            }
        }

        /// <summary>
        /// Returns an enumerable which includes a lock on the underlying list.
        /// </summary>
        /// <param name="cancellationToken">Cancels the enumerator.</param>
        /// <param name="waitForNonEmpty">If set to true the method
        /// will wait until the collection is no longer empty.</param>
        public IEnumerable<T> GetExclusiveEnumerable(CancellationToken cancellationToken,
            bool waitForNonEmpty = false)
        {
            if (waitForNonEmpty)
            {
                while (true)
                {
                    _collectionNotEmpty.WaitOne();
                    // The list lock is taken after the wait, so another thread may have emptied
                    // the list in between; the count is rechecked under the lock and the wait
                    // repeats if it is zero.
                    Monitor.Enter(_list);
                    if (_list.Count > 0)
                    {
                        break;
                    }
                    // Release before waiting again, otherwise Add could never take the lock to
                    // signal the event.
                    Monitor.Exit(_list);
                }
            }
            else
            {
                Monitor.Enter(_list);
            }

            // The lock is held across every yield and released when the enumeration ends or is
            // disposed, for example by a break out of a foreach, so callers must finish or dispose
            // it on the same thread that started it; Add and Clear block until then.
            try
            {
                // Pending removals are applied while the list lock is held, so the walk never sees
                // an item already passed to Remove.
                CleanupRemoved();
                foreach (var item in _list)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                    yield return item;
                }

                CleanupRemoved();
            }
            finally
            {
                Monitor.Exit(_list);
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (_list)
            {
                CleanupRemoved();
                // Enumeration runs over a copy, so Add and Remove may happen while a caller walks
                // this snapshot.
                T[] array = new T[_list.Count];
                _list.CopyTo(array);
                return ((IEnumerable<T>)array).GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
