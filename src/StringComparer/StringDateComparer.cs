/*
 * Orders strings as calendar dates by reducing each one to a [year, month, day] array. ParseDate
 * first tries DateTime.Parse with the comparer's culture and, on any exception, falls back to
 * ParseDateManual. ParseDateManual takes the three digit runs of the string and moves them into
 * year, month and day positions, using the culture's short date pattern order from GetYmd. Compare
 * parses both strings on every call and compares the triples field by field. The per-culture
 * results of GetYmd, GetRegex and GetBackupRegex are computed once and kept in static
 * dictionaries, each locked while it is read or filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace QUADATO.Harness.Common.StringComparer
{
    /// <summary>
    /// String Date Comparer
    /// </summary>
    internal class StringDateComparer : ComparerBase, IComparer<String>
    {
        #region fields
        /// <summary>
        /// The regex and format-order caches are static, keyed by culture name, and filled lazily
        /// under their own locks.
        /// </summary>
        private static Regex _StatRegexNumber;
        private static Dictionary<String, Regex> _StatRegexDates;
        private static Dictionary<String, Regex> _BackupRegexDates;
        private static Dictionary<String, DateFormatOrder> _StatYmdOrders;
        #endregion

        #region constructors
        static StringDateComparer()
        {
            _StatRegexNumber = new Regex(@"[0-9]+", RegexOptions.Compiled);
            _StatRegexDates = new Dictionary<String, Regex>();
            _BackupRegexDates = new Dictionary<String, Regex>();
            _StatYmdOrders = new Dictionary<String, DateFormatOrder>();
        }

        internal StringDateComparer() : this(Thread.CurrentThread.CurrentCulture)
        { }

        internal StringDateComparer(CultureInfo culture) : base(culture)
        { }
        #endregion

        #region methods
        /// <summary>
        /// <see cref="IComparer&lt;string&gt;.Compare(string, string)"/>
        /// </summary>
        /// <param name="X">First <see cref="String"/> to compare</param>
        /// <param name="Y">Second <see cref="String"/> to compare</param>
        /// <returns>An <see cref="Int32"/> to indicate relative order</returns>
        public Int32 Compare(String X, String Y)
        {
            // Both strings are parsed on every call, so sorting through this comparer repeats the
            // parsing for each comparison; SortDate parses each item only once.
            var laX = this.ParseDate(X);
            var laY = this.ParseDate(Y);
            SharedObjects._TraceParser.TraceInformation(
                    "DateComparer.Compare :: {0} -> '{1}' [{2}]"
                    , X, laX != null && laX.Length > 0 ? laX.toString() : "null", Culture.Name
                    );
            SharedObjects._TraceParser.TraceInformation(
                    "DateComparer.Compare :: {0} -> '{1}' [{2}]"
                    , Y, laY != null && laY.Length > 0 ? laY.toString() : "null", Culture.Name
                    );
            // Anything that is not a full year-month-day triple sorts before the valid dates, as in
            // SortDate, and equal to other unparseable strings.
            if (laX.Length == 3 && laY.Length == 3)
            {
                // Year, then month, then day decide the order: [2020, 5, 1] against [2020, 12, 1]
                // returns -1 at the month.
                for (Int32 i = 0; i < laX.Length; i++)
                {
                    if (laX[i] < laY[i])
                        return -1;
                    else if (laX[i] > laY[i])
                        return 1;
                }
                return 0;
            }
            return (laX.Length == 3) ? 1 : ((laY.Length == 3) ? -1 : 0);
        }

        /// <summary>
        ///converter string in <see cref="DateTime"/> object
        /// </summary>
        /// <param name="Date"><see cref="String"/> date</param>
        /// <param name="Culture"><see cref="CultureInfo"/></param>
        /// <returns><see cref="DateTime"/> object</returns>
        internal static Int32[] ParseDate(String Date, CultureInfo Culture)
        {
            try
            {
                // DateTime.Parse accepts a time of day in the input, which is then discarded. Any
                // exception, including ArgumentNullException for null and FormatException, leads
                // to the manual parse, which maps null to an empty string.
                var dt = DateTime.Parse(Date, Culture);
                return new Int32[] { dt.Year, dt.Month, dt.Day };
            }
            catch (Exception)
            {
                return ParseDateManual(Date, Culture);
            }
        }
        
        /// <summary>gets <see cref="DateFormatOrder"/> structure</summary>
        internal static DateFormatOrder ParseYearFirstMonthBeforeDay(CultureInfo Culture)
        {
            // In the default value both flags are false, which means day first. A pattern that
            // starts with y but does not split into exactly three parts is therefore treated as
            // day-month-year.
            var loYMD = default(DateFormatOrder);
            var locSeps = new String[] { Culture.DateTimeFormat.DateSeparator, };
            // Only the first letter of the short date pattern is checked, ignoring case:
            // "dd.MM.yyyy" gives day before month, and "M/d/yyyy" gives month before day.
            if (Culture.DateTimeFormat.ShortDatePattern.StartsWith("d", StringComparison.OrdinalIgnoreCase))
            {
                loYMD.MonthBeforeDay = false;
                loYMD.YearFirst = false;
            }
            else if (Culture.DateTimeFormat.ShortDatePattern.StartsWith("m", StringComparison.OrdinalIgnoreCase))
            {
                loYMD.MonthBeforeDay = true;
                loYMD.YearFirst = false;
            }
            else
            {
                //-obter partes do formato short date pattern
                var laParts = Culture.DateTimeFormat.ShortDatePattern.Split(locSeps, StringSplitOptions.RemoveEmptyEntries);

                #region 2do caso -  e.g., ja-JP
                #region 3 days o months fmt - year first, month before day
                // For a year-first pattern such as "yyyy/MM/dd" split on "/", the second part
                // decides: "MM" sets MonthBeforeDay and "dd" clears it.
                if (laParts.Length == 3)
                {
                    loYMD.YearFirst = true;
                    if (laParts[1].StartsWith("d", StringComparison.OrdinalIgnoreCase))
                    {
                        loYMD.MonthBeforeDay = false;
                    }
                    else
                    {
                        loYMD.MonthBeforeDay = true;
                    }
                }
                #endregion
                #endregion
            }
            return loYMD;
        }
        
        /// <summary>converter string in <see cref="DateTime"/> object</summary>
        /// <param name="Date"><see cref="String"/> date</param>
        /// <returns><see cref="DateTime"/> object</returns>
        internal Int32[] ParseDate(string Date)
        {
            return ParseDate(Date, this.Culture);
        }
        
        /// <summary>
        /// Parses the date manual.
        /// </summary>
        /// <param name="Date">The date.</param>
        /// <param name="Culture">The culture.</param>
        /// <returns>Int32[]</returns>
        internal static Int32[] ParseDateManual(String Date, CultureInfo Culture)
        {
            #region regra de transformação
            /*  0  1  2
                y  m  d    operações
                YMD > ymd
                D   <-
                Dm  ->  <-
                yMD <-
                MyD <-  ->
             */
            #endregion
            var matches = _StatRegexNumber.Matches(Date ?? string.Empty);
            // Exactly three digit runs that fit an int are required; anything else returns the
            // shared empty array, which Compare sorts before the valid dates.
            if (matches.Count == 3 && matches.Cast<Match>().All(m => int.TryParse(m.Value, out _)))
            {
                // The values are read in input order and then moved into year, month and day
                // positions.
                var result = new Int32[] { int.Parse(matches[0].Value), int.Parse(matches[1].Value), int.Parse(matches[2].Value) };
                // A first value above 31 is taken as the year. If the middle value then cannot be
                // a month, it swaps with the last: "2020-25-03" gives [2020, 3, 25].
                if (result[0] > 31)
                {
                    //-D > ymd
                    if (result[1] > 12)
                    {
                        //-Dm -> md
                        HelperMethods.SwapInts(ref result[1], ref result[2]);
                    }
                }
                else
                {
                    {//-não é um ano no primeiro membro
                        // Otherwise the last value is taken as the year, so a first value of 31 or
                        // less is never treated as a year. Month-first cultures read [m, d, y],
                        // and the two swaps give [y, d, m] and then [y, m, d]. Day-first cultures
                        // read [d, m, y], and one swap gives [y, m, d].
                        if (GetYmd(Culture).MonthBeforeDay)
                        {
                            HelperMethods.SwapInts(ref result[0], ref result[2]);
                            HelperMethods.SwapInts(ref result[1], ref result[2]);
                            //-m é a última parte
                        }
                        else
                        {
                            HelperMethods.SwapInts(ref result[0], ref result[2]);
                            //-d é a última parte
                        }
                    }
                    // A month above 12 means day and month came the other way round. Under a
                    // month-first culture, "13/05/2020" becomes [2020, 13, 5] and then [2020, 5,
                    // 13].
                    if (result[1] > 12)
                    {
                        HelperMethods.SwapInts(ref result[1], ref result[2]);
                    }
                }
                return result;
            }
            // The same shared empty array is returned for every input that fails, so callers
            // compare it by Length, never by contents.
            return Constants.INT_EMPTY_ARRAY;
        }
        internal static Regex GetRegex(CultureInfo Culture)
        {
            // The regex is compiled once per culture name and kept for the life of the process;
            // the lock on the dictionary covers both the check and the insert.
            lock (_StatRegexDates)
            {
                if (!_StatRegexDates.ContainsKey(Culture.Name))
                {
                    var _RegexDate = new Regex(CreateDateRegex(Culture), RegexOptions.Compiled);
                    _StatRegexDates.Add(Culture.Name, _RegexDate);
                }
                return _StatRegexDates[Culture.Name];
            }
        }
        internal static Regex GetBackupRegex(CultureInfo Culture)
        {
            lock (_BackupRegexDates)
            {
                if (!_BackupRegexDates.ContainsKey(Culture.Name))
                {
                    var _RegexDate = new Regex(CreateBackupDateRegex(Culture), RegexOptions.Compiled);
                    _BackupRegexDates.Add(Culture.Name, _RegexDate);
                }
                return _BackupRegexDates[Culture.Name];
            }
        }

        /// <summary>
        /// Gets the ymd.
        /// </summary>
        /// <param name="Culture">The culture.</param>
        /// <returns>dateFormat</returns>
        internal static DateFormatOrder GetYmd(CultureInfo Culture)
        {
            // The order is derived from the first CultureInfo seen with a given name; later
            // objects with that name reuse it even if their patterns differ.
            lock (_StatYmdOrders)
            {
                if (!_StatYmdOrders.ContainsKey(Culture.Name))
                {
                    var result = ParseYearFirstMonthBeforeDay(Culture);
                    _StatYmdOrders.Add(Culture.Name, result);
                }
                return _StatYmdOrders[Culture.Name];
            }
        }
        
        private static String CreateDateRegex(CultureInfo Culture)
        {
            var lsb = new StringBuilder();
            // Matches either a four-digit year followed by two one- or two-digit numbers, or two
            // such numbers followed by a four-digit year, with the culture's date separator and
            // spaces between them.
            lsb.Append(@"([").Append(Culture.DateTimeFormat.DateSeparator).Append(@"]*[0-9]{4,4}[ ]*[")
                .Append(Culture.DateTimeFormat.DateSeparator).Append(@"]*[ ]*[0-9]{1,2}[ ]*[")
                .Append(Culture.DateTimeFormat.DateSeparator).Append(@"]+[ ]*[0-9]{1,2})|([")
                .Append(Culture.DateTimeFormat.DateSeparator).Append(@"]*[0-9]{1,2}[ ]*[")
                .Append(Culture.DateTimeFormat.DateSeparator).Append(@"]+[ ]*[0-9]{1,2}[ ]*[")
                .Append(Culture.DateTimeFormat.DateSeparator).Append(@"]*[ ]*[0-9]{4,4})");
            return lsb.ToString();
        }
        private static String CreateBackupDateRegex(CultureInfo Culture)
        {
            var lsb = new StringBuilder();
            // Matches the same two shapes as CreateDateRegex, but any character other than the
            // time separator, a digit or an ASCII letter may separate the numbers, so dates
            // written with a different separator still match.
            lsb.Append(@"([0-9]{4,4}[ ]*[^").Append(Culture.DateTimeFormat.TimeSeparator).Append("0123456789")
                .Append("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ]*[ ]*")
                .Append(@"[0-9]{1,2}[ ]*[^").Append(Culture.DateTimeFormat.TimeSeparator).Append("0123456789")
                .Append("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ]+[ ]*[0-9]{1,2})|([0-9]{1,2}[ ]*[^")
                .Append(Culture.DateTimeFormat.TimeSeparator).Append("0123456789")
                .Append("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ]+[ ]*[0-9]{1,2}[ ]*[^")
                .Append(Culture.DateTimeFormat.TimeSeparator).Append("0123456789")
                .Append("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ]*[ ]*[0-9]{4,4})");
            return lsb.ToString();
        }
        #endregion
    }
}
