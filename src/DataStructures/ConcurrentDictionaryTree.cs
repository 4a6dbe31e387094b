using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Common.DataStructures
{
    public class ConcurrentDictionaryTree<TData> : IEnumerable<ConcurrentDictionaryTree<TData>>
    {
        /// <summary>
        /// The dictionary is used as a thread-safe set; each value is the node stored as its key.
        /// </summary>
        private readonly ConcurrentDictionary<ConcurrentDictionaryTree<TData>, object> children;

        public ConcurrentDictionaryTree(TData data)
            : this(data, EqualityComparer<ConcurrentDictionaryTree<TData>>.Default) { }

        public ConcurrentDictionaryTree(TData data,
            IEqualityComparer<ConcurrentDictionaryTree<TData>> equalityComparer)
            : this(data, equalityComparer, null) { }

        public ConcurrentDictionaryTree(TData data,
            IEqualityComparer<ConcurrentDictionaryTree<TData>> equalityComparer,
            IEnumerable<ConcurrentDictionaryTree<TData>> children)
        {
            this.Data = data;
            // Children are unique under the given comparer; ToDictionary throws on duplicates in
            // the initial children.
            this.children = new ConcurrentDictionary<ConcurrentDictionaryTree<TData>, object>(
                (children ?? new ConcurrentDictionaryTree<TData>[0])
                    .ToDictionary(child => child, child => (object) child),
                equalityComparer);
        }

        public TData Data { get; private set; }

        public bool HasChild => children.Any();

        /// <summary>
        /// Expects <code value="child">child</code> to be the only reference target.
        /// I.e. attempts to add existing child will return false.
        /// </summary>
        /// <param name="child"></param>
        /// <returns></returns>
        public bool TryAddChild(ConcurrentDictionaryTree<TData> child)
        {
            return children.TryAdd(child, child);
        }

        /// <summary>
        /// Removes the child node from the references. Other children
        /// with the same value type will not be effected.
        /// </summary>
        /// <param name="child">The child to remove.</param>
        /// <returns></returns>
        public bool TryRemoveChild(ConcurrentDictionaryTree<TData> child)
        {
            return children.TryRemove(child, out var _);
        }
        
        public ConcurrentDictionaryTree<TData> GetOrAddChild(ConcurrentDictionaryTree<TData> child)
        {
            // A child equal to a stored one gives the stored node.
            return (ConcurrentDictionaryTree<TData>) children.GetOrAdd(child, child);
        }

        public IEnumerator<ConcurrentDictionaryTree<TData>> GetEnumerator()
        {
            // Keys returns a snapshot, so enumeration is unaffected by concurrent adds or
            // removals.
            return children.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
