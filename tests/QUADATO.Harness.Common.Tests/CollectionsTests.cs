/*
 * Tests for the data structures and collection extensions. They cover appendable enumerators that
 * pick up items added during a walk, MultiMap with several values per key, and SimpleCache, where
 * the first value added wins. They also cover ConcurrentCollection, ConcurrentDictionaryTree with
 * default and custom child equality, and the Pair conversions. Drain steps an enumerator by hand,
 * so a callback can change the collection between MoveNext calls. The second test checks that
 * breaking out of an exclusive walk frees the collection for another thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QUADATO.Harness.Common.DataStructures;
using QUADATO.Harness.Common.Extensions;
using Xunit;

namespace QUADATO.Harness.Common.Tests
{
    public class CollectionsTests
    {
        /// <summary>
        /// Records each item before handing it to onItem. An item added by onItem appears in the
        /// result only if the enumerator goes on to reach it.
        /// </summary>
        private static List<T> Drain<T>(IEnumerator<T> enumerator, Action<T> onItem)
        {
            var seen = new List<T>();
            while (enumerator.MoveNext())
            {
                seen.Add(enumerator.Current);
                onItem(enumerator.Current);
            }
            return seen;
        }

        [Fact]
        public void Collections_KeepTheirRules()
        {
            var list = new List<int> { 1, 2 };
            // An item equal to the current count appends the next number: 2 adds 3, 3 adds 4, and
            // 4 stops the appending, giving 1 to 4.
            Assert.Equal(new[] { 1, 2, 3, 4 }, Drain(list.GetAppendableEnumerator(), i => { if (i < 4 && i == list.Count) list.Add(i + 1); }));
            var linked = new LinkedList<int>(new[] { 1 });
            Assert.Equal(new[] { 1, 2, 3 }, Drain(linked.GetAppendableEnumerator(), i => { if (i < 3) linked.AddLast(i + 1); }));

            var map = new MultiMap<string, int> { { "a", 1 }, { "a", 2 }, { "b", 3 } };
            Assert.Equal(3, map.Count);
            Assert.Equal(new[] { 1, 2 }, map["a", v => true]);
            // A key with a value already stored under it throws on Add, while a new value under an
            // existing key was accepted above.
            Assert.Throws<ArgumentException>(() => map.Add("a", 1));
            Assert.True(map.Remove(new KeyValuePair<string, int>("a", 1)));
            // With one value left under "a", the single-key indexer returns it. An unknown key
            // throws rather than yielding a default.
            Assert.Equal(2, map["a"]);
            Assert.False(map.TryGetValue("unknown", out _));
            Assert.Throws<ArgumentException>(() => map["unknown"]);

            var cache = new SimpleCache<string, string>();
            var kept = "kept";
            Assert.Same(kept, cache.TryAdd("k", kept));
            // TryAdd is expected to keep the first value for a key and to return that value when
            // the key is already present.
            Assert.Same(kept, cache.TryAdd("k", "other"));
            Assert.Same(kept, cache["k"]);

            var bag = new ConcurrentCollection<int>();
            bag.Add(1);
            bag.Add(2);
            bag.Remove(1);
            Assert.Equal(new[] { 2 }, bag.ToArray());

            var root = new ConcurrentDictionaryTree<string>("root");
            var child = new ConcurrentDictionaryTree<string>("child");
            Assert.True(root.TryAddChild(child));
            Assert.False(root.TryAddChild(child));
            Assert.Same(child, Assert.Single(root));
            // Children here are equal by Data, so a new tree holding "child" is expected to map to
            // the child already added.
            var byData = new ConcurrentDictionaryTree<string>("root", Comparers.EqualityFactory.Create<ConcurrentDictionaryTree<string>>((a, b) => a.Data == b.Data, t => t.Data.GetHashCode()));
            Assert.True(byData.TryAddChild(child));
            Assert.Same(child, byData.GetOrAddChild(new ConcurrentDictionaryTree<string>("child")));

            Pair<int, string> pair = Tuple.Create(1, "one");
            Assert.Equal(new Pair<int, string>(1, "one"), pair);
            Assert.Equal(new KeyValuePair<int, string>(1, "one"), (KeyValuePair<int, string>)pair);
        }

        [Fact]
        public void ConcurrentCollection_LeavingAnExclusiveWalkEarly_ReleasesTheLock()
        {
            var collection = new ConcurrentCollection<int>();
            collection.Add(1);
            collection.Add(2);
            // Breaking out disposes the enumerator. The adder thread finishing within five seconds
            // is expected only if the exclusive lock was released.
            foreach (var item in collection.GetExclusiveEnumerable(CancellationToken.None))
            {
                break;
            }
            var adder = new Thread(() => collection.Add(3)) { IsBackground = true };
            adder.Start();
            Assert.True(adder.Join(TimeSpan.FromSeconds(5)));
            Assert.Equal(new[] { 1, 2, 3 }, collection.ToArray());
        }
    }
}
