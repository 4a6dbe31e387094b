/*
 * Lazy sequence helpers over untyped collections and strings. A null collection yields nothing,
 * and IterateSpecific drops elements that are not of type T, null ones included.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QUADATO.Harness.Common.LrsSystem.LangResImpl
{
    internal static class Iterator
    {
        public static IEnumerable<T> IterateSpecific<T>(IEnumerable collection)
        {
            if (collection == null)
                yield break;

            foreach (object item in collection)
                if (item is T) yield return (T)item;
        }

        public static IEnumerable<Type> IterateTypeOf(IEnumerable collection)
        {
            if (collection == null)
                yield break;

            foreach (object item in collection)
                yield return item.GetType();
        }

        /// <summary>
        /// Always yields the text after the last separator, even when it is empty: a.b. gives a, b
        /// and an empty string, and an empty value gives a single empty string.
        /// </summary>
        public static IEnumerable<string> IterateSubStrings(string value, string separator)
        {
            int idxBegin = 0;
            int idxItem = 0;
            while (idxBegin < value.Length)
            {
                idxItem = value.IndexOf(separator, idxBegin);
                if (idxItem < 0)
                    break;
                yield return value.Substring(idxBegin, idxItem - idxBegin);
                idxBegin = idxItem + separator.Length;
            }
            yield return value.Substring(idxBegin);
        }
    }
}
