/*
 * A string-keyed dictionary whose keys compare through one shared LRSKeyComparer. Keys are matched
 * with the invariant culture and case-sensitively when LRS.CaseSensitive is true, and with case
 * ignored otherwise. The flag is read on every Equals and GetHashCode call rather than fixed when
 * the dictionary is created.
 */
using System;
using System.Collections.Generic;

namespace QUADATO.Harness.Common.LrsSystem.LangResImpl
{
    public class LRSDictionary<T> : Dictionary<string, T>
    {
        #region [ Constructors ]

        public LRSDictionary()
            : base(cmpKey) { }

        public LRSDictionary(int capacity)
            : base(capacity, cmpKey) { }

        #endregion

        #region [ Case-independent comparer ]
        protected static LRSKeyComparer cmpKey = new LRSKeyComparer();

        protected class LRSKeyComparer : IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                return string.Equals(x, y, LRS.CaseSensitive ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase);
            }

            public int GetHashCode(string obj)
            {
                return LRS.CaseSensitive ? obj.GetHashCode() : System.StringComparer.InvariantCultureIgnoreCase.GetHashCode(obj);
            }
        }
        #endregion
    }
}
