using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using QUADATO.Harness.Common.DataStructures;
using QUADATO.Harness.Common.Interfaces;
using QUADATO.Harness.Common.IoC;
using QUADATO.Harness.Common.Reflection;

namespace QUADATO.Harness.Common.Extensions
{
    /// <summary>
    /// Extension methods over sequences. Most iterator methods are lazy: their checks and side
    /// effects run on enumeration, not at call time.
    /// </summary>
    public static class EnumerableExtension {
    
        [DebuggerStepThrough]
        public static IEnumerable<IEnumerable<T>> CartesianProduct<T>(this IEnumerable<IEnumerable<T>> sequences) {

            IEnumerable<IEnumerable<T>> emptyProduct = new[] { Enumerable.Empty<T>() };
            // Starts from one empty tuple and extends every tuple with each item of the next
            // sequence. Example: {1,2} and {x,y} give [1,x], [1,y], [2,x], [2,y]. No sequences
            // give one empty tuple, and any empty sequence gives none. Evaluation is lazy, and
            // each inner sequence is enumerated once per partial tuple.
            return sequences.Aggregate(emptyProduct, (accumulator, sequence) =>
                accumulator.SelectMany(_ => sequence,
                                       (accumulatedSequence, item) => accumulatedSequence.Concat(new[] { item })));

        }

        /// <summary>
        /// Throws ArgumentException if collection is null or contain null element.
        /// </summary>
        [DebuggerStepThrough]
        public static void ThrowIfNullOrNullElements<T>(this IEnumerable<T> enumerable, string parameterName) {

            enumerable.ThrowIfNull(parameterName);
            ThrowIfNullElement(enumerable, parameterName);
        }

        /// <summary>
        /// Throws ArgumentException if any element of collection is null. Ignores is collection itself is null.
        /// </summary>
        [DebuggerStepThrough]
        public static void ThrowIfNullElement<T>(this IEnumerable<T> enumerable, string parameterName) {

            // A null collection passes here; the null case is left to ThrowIfNullOrNullElements.
            if (enumerable == null)
                return;

            // Any stops at the first null. Value-type elements never match.
            if (enumerable.Any(item => item == null))
                throw new ArgumentException("Input parameter cannot contain null element.", parameterName);
        }

        /// <summary>
        /// Returns enumerable as array. If <paramref name="enumerable"/> is null returns empty array
        /// </summary>
        [DebuggerStepThrough]
        public static T[] ToArraySafe<T>(this IEnumerable<T> enumerable) {

            if (enumerable == null)
                return new T[0];

            return enumerable.ToArray();
        }

        /// <summary>
        /// Returns the original enumerable or empty array for null input.
        /// </summary>
        [DebuggerStepThrough]
        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> enumerable)
            => enumerable ?? Enumerable.Empty<T>();

        public static IEnumerable<T> IfEmpty<T>(this IEnumerable<T> seq, IEnumerable<T> defSequence) {

            // An array is returned as is. Anything else is materialized once so it is not
            // enumerated twice. A null seq yields defSequence.
            var arr = (seq as T[]) ?? seq.EmptyIfNull().ToArray();
            if (arr.Length > 0)
                return arr;
            return defSequence;
        }

        /// <summary>
        /// Returns the original enumerable or empty array for null input.
        /// </summary>
        [DebuggerStepThrough]
        public static IEnumerable EmptyIfNull(this IEnumerable enumerable)
            => enumerable ?? new ArrayList();

        /// <summary>
        /// Filters null values from the original enumerable.
        /// </summary>
        [DebuggerStepThrough]
        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> enumerable) {
            if (enumerable == null)
                yield break;

            foreach (var i in enumerable)
                if (i != null)
                    yield return i;
        }

        /// <summary>
        /// Filters all values from the original enumerable which are no specified type.
        /// </summary>
        [DebuggerStepThrough]
        public static IEnumerable<LT> WhereNotOfType<LT>(this IEnumerable<LT> seq, Type ofType) {

            if (ofType == null)
                return seq;

            // Matches the exact type only, so instances of subclasses stay. A null element throws.
            return seq.Where(lt => lt.GetType() != ofType);
        }

        /// <summary>
        /// Filters all values from the original enumerable which are no specified type.
        /// </summary>
        [DebuggerStepThrough]
        public static IEnumerable<LT> WhereNotIsType<LT>(this IEnumerable<LT> seq, Type ofType) {

            if (ofType == null)
                return seq;

            // A null element throws, since IsInstanceOfType is false for null and GetType then
            // runs on it.
            return seq.Where(lt => !ofType.IsInstanceOfType(lt) && !(lt.GetType().GetInterfaces().Contains(ofType)));
        }

        /// <summary>
        /// Filters all values from the original enumerable which fulfil specified condition.
        /// </summary>
        [DebuggerStepThrough]
        public static IEnumerable<T> WhereNot<T>(this IEnumerable<T> seq, Predicate<T> pred)
            => seq.Where(i => !pred(i));

        /// <summary>
        /// Returns elements sorted by specified comparer.
        /// </summary>
        [DebuggerStepThrough]
        public static IEnumerable<T> OrderBy<T>(this IEnumerable<T> seq, IComparer<T> comparer)
               => seq.OrderBy(i => i, comparer);

        /// <summary>
        /// Returns elements sorted by their default comparer.
        /// </summary>
        [DebuggerStepThrough]
        public static IEnumerable<T> Order<T>(this IEnumerable<T> seq)
            => seq.OrderBy(i => i);

        /// <summary>
        /// Returns elements sorted by their default comparer.
        /// </summary>
        [DebuggerStepThrough]
        public static IEnumerable<T> OrderDescending<T>(this IEnumerable<T> seq)
            => seq.OrderByDescending(i => i);

        /// <summary>
        /// Joins two sequences by specified keys. Returned list represents full join of input sequences.
        /// </summary>
        /// <typeparam name="TA">Type of objects in the first sequence.</typeparam>
        /// <typeparam name="TB">Type of objects in the second sequence.</typeparam>
        /// <typeparam name="TK">Type of a key used for joining.</typeparam>
        /// <typeparam name="TR">Type of output projection.</typeparam>
        /// <param name="a">First input sequence.</param>
        /// <param name="b">Second input sequence.</param>
        /// <param name="selectKeyA">Function to select key for objects in the first sequence.</param>
        /// <param name="selectKeyB">Function to select key for objects in the second sequence.</param>
        /// <param name="projection">Function to project out put objects.</param>
        /// <param name="defaultA">Default object to be join with an object from b when there is no matching object in a.</param>
        /// <param name="defaultB">Default object to be join with an object from a when there is no matching object in b.</param>
        /// <returns>Returns full outer join of sequences a and b.</returns>
        [DebuggerStepThrough]
        public static IList<TR> FullOuterJoin<TA, TB, TK, TR>(
          this IEnumerable<TA> a,
          IEnumerable<TB> b,
          Func<TA, TK> selectKeyA,
          Func<TB, TK> selectKeyB,
          Func<TA, TB, TK, TR> projection,
          TA defaultA = default(TA),
          TB defaultB = default(TB)) {
            var alookup = a.ToLookup(selectKeyA);
            var blookup = b.ToLookup(selectKeyB);

            // The key set is the union of both sides, so keys present on only one side still
            // produce rows.
            var keys = new HashSet<TK>(alookup.Select(p => p.Key));
            keys.UnionWith(blookup.Select(p => p.Key));

            // A key with no match on one side pairs with defaultA or defaultB. A key repeated on
            // both sides gives every pairing: two a-rows and three b-rows with key 1 give six
            // results. Row order follows the HashSet and is not specified.
            var join = from key in keys

                       from xa in alookup[key].DefaultIfEmpty(defaultA)
                       let c = new { key, xa }

                       from xb in blookup[c.key].DefaultIfEmpty(defaultB)
                       let d = new { c.key, c.xa, xb }

                       select projection(d.xa, d.xb, d.key);

            // Materialized so that projection runs once per row.
            return join.ToList();
        }

        /// <summary>
        /// Returns index of the first founded item. Returns -1 if nothing found.
        /// </summary>
        [DebuggerStepThrough]
        public static int IndexOf<T>(this IEnumerable<T> seq, T item) {
            return seq.IndexOf(item, Singleton<ObjectReferenceComparer<T>>.Instance);
        }

        [DebuggerStepThrough]
        public static int IndexOf<T>(this IEnumerable<T> seq, T item, IEqualityComparer<T> comp) {

            if (seq == null || comp == null)
                return -1;

            // Tuple is a reference type, so FirstOrDefault returns null when nothing matches, and
            // the next line turns that into -1.
            var res = seq.Select((v, i) => new Tuple<T, int>(v, i)).FirstOrDefault(i => comp.Equals(item, i.Item1));

            return res?.Item2 ?? -1;
        }

        [DebuggerStepThrough]
        public static int IndexOf<T>(this IEnumerable<T> seq, int notFoundIndex, Predicate<T> condition) {

            var i = 0;
            foreach (var item in seq) {

                if (condition(item))
                    return i;

                i++;
            }
            return notFoundIndex;
        }

        /// <summary>
        /// Returns enumerable of elements cast/converted to specified type using simple (!is T1 || !is T2) matching.
        /// </summary>
        [DebuggerStepThrough]
        public static IEnumerable<T> OfTypes<T, T1, T2>(this IEnumerable data){
            IEnumerator e = data.GetEnumerator();
            while (e.MoveNext())
            {
                object o = e.Current;
                // Matching T1 or T2 does not guarantee T, and the cast throws InvalidCastException
                // for such items.
                if (o is T1 || o is T2)
                    yield return (T)o;
            }
        }

        /// <summary>
        /// Returns enumerable of elements cast/converted to the most derived type from derivedTypes parameter.
        /// </summary>
        public static IEnumerable<TBaseType> OfTypes<TBaseType>(
            this IEnumerable<TBaseType> instancesOfMoreDerivedTypes,
            IEnumerable<TypeComparer> derivedTypes)
            => instancesOfMoreDerivedTypes
                .EmptyIfNull()
                .WhereNotNull()
                .Where(inst => derivedTypes.Any(tc => tc.Match(inst.GetType())));

        /// <summary>
        /// Returns enumerable of elements cast/converted to the most derived type from derivedTypes parameter.
        /// </summary>
        public static IEnumerable<TBaseType> OfTypes<TBaseType>(
            this IEnumerable<TBaseType> data,
            params TypeComparer[] derivedTypes)
            => data.OfTypes(derivedTypes.AsEnumerable());


        [DebuggerStepThrough]
        public static IEnumerable<T> Replace<T>(this IEnumerable<T> seq, Dictionary<T, T> renum) {
            foreach (var i in seq) {
                // With renum null the items pass unchanged. With a dictionary, a null item throws
                // as a lookup key.
                if (renum != null && renum.TryGetValue(i, out var r))
                    yield return r;
                else
                    yield return i;
            }
        }

        /// <summary>
        /// Launches specified enumerable.
        /// </summary>
        [DebuggerStepThrough]
        public static void Run<T>(this IEnumerable<T> seq) {
            // Forces full enumeration so the side effects of a lazy chain run; the items are
            // discarded.
            foreach (var i in seq) {
                // do nothing - just pass there
            }
        }

        /// <summary>
        /// Returns a subset of the given enumerable. Specified numbers of element are skipped from the beginning and from the end.
        /// </summary>
        [DebuggerStepThrough]
        public static List<T> Skip<T>(this IEnumerable<T> seq, int fromBeginning, int fromEnd) {

            var list = (seq as List<T>) ?? seq.ToList();
            if (fromBeginning < 0)
                fromBeginning = 0;
            if (fromEnd < 0)
                fromEnd = 0;

            // A negative count means the two skips overlap, giving an empty list. Example: 5 items
            // skipping 1 and 2 return the items at index 1 and 2. GetRange copies, so the result
            // never aliases a List input.
            var count = list.Count - fromBeginning - fromEnd;
            return count < 0
                ? new List<T>(0)
                : list.GetRange(fromBeginning, count);
        }

        /// <summary>
        /// Returns a subset of the given enumerable. Specified numbers of elements are taken from the beginning and from the end. 
        /// </summary>
        [DebuggerStepThrough]
        public static IEnumerable<T> Take<T>(this IEnumerable<T> seq, int fromBeginning, int fromEnd) {

            var l = seq.ToList();
            if (fromBeginning < 0)
                fromBeginning = 0;
            if (fromEnd < 0)
                fromEnd = 0;

            if (fromBeginning > l.Count)
                fromBeginning = l.Count;

            if (fromEnd > l.Count)
                fromEnd = l.Count;

            if (fromBeginning + fromEnd > l.Count)
                fromEnd = l.Count - fromBeginning;

            // The clamping above keeps the two ranges from overlapping. Example: 5 items with 2
            // from the beginning and 4 from the end make fromEnd 3, so all 5 items come back once
            // each.
            return l.GetRange(0, fromBeginning).Concat(l.GetRange(l.Count - fromEnd, fromEnd));
        }

        /// <summary>
        /// Returns last items of the specified number. If the count is greater or equal to the number of items
        /// in sequence returns all sequence items.
        /// </summary>
        [DebuggerStepThrough]
        public static IEnumerable<T> GetLast<T>(this IEnumerable<T> seq, int count)
               => seq.Reverse().Take(count).Reverse();

        /// <summary>
        /// Returns the only element of the sequence, or default(T) if the sequence is null, empty
        /// or contains more than one element.
        /// </summary>
        [DebuggerStepThrough]
        public static T SingleOrDefaultSafe<T>(this IEnumerable<T> seq) {

            // The IList path reads Count without enumerating.
            if (seq is IList<T> list)
                return list.Count == 1 ? list[0] : default(T);

            if (seq != null)
                using (var e = seq.GetEnumerator()) {
                    if (e.MoveNext()) {
                        var first = e.Current;
                        // Stops after the second element, so at most two items are read.
                        if (!e.MoveNext())
                            return first;
                    }
                }

            return default(T);
        }

        /// <summary>
        /// Returns the element that fulfill specified condition. If more then 1 element fulfils
        /// the condition then this function returns default(T) value.
        /// </summary>
        [DebuggerStepThrough]
        public static T SingleOrDefaultSafe<T>(this IEnumerable<T> seq, Predicate<T> condition) {

            if (seq != null) {
                var matched = false;
                var result = default(T);
                foreach (var i in seq)
                    if (condition(i)) {
                        // A second match returns default at once. Ambiguity and no match look the
                        // same to the caller.
                        if (matched)
                            return default(T);
                        else {
                            result = i;
                            matched = true;
                        }
                    }

                return result;
            }
            else
                return default(T);
        }

        /// <summary>
        /// Returns A-B union B-A
        /// </summary>
        [DebuggerStepThrough]
        public static IEnumerable<T> SymmetricDifference<T>(this IEnumerable<T> seqA, IEnumerable<T> seqB) {
            // Except is set-based, so duplicates collapse. Each input is enumerated twice, once
            // per loop.
            foreach (var i in seqA.Except(seqB))
                yield return i;

            foreach (var i in seqB.Except(seqA))
                yield return i;
        }

        /// <summary>
        /// Flattens the nested sequences into a single sequence.
        /// </summary>
        [DebuggerStepThrough]
        public static IEnumerable<T> Flatten<T>(this IEnumerable<IEnumerable<T>> seq)
            => seq.EmptyIfNull().SelectMany(l => l);

        /// <summary>
        /// Selects elements of the specified generic type.
        /// </summary>
        [DebuggerStepThrough]
        public static List<T> ToList<T>(this IEnumerable<object> seq)
                    => (seq as IEnumerable).ToList<T>();

        /// <summary>
        /// Selects elements of the specified generic type.
        /// </summary>
        [DebuggerStepThrough]
        public static List<T> ToList<T>(this IEnumerable seq)
            => seq.OfType<T>().ToList();

        public static List<T> ToListSafe<T>(this IEnumerable<T> seq) {

            if (seq == null)
                return new List<T>();

            return seq.ToList();
        }

        public static List<T> ToList<T>(this IEnumerable<T> seq, int count) {
            // count is only a capacity hint. The list grows past it, and a negative value throws.
            var l = new List<T>(count);
            l.AddRange(seq);
            return l;
        }

        /// <summary>
        /// Copies into a new list, so later changes to the source do not show.
        /// </summary>
        [DebuggerStepThrough]
        public static IReadOnlyList<T> ToReadOnlyList<T>(this IEnumerable<T> seq) => new System.Collections.ObjectModel.ReadOnlyCollection<T>(seq.ToList());

        [DebuggerStepThrough]
        public static IReadOnlyList<T> AsReadOnly<T>(this IEnumerable<T> seq) => seq.ToReadOnlyList();

        [DebuggerStepThrough]
        public static LinkedList<T> ToLinkedList<T>(this IEnumerable<T> seq) => new LinkedList<T>(seq);

        /// <summary>
        /// Returns elements of the specified type. Returned value will be not null but could be empty.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(this IEnumerable seq) => seq?.OfType<T>() ?? Enumerable.Empty<T>();

        /// <summary>
        /// Evaluates linq query and returns evaluated data in the plain enumerable.
        /// </summary>
        public static IEnumerable<T> Evaluate<T>(this IEnumerable<T> seq) => seq.EmptyIfNull().ToLinkedList();

        /// <summary>
        /// Converts a set of groupped objects to a dictionary.
        /// </summary>
        [DebuggerStepThrough]
        public static Dictionary<TK, List<TD>> ToDictionary<TK, TD>(this IEnumerable<IGrouping<TK, TD>> groupped)
            => groupped.ToDictionary(g => g.Key, g => g.ToList());

        /// <summary>
        /// Converts a look up table to a dictionary.
        /// </summary>
        [DebuggerStepThrough]
        public static Dictionary<TK, List<TD>> ToDictionary<TK, TD>(this ILookup<TK, TD> lookup) {
            // Lookup keys are distinct, so Add cannot hit a duplicate.
            var res = new Dictionary<TK, List<TD>>(lookup.Count);
            foreach (var g in lookup)
                res.Add(g.Key, g.ToList());

            return res;
        }

        /// <summary>
        /// A duplicate Item1 throws.
        /// </summary>
        [DebuggerStepThrough]
        public static Dictionary<TK, TD> ToDictionary<TK, TD>(this IEnumerable<Tuple<TK, TD>> tuples)
            => tuples.ToDictionary(t => t.Item1, t => t.Item2);

        [DebuggerStepThrough]
        public static void ToDebug<TK, TV>(this IEnumerable<KeyValuePair<TK, TV>> dict) {
            foreach (var kv in dict)
                Log.WriteVerbose("{0}\t{1}", kv.Key, kv.Value);
        }
        [DebuggerStepThrough]
        public static IEnumerable<T> AfterEach<T>(this IEnumerable<T> seq, Action<T> act) {
            foreach (var item in seq) {
                yield return item;
                // The action for an item runs when the consumer asks for the next one. The last
                // item's action runs only if enumeration continues past it.
                act(item);
            }
        }

        [DebuggerStepThrough]
        public static IEnumerable<T> BeforeEach<T>(this IEnumerable<T> seq, Action<T> act) {

            foreach (var i in seq) {
                // The action runs before the consumer sees the item.
                act(i);
                yield return i;
            }
        }

        public static IEnumerable<T> ToEnumerable<T>(params T[] elements) {
            foreach (T element in elements)
                yield return element;
        }

        /// <summary>
        /// Returns a sequence of elements of the specified type found in the given sequence.
        /// </summary>
        [DebuggerStepThrough]
        public static IEnumerable<T> ToEnumerable<T>(this System.Collections.CollectionBase col) => col.OfType<T>();

        /// <summary>
        /// Returns a sequence of elements of the specified type found in the given sequence.
        /// </summary>
        [DebuggerStepThrough]
        public static IEnumerable<T> ToEnumerable<T>(this Array col) => col.OfType<T>();

        public static void RemoveSafe<T>(this List<T> list, T toRemove) {
            if(list != null)
                list.Remove(toRemove);
        }

        /// <summary>
        /// Selects only distinct items in given sequence basing on custom key selector (e.g. compries just
        /// selected property).
        /// </summary>
        [DebuggerStepThrough]
        public static IEnumerable<T> Distinct<T>(this IEnumerable<T> seq, Func<T, object> keySelector)
            => seq.GroupBy(keySelector).Select(g => g.FirstOrDefault());

        [DebuggerStepThrough]
        public static IEnumerable<T> DistinctKeepLast<T>(this IEnumerable<T> seq, IEqualityComparer<T> comparer = null) {
            var arr = (seq as T[]) ?? seq.EmptyIfNull().ToArray();
            Dictionary<T, int> counter = new Dictionary<T, int>(comparer);
            // Counting runs now, at call time, over the materialized array; a null item throws
            // because dictionary keys cannot be null.
            arr.ForEach(i => counter[i] = counter.TryGet(i) + 1);
            // The result is lazy and decrements the shared counter as it runs, so an item is
            // yielded only at its last occurrence, and only on the first enumeration; a second
            // pass finds the counts below zero and yields nothing. Example: [a, b, a] counts a=2,
            // b=1 and yields [b, a].
            return arr.Where(item => --counter[item] == 0);
        }

        public static IEnumerable<T> WithProgress<T>(
            this IEnumerable<T> seq,
            string caption,
            int max = 1000,
            bool cancellable = true,
            Func<T, string> displayHint = null) { // For each currently precessed item client control could compose short text message to let user to kow what happening
            
            // The IProgress is resolved at call time. A null result makes the items pass through
            // without any progress display.
            var progress = SimpleIoCContainer.GetInstance<IProgress>();
            return seq.WithProgress(caption, progress, max, displayHint, cancellable);
        }

        public static IEnumerable<T> WithProgress<T>(this IEnumerable<T> seq, string caption, IProgress progress, int max = 1000, Func<T, string> displayHint = null, bool cancellable = true) {

            if (progress == null) {
                foreach (var i in seq)
                    yield return i;
            }

            else {
                // This runs on the first MoveNext, not at call time. EndProgress below runs when
                // the loop finishes, by running out or by cancellation, and also when the consumer
                // stops early or the source throws.
                progress.BeginProgress(caption, cancellable);
                try {
                    foreach (var item in seq.DoProgress(0, progress, max, displayHint))
                        yield return item;
                }
                finally {
                    progress.EndProgress();
                }
            }
        }

        public static IEnumerable<T> WithSubProgress<T>(this IEnumerable<T> seq, IProgress progress, int max = 1000, Func<T, string> displayHint = null) {

            if (progress == null) {
                foreach (var i in seq)
                    yield return i;
            }
            else {

                // Each sub-progress gets its own index from AddProgress and hands it back through
                // RemoveProgress once the enumeration ends, however it ends.
                var idx = progress.AddProgress();

                try {
                    foreach (var item in seq.DoProgress(idx, progress, max, displayHint))
                        yield return item;
                }
                finally {
                    progress.RemoveProgress(idx);
                }
            }
        }

        public static IEnumerable<T> WithSubProgress<T>(this IEnumerable<T> seq, IProgress progress, int prgID, int max = 1000, Func<T, string> displayHint = null) {

            if (progress == null) {
                foreach (var i in seq)
                    yield return i;
            }
            else {
                // Uses an index the caller already holds; this overload neither adds nor removes
                // it.
                foreach (var item in seq.DoProgress(prgID, progress, max, displayHint))
                    yield return item;
            }
        }

        private static IEnumerable<T> DoProgress<T>(this IEnumerable<T> seq, int idx, IProgress progress, int max, Func<T, string> displayHint) {

            var cnt = seq as IList;
            var current = 0.0f;
            float inc;

            // Only a non-generic IList gives a known count. Arrays and List<T> implement it; other
            // sequences fall back to max.
            if (cnt != null)
                inc = 1.0f / cnt.Count;
            else
                inc = 1.0f / max;

            foreach (var i in seq) {

                // Progress is a running fraction. For an IList of 4 items it reports 0.25, 0.5,
                // 0.75 and 1.0. For other sequences each item adds 1/max, so with max 1000 the
                // 1000th item reaches about 1.0 and later items go past it.
                current += inc;

                // Without displayHint the item's ToString supplies the text, so a null item throws
                // here.
                progress.DoProgress(current, displayHint == null ? i.ToString() : displayHint(i), idx);

                // Cancellation is checked after reporting and before yielding. The item that saw
                // the cancel is not passed on, and the sequence ends early without an exception.
                if (progress.IsCancelled)
                    break;

                yield return i;
            }
        }

        [DebuggerStepThrough]
        public static void ForEach<T>(this IEnumerable<T> seq, Action<T> action) {
            // A null action leaves the source unenumerated.
            if (action == null)
                return;

            foreach (var i in seq)
                action(i);
        }

        [DebuggerStepThrough]
        public static IEnumerable<T> ForEachChainable<T>(this IEnumerable<T> seq, Action<T> action) {

            // A null action gives an empty sequence, not the source items. Nothing runs until the
            // result is enumerated.
            if (action == null)
                yield break;

            foreach (var i in seq) {
                action(i);
                yield return i;
            }

        }

        [DebuggerStepThrough]
        public static void ForEachWithIndex<T>(this IEnumerable<T> seq, Action<T, int> action) {
            var idx = 0;
            if (action == null)
                return;

            foreach (var i in seq)
                action(i, idx++);
        }

        /// <summary>
        /// Returns enumerable of elements of type exactly equal to T (derived objects are filtered out).
        /// </summary>
        public static IEnumerable<T> ExactType<T>(this IEnumerable<object> seq)
            => seq.Where(o => o != null && o.GetType() == typeof(T)).Cast<T>();

        /// <summary>
        /// Returns enumerable of objects of type T first convert it to LT second
        /// if no convertions found excludes it from result sequence. Result type is LT.
        /// </summary>
        public static IEnumerable<LT> OfType<T, LT>(this IEnumerable<object> seq)
            => seq.Where(o => o is T && o is LT).Select(o => (LT)o);

        public static IEnumerable<T> Except<T>(this IEnumerable<T> seq, T item)
            => seq.Where(i => !i.Equals(item));

        public static IEnumerable<T> Except<T>(this IEnumerable<T> seq, ILookup<T, T> excepts)
            => seq.Where(i => !excepts.Contains(i));

        public static IEnumerable<T> Prepend<T>(this IEnumerable<T> seq, params T[] extraItems) {

            foreach (var i in extraItems)
                yield return i;

            foreach (var i in seq)
                yield return i;
        }

        public static IEnumerable<T> Append<T>(this IEnumerable<T> seq, params T[] extraItems) {

            foreach (var i in seq)
                yield return i;

            foreach (var i in extraItems)
                yield return i;
        }

        public static IEnumerable<T> Replace<T>(this IEnumerable<T> seq, T what, T by) {
            foreach (var i in seq) {
                // A null what never matches, so nulls are never replaced.
                if (what != null && what.Equals(i))
                    yield return by;
                else
                    yield return i;
            }
        }

        /// <summary>
        /// Returns true if specified, seq contains exactly number of items. This function works more effectively than Count().
        /// </summary>
        public static bool CountIs<T>(this IEnumerable<T> seq, int count) {

            // A zero or negative count is true only for an empty sequence.
            if (count <= 0)
                return !seq.Any();

            if (seq is ICollection<T> coll)
                return (coll.Count == count);

            var c = 0;
            // Stops once the count is exceeded, so a long sequence is not read to the end. A null
            // sequence with a positive count gives false.
            foreach (var i in seq.EmptyIfNull())
                if (++c > count)
                    return false;

            return c == count;
        }

        /// <summary>
        /// Returns true if seq contains at least specified count items.
        /// </summary>
        public static bool CountAtLeast<T>(this IEnumerable<T> seq, int count) {

            // A zero or negative count is always satisfied, even by a null sequence.
            if (count <= 0)
                return true;

            if (seq is ICollection<T> coll)
                return coll.Count >= count;

            var c = 0;
            // Stops as soon as count items have been seen.
            foreach (var i in seq.EmptyIfNull())
                if (++c >= count)
                    return true;

            return false;
        }

        /// <summary>
        /// Better equivalent for !Any() call.
        /// </summary>
        public static bool IsEmpty<T>(this IEnumerable<T> seq)
            => !seq.Any();

        /// <summary>
        /// Returns true if sequence is null or contains zero elements.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> seq)
            => (seq == null) || !seq.Any();

        /// <summary>
        /// Returns false if sequence is null or contains zero elements.
        /// </summary>
        public static bool IsNotNullOrEmpty<T>(this IEnumerable<T> seq) => !seq.IsNullOrEmpty();

        public static void AddRange<T>(this System.Collections.ObjectModel.ObservableCollection<T> coll, IEnumerable<T> data) {
            if (data != null && coll != null)
                data.ForEach(coll.Add);
        }

        public static LinkedListNode<T> FindFirstNode<T>(this LinkedList<T> linked, Func<T, bool> predicate) {

            var n = linked?.First;
            // A null predicate returns the first node; a null list gives null.
            if (predicate == null)
                return n;

            while (n != null) {

                if (predicate(n.Value))
                    return n;

                n = n.Next;
            }

            return null;
        }

        public static bool Matches<T>(this IEnumerable<T> seq1, IEnumerable<T> seq2) {

            // Covers the same instance and both sequences being null.
            if (seq1 == seq2)
                return true;

            var arr1 = seq1.EmptyIfNull().ToArray();
            var arr2 = seq2.EmptyIfNull().ToArray();

            if (arr1.Length != arr2.Length)
                return false;

            // Compares position by position with object.Equals. A null sequence is treated as
            // empty, so null matches an empty sequence.
            return !arr1.Where((t, i) => !Equals(t, arr2[i])).Any();
        }

        public static bool ContentEquals<T>(this IEnumerable<T> seq1, IEnumerable<T> seq2) {

            if (seq1 == seq2)
                return true;

            var arr1 = seq1.EmptyIfNull().ToArray();
            var hash2 = seq2.EmptyIfNull().ToHashSet();

            if (arr1.Length != hash2.Count)
                return false;

            // Remove fails for an item already consumed. A duplicate in seq1 therefore makes the
            // result false, while duplicates in seq2 count once: [a, b] matches [a, a, b], but [a,
            // a] does not match [a, b].
            if (arr1.Any(item1 => !hash2.Remove(item1)))
                return false;

            return hash2.Count == 0;
        }

        public static bool AreUnique<T>(this IEnumerable<T> seq) => seq.EmptyIfNull().GroupBy(i => i).All(g => g.CountIs(1));

        /// <summary>
        /// Returns default value if sequence doesn't contain any element. In other cases
        /// returns Aggregate result of the sequence. Furthermore, it is possible to
        /// specify aggregation functor.
        /// </summary>
        public static T AggregateSafe<T>(this IEnumerable<T> seq, Func<T, T, T> aggregation)
            => seq.IsNullOrEmpty() ? default(T) : seq.Aggregate(aggregation);

        /// <summary>
        /// Returns the allegedly minimal element in a sequence or the first element if no such element exists.
        /// The element is determined by comparing objects using their IComparer.
        /// </summary>
        public static TElement MinElement<TElement>(this IEnumerable<TElement> seq)
            => seq.MinElement(Comparer<TElement>.Default);

        /// <summary>
        /// Returns the allegedly minimal element in a sequence or the first element if no such element exists.
        /// The element is determined by comparing objects using the given IComparer.
        /// </summary>
        public static TElement MinElement<TElement>(this IEnumerable<TElement> seq, IComparer<TElement> comparer)
            => seq.MinOrMaxElement(comparer, IsSmaller);

        public static TElement MaxElement<TElement>(this IEnumerable<TElement> seq, IComparer<TElement> comparer)
            => seq.MinOrMaxElement(comparer, IsGreater);

        private static TElement MinOrMaxElement<TElement>(this IEnumerable<TElement> seq, IComparer<TElement> comparer, Func<int, bool> comparisonResultHandler) {
            seq.ThrowIfNull(nameof(seq));
            comparer.ThrowIfNull(nameof(comparer));

            using (var rator = seq.GetEnumerator()) {
                // An empty sequence throws rather than returning a default.
                if (!rator.MoveNext()) {
                    throw new InvalidOperationException("Sequence is empty.");
                }
                var max = rator.Current;
                while (rator.MoveNext()) {
                    var next = rator.Current;
                    // The strict comparison keeps the earliest of equal elements.
                    if (comparisonResultHandler(comparer.Compare(next, max)))
                        max = next;
                }
                return max;
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static bool IsSmaller(int comparisonResult)
            => comparisonResult < 0;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static bool IsGreater(int comparisonResult)
            => comparisonResult > 0;

        public static TElement MinElement<TElement, TKey>(this IEnumerable<TElement> seq, Func<TElement, TKey> selector)
            => seq.MinElement(selector, Comparer<TKey>.Default);

        public static TElement MinElement<TElement, TKey>(this IEnumerable<TElement> seq, Func<TElement, TKey> selector, IComparer<TKey> comparer) {
            seq.ThrowIfNull(nameof(seq));
            selector.ThrowIfNull(nameof(selector));
            comparer.ThrowIfNull(nameof(comparer));

            using (var rator = seq.GetEnumerator()) {
                // An empty sequence gives the default value.
                if (!rator.MoveNext())
                    return default(TElement);

                var max = rator.Current;
                var maxKey = selector(max);
                while (rator.MoveNext()) {
                    var next = rator.Current;
                    var key = selector(next);
                    // Strict less-than keeps the earliest element among equal keys. The selector
                    // runs once per element.
                    if (comparer.Compare(key, maxKey) < 0) {
                        max = next;
                        maxKey = key;
                    }
                }
                return max;
            }
        }

        public static IEnumerable<TOut> SelectManyConditional<TIn, TOut>(this IEnumerable<TIn> seq,
            Func<TIn, bool> condition, Func<TIn, IEnumerable<TOut>> trueBranch, Func<TIn, IEnumerable<TOut>> falseBranch)
        => seq.SelectMany(i => condition(i) ? trueBranch(i) : falseBranch(i));


        public static IEnumerable<TOut> SelectManyTryCatch<TIn, TOut>(this IEnumerable<TIn> seq,
            Func<TIn, IEnumerable<TOut>> selector) {

            foreach (var i in seq) {
                IEnumerable<TOut> res;
                try {
                    // Only exceptions thrown by the selector call itself are swallowed, and the
                    // failing item contributes nothing. If the selector returns a lazy sequence,
                    // errors raised while enumerating it below still propagate.
                    res = selector(i);
                }
                catch {
                    res = Enumerable.Empty<TOut>();
                }
                foreach (var j in res)
                    yield return j;
            }
        }

        /// <summary>
        /// Returns a subset of the given enumerable. Everything before the first element fulfils the condition provided will be returned.
        /// The element that fulfils the condition will be returned too.
        /// </summary>
        public static IEnumerable<T> AllBefore<T>(this IEnumerable<T> seq, Func<T, bool> predicate) {
            // A null predicate gives an empty sequence.
            if (predicate == null)
                yield break;

            foreach (var item in seq.EmptyIfNull()) {
                yield return item;
                // The item is yielded before the test, so the matching item is the last one
                // returned.
                if (predicate(item))
                    break;
            }
        }

        /// <summary>
        /// Returns a subset of the given enumerable. Everything after (inclusive) the first element fulfils the condition provided will be returned.
        /// </summary>
        public static IEnumerable<T> AllAfter<T>(this IEnumerable<T> seq, Func<T, bool> predicate) {
            if (predicate == null)
                yield break;

            var matched = false;
            foreach (var item in seq.EmptyIfNull()) {
                // The predicate is called only until it first returns true. From then on every
                // item is yielded, the matching one included.
                if (!matched && !(matched = predicate(item)))
                    continue;

                yield return item;
            }
        }

        /// <summary>
        /// An empty sequence gives 0.
        /// </summary>
        [DebuggerStepThrough]
        public static int Xor(this IEnumerable<int> nums)
            => nums.Aggregate(0, (current, i) => current ^ i);

        public static IEnumerable<T> RepeatCall<T>(this Func<int, T> initializer, int count)
            => count > 0 ? Enumerable.Range(0, count).Select(initializer) : Enumerable.Empty<T>();

        [DebuggerStepThrough]
        public static T[] Concat<T>(this T[] arr, T[] anotherArray) {
            arr = arr ?? new T[] { };
            anotherArray = anotherArray ?? new T[] { };

            // Always returns a new array; null inputs count as empty.
            var res = new T[arr.Length + anotherArray.Length];
            Array.Copy(arr, 0, res, 0, arr.Length);
            Array.Copy(anotherArray, 0, res, arr.Length, anotherArray.Length);
            return res;
        }

        public static MultiMap<TKey, TValue> ToMultiMap<TElement, TKey, TValue>(
            this IEnumerable<TElement> sequence,
            Func<TElement, TKey> keySelector,
            Func<TElement, TValue> valueSelector) {

            return new MultiMap<TKey, TValue>(
                  sequence.Select(element => new KeyValuePair<TKey, TValue>(keySelector(element), valueSelector(element)))
            );
        }

        /// <summary>
        /// Selects elements from input data that fulfil given conditions. Only one element for each condition is selected.
        /// </summary>
        /// <typeparam name="T">Type of input data element.</typeparam>
        /// <param name="data">Input data elements.</param>
        /// <param name="predicates">Predicates with conditions.</param>
        /// <returns>The first non-null element selected for the conditions in their given order.</returns>
        public static T FirstOrDefaultDisjunctive<T>(this IEnumerable<T> data, params Func<T, bool>[] predicates) {

            // Materialized once because every predicate scans the whole list.
            var inputList = data.ToList();
            // Predicates are tried in their given order, not in data order. Null matches are
            // dropped, so a predicate with no match falls through to the next one.
            return predicates.Select(p => inputList.FirstOrDefault(p)).WhereNotNull().FirstOrDefault();
        }

        public static float MinSafe<TSource>(this IEnumerable<TSource> source, Func<TSource, float> selector, float safeValue) {
            // The source is enumerated twice.
            if (source.Any())
                return source.Min(selector);
            else
                return safeValue;
        }

        public static float MaxSafe<TSource>(this IEnumerable<TSource> source, Func<TSource, float> selector, float safeValue) {
            if (source.Any())
                return source.Max(selector);
            else
                return safeValue;
        }

        public static IEnumerable<T> ToInverseOrder<T>(this Stack<T> stack){
            // A Stack enumerates from the top. Counting down from Count-1 yields from the bottom,
            // which is push order.
            for (int i = stack.Count - 1; i >= 0; i--)
                yield return stack.ElementAt(i);
        }

        public static IEnumerable<string> IntersectWithoutDistinct(this IEnumerable<string> first, List<string> second)
        {
            if (first == null || second == null) yield break;

            // Built on the first MoveNext, not at call time. A null string in second throws as a
            // dictionary key.
            var dict = new Dictionary<string, int>();
            foreach (var str in second)
            {
                if (dict.ContainsKey(str))
                    dict[str]++;
                else
                    dict.Add(str, 1);
            }

            foreach (var str in first)
            {
                // Multiset intersection in the order of first, where each string in second can be
                // matched once. Example: first [a, a, b] with second [a, b, b] yields a, b.
                if (dict.TryGetValue(str, out int value) && value > 0)
                {
                    dict[str]--;
                    yield return str;
                }
            }
        }

        public static bool EmptyOrAny<TSource>(this IEnumerable<TSource> source, Func<TSource, bool> anyFunc)
            => source.IsNullOrEmpty() || source.Any(anyFunc);

        public static IEnumerable<T> SelectRecursive<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> selector){
            foreach (var parent in source)
            {
                // Depth-first pre-order: a parent is yielded before its children. The selector
                // must return a non-null sequence, and a cycle in the structure recurses without
                // end.
                yield return parent;
                var children = selector(parent);
                foreach (var child in children.SelectRecursive(selector))
                    yield return child;
            }
        }
    }
}
