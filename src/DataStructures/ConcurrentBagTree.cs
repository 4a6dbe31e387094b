/*
 * Keeps a value in Data and an unordered bag of child nodes that several threads can add to at
 * once, so nodes link into a tree. The children are exposed only by enumerating the node.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Common.DataStructures
{
    public class ConcurrentBagTree<TData> : IEnumerable<ConcurrentBagTree<TData>>
    {
        private readonly ConcurrentBag<ConcurrentBagTree<TData>> children;

        public ConcurrentBagTree(TData data)
            : this(data, null) { }

        public ConcurrentBagTree(TData data, IEnumerable<ConcurrentBagTree<TData>> children)
        {
            this.Data = data;
            // A null children argument gives an empty bag. Otherwise the given nodes are copied
            // into the bag, and duplicates are kept.
            this.children = new ConcurrentBag<ConcurrentBagTree<TData>>(children ?? new ConcurrentBagTree<TData>[0]);
        }

        public TData Data { get; private set; }

        public bool HasChild => children.Any();

        public void AddChild(ConcurrentBagTree<TData> child)
        {
            children.Add(child);
        }

        public IEnumerator<ConcurrentBagTree<TData>> GetEnumerator()
        {
            // The ConcurrentBag enumerator works on a snapshot, so children added during
            // enumeration are not seen.
            return children.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
