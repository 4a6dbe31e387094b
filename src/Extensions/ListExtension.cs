/*
 * List helpers: a duplicate-free add, variadic adds, appendable enumerators and an element-wise
 * clone. All are marked DebuggerStepThrough, so the debugger steps over them.
 */
namespace QUADATO.Harness.Common.Extensions
{
using System;
using System.Collections.Generic;
using System.Linq;

	/// <summary>A list extension.</summary>
	public static class ListExtension
    {
        /// <summary>Adds an if not present.</summary>
        [System.Diagnostics.DebuggerStepThrough]
        public static void AddIfNotPresent<T>(this List<T> list, T item) where T:class
        {
            // Does nothing for a null item or a null list; Contains scans the list with Equals, so
            // each call is linear in the list's length.
            if (item != null && list != null && !list.Contains(item))
            {
                list.Add(item);
            }
        }

	    /// <summary>Adds items to the given list.</summary>
	    [System.Diagnostics.DebuggerStepThrough]
        public static void Add<T>(this List<T> list, params T[] items)
        {
            // A call with a single T binds to List<T>.Add instead, so this method only handles
            // calls that pass two or more items or an array.
            list.AddRange(items);
        }

	    /// <summary>Adds a range.</summary>
	    [System.Diagnostics.DebuggerStepThrough]
        public static void AddRange<T>(this List<T> list, params T[] items)
        {
            // The cast makes the call bind to List<T>.AddRange(IEnumerable<T>) and not back to
            // this params overload.
            list.AddRange((IEnumerable<T>)items);
        }

	    /// <summary>Gets appendable enumerator.</summary>
	    [System.Diagnostics.DebuggerStepThrough]
        public static IEnumerator<T> GetAppendableEnumerator<T>(this List<T> list)
        {
            return new DataStructures.AppendableListEnumerator<T>(list);
        }

		/// <summary>Gets appendable enumerator.</summary>
		[System.Diagnostics.DebuggerStepThrough]
        public static IEnumerator<T> GetAppendableEnumerator<T>(this LinkedList<T> list)
        {
            return new DataStructures.AppendableLinkedListEnumerator<T>(list);
        }

		/// <summary>Clones the given listToClone.</summary>
		[System.Diagnostics.DebuggerStepThrough]
        public static List<T> Clone<T>(this IList<T> listToClone) where T : ICloneable
        {
            // Null elements stay null through ?. and the order is kept: [a, null] becomes
            // [a.Clone(), null] in a new list.
            return listToClone.Select(item => (T)item?.Clone()).ToList();
        }
    }
}
