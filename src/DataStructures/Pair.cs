/*
 * Holds two values, with two-way implicit conversions to and from Tuple and KeyValuePair. Equality
 * and hashing compare both members by value through their default comparers, so two separate pairs
 * with equal members count as equal.
 */
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Common.DataStructures
{
    /// <summary>
    /// General purpose container for holding two elements.
    /// </summary>
    /// <typeparam name="TFirst"></typeparam>
    /// <typeparam name="TSecond"></typeparam>
    [Serializable]
    public class Pair<TFirst, TSecond> : IEquatable<Pair<TFirst, TSecond>>
    {
        [Serialized("First")]
        public TFirst First { get; set; }

        [Serialized("Second")]
        public TSecond Second { get; set; }

        public Pair()
        {
            First = default(TFirst);
            Second = default(TSecond);
        }

        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        /// <summary>
        /// Each conversion builds a new object from the two members.
        /// </summary>
        public static implicit operator Tuple<TFirst, TSecond>(Pair<TFirst, TSecond> pair)
        {
            return new Tuple<TFirst, TSecond>(pair.First, pair.Second);
        }

        public static implicit operator Pair<TFirst, TSecond>(Tuple<TFirst, TSecond> tuple)
        {
            return new Pair<TFirst, TSecond>(tuple.Item1, tuple.Item2);
        }

        public static implicit operator KeyValuePair<TFirst, TSecond>(Pair<TFirst, TSecond> pair)
        {
            return new KeyValuePair<TFirst, TSecond>(pair.First, pair.Second);
        }

        public static implicit operator Pair<TFirst, TSecond>(KeyValuePair<TFirst, TSecond> kvp)
        {
            return new Pair<TFirst, TSecond>(kvp.Key, kvp.Value);
        }

        public bool Equals(Pair<TFirst, TSecond> other)
        {
            // No equality operator is overloaded here, so this check compares references only and
            // cannot recurse.
            if (other == null)
            {
                return false;
            }

            return
                EqualityComparer<TFirst>.Default.Equals(First, other.First) &&
                EqualityComparer<TSecond>.Default.Equals(Second, other.Second);
        }

        public override bool Equals(object obj)
        {
            // The as cast gives null for any object that is not this exact Pair type, so Equals
            // returns false for it.
            return Equals(obj as Pair<TFirst, TSecond>);
        }

        public override int GetHashCode()
        {
            // Multiplying the first hash by 37 makes swapped members usually hash differently. For
            // example, member hashes 2 and 5 give 79, while 5 and 2 give 187. A null member hashes
            // as 0.
            return EqualityComparer<TFirst>.Default.GetHashCode(First) * 37 +
                   EqualityComparer<TSecond>.Default.GetHashCode(Second);
        }
    }
}
