/*
 * Formats a two-item tuple as "(a, b)" through an explicit provider, e.g. (1.5, 2) under a
 * comma-decimal culture gives "(1,5, 2)".
 */
using System;

namespace QUADATO.Harness.Common.Extensions
{
    public static class TupleExtension
    {
        [System.Diagnostics.DebuggerStepThrough]
        public static string ToString<T1, T2>(this Tuple<T1, T2> tuple, IFormatProvider provider)
        {
            return string.Format(provider, "({0}, {1})", tuple.Item1, tuple.Item2);
        }
    }
}
