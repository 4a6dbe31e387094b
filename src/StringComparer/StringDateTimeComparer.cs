/*
 * Orders strings as date-times reduced to [year, month, day, hour, minute, second] arrays.
 * ParseDateTimeManual tries DateTime.TryParse with the comparer's culture, allowing whitespace,
 * and returns the shared empty array on failure. Compare parses both strings on every call and
 * passes two full arrays to a single static NumberSequenceComparer that all instances share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace QUADATO.Harness.Common.StringComparer
{
    /// <summary>
    /// StringDateTimeComparer
    /// </summary>
    internal class StringDateTimeComparer : ComparerBase, IComparer<String>
    {
        #region fields
        private static readonly NumberSequenceComparer NumberSequenceComparer;
        #endregion

        #region constructors
        static StringDateTimeComparer()
        {
            NumberSequenceComparer = new NumberSequenceComparer();
        }

        internal StringDateTimeComparer() : this(Thread.CurrentThread.CurrentCulture)
        { }

        internal StringDateTimeComparer(CultureInfo culture) : base(culture)
        { }
        #endregion

        #region methods
        /// <summary><see cref="IComparer&lt;string&gt;.Compare(string, string)"/></summary>
        public Int32 Compare(String x, String y)
        {
            var laX = ParseDateTimeManual(x, this.Culture);
            var laY = ParseDateTimeManual(y, this.Culture);
            SharedObjects._TraceParser.TraceInformation(
                    "DateTimeComparer.Compare :: {0} -> '{1}' [{2}]"
                    , x, laX != null && laX.Length > 0 ? laX.toString() : "null", Culture.Name
                    );
            SharedObjects._TraceParser.TraceInformation(
                    "DateTimeComparer.Compare :: {0} -> '{1}' [{2}]"
                    , y, laY != null && laY.Length > 0 ? laY.toString() : "null", Culture.Name
                    );
            // At least five fields are required; unparseable values yield the empty array, which
            // sorts before the valid values, as in SortDateTime, and equal to other such values.
            if (laX.Length >= 5 && laY.Length >= 5)
            {
                return NumberSequenceComparer.Compare(laX, laY);
            }
            return (laX.Length >= 5) ? 1 : ((laY.Length >= 5) ? -1 : 0);
        }

        /// <summary> Parsing manual com Length e culture </summary>
        /// Y M D h m s.
        internal static Int32[] ParseDateTimeManual(String dateTime, CultureInfo culture)
        {
            // A date with no time parses as midnight, so "2020-05-01" yields [2020, 5, 1, 0, 0,
            // 0].
            if (DateTime.TryParse(dateTime, culture, DateTimeStyles.AllowWhiteSpaces, out var result))
            {
                return new Int32[] { result.Year, result.Month, result.Day, result.Hour, result.Minute, result.Second, };
            }
            else if (culture.Equals(CultureInfo.CurrentCulture) && DateTime.TryParse(dateTime, out result))
            {
                return new Int32[] { result.Year, result.Month, result.Day, result.Hour, result.Minute, result.Second, };
            }
            return Constants.INT_EMPTY_ARRAY;
        }
        #endregion
    }
}
