/*
 * Orders values by trying several comparers in turn; the first non-zero result decides, and ties
 * fall through to the next comparer.
 */
using System.Collections.Generic;

namespace QUADATO.Harness.Common.Utils
{
    public class SequentialComparer<T> : IComparer<T>
    {
        private readonly IEnumerable<IComparer<T>> _comparers;

        public SequentialComparer(IEnumerable<IComparer<T>> comparers)
        {
            _comparers = comparers;
        }

        public int Compare(T x, T y)
        {
            int result = 0;
            // The sequence is enumerated again on every Compare call.
            foreach( var comparer in _comparers)
            {
                result = comparer.Compare(x, y);
                if (result != 0)
                {
                    return result;
                }
            }
            // With no comparers, or when all report a tie, the result is 0.
            return result;
        }
    }
}
