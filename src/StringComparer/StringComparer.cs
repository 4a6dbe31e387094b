/*
 * Hands out IComparer<String> instances that order strings as booleans, times, dates, date-times,
 * decimals, integers or mixed text and numbers, and sorts whole sequences the same way. The plain
 * properties build a new comparer on every read. The ByCulture methods and TextNumberComparer
 * instead return one shared instance per key, stored in static dictionaries and filled under a
 * lock on each dictionary. The Sort methods parse each string once into a key, sort the pairs with
 * List.Sort and yield the original strings. Because the yielding happens in iterators, parsing and
 * sorting start only when the result is enumerated and run again on each enumeration. GetList
 * exposes the text-number splitting step on its own.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Globalization;
using System.Threading.Tasks;

namespace QUADATO.Harness.Common.StringComparer
{
    /// <summary>
    /// String Comparer
    /// </summary>
    public class StringComparer
    {
        /// <summary>
        /// Separates the parts of the cache key built in TextNumberComparer.
        /// </summary>
        internal const String S_NUMBERTEXT_COMPARER_KEY_SEPARATOR = "^";

        #region private fields
        #region readonly
        /// <summary>
        /// Static caches keyed by culture name are plain dictionaries, each locked while it is read
        /// or filled.
        /// </summary>
        private static Dictionary<String, StringTimeComparer> _TimeComparers;
        private static Dictionary<String, StringDateComparer> _DateComparers;
        private static Dictionary<String, StringDateTimeComparer> _DateTimeComparers;
        private static Dictionary<String, StringNumberComparer> _NumberComparers;
        private static Dictionary<String, StringIntegerComparer> _IntegerComparers;
        /// <summary>
        /// Unlike the other caches, this one is keyed by the composite string from
        /// TextNumberComparer, not by culture name alone.
        /// </summary>
        private static Dictionary<String, StringTextNumberComparer> _RegularComparers;
        #endregion
        #endregion

        #region constructors
        /// <summary>static constructor</summary>
        static StringComparer()
        {
            _TimeComparers = new Dictionary<String, StringTimeComparer>();
            _DateComparers = new Dictionary<String, StringDateComparer>();
            _DateTimeComparers = new Dictionary<String, StringDateTimeComparer>();
            _NumberComparers = new Dictionary<String, StringNumberComparer>();
            _IntegerComparers = new Dictionary<String, StringIntegerComparer>();
            _RegularComparers = new Dictionary<String, StringTextNumberComparer>();
        }

        /// <summary>private constructor</summary>
        private StringComparer()
        { }
        #endregion

        #region public properties
        /// <summary>
        /// Gets a StringComparer ordering  boolean strings.
        /// </summary>
        public static IComparer<String> StringBoolComparer
        {
            // Every read returns a new instance; nothing is cached.
            get { return new StringBoolComparer(); }
        }

        /// <summary>
        /// Gets a StringComparer ordering  time strings.
        /// </summary>
        public static IComparer<String> TimeComparer
        {
            get { return new StringTimeComparer(); }
        }

        /// <summary>
        /// Gets a StringComparer ordering time strings.
        /// </summary>
        public static IComparer<String> TimeComparerByCulture(CultureInfo Culture)
        {
            // Returns the instance cached under Culture.Name. Distinct CultureInfo objects with
            // the same name share one comparer, built from whichever object reached it first. A
            // null culture throws NullReferenceException when its Name is read.
            return TimeComparerGetOrCreateNew(Culture);
        }

        /// <summary>
        /// Gets a StringComparer ordering  date strings.
        /// </summary>
        public static IComparer<String> DateComparer
        {
            // The parameterless constructor binds the comparer to the calling thread's culture at
            // the moment of the read, so the same property can yield comparers that behave
            // differently on different threads.
            get { return new StringDateComparer(); }
        }

        /// <summary>
        /// Gets a StringComparer ordering date strings.
        /// </summary>
        public static IComparer<String> DateComparerByCulture(CultureInfo Culture)
        {
            return DateComparerGetOrCreateNew(Culture);
        }

        /// <summary>
        /// Gets a StringComparer ordering date strings.
        /// </summary>
        public static IComparer<String> DateTimeComparer
        {
            // As with DateComparer, the culture is the calling thread's culture at read time.
            get { return new StringDateTimeComparer(); }
        }

        /// <summary>
        /// Gets a StringComparer ordering date strings.
        /// </summary>
        public static IComparer<String> DateTimeComparerByCulture(CultureInfo Culture)
        {
            return DateTimeComparerGetOrCreateNew(Culture);
        }

        /// <summary>
        /// Gets a StringComparer ordering decimal strings.
        /// </summary>
        public static IComparer<String> NumberComparer
        {
            get { return new StringNumberComparer(); }
        }

        /// <summary>
        /// Gets a StringComparer ordering decimal strings.
        /// </summary>
        public static IComparer<String> NumberComparerByCulture(CultureInfo Culture)
        {
            return NumberComparerGetOrCreateNew(Culture);
        }

        /// <summary>
        /// Gets a StringComparer ordering integer strings.
        /// </summary>
        public static IComparer<String> IntegerComparer
        {
            get { return new StringIntegerComparer(); }
        }

        /// <summary>
        /// Gets a StringComparer ordering integer strings.
        /// </summary>
        public static IComparer<String> IntegerComparerByCulture(CultureInfo Culture)
        {
            return IntegerComparerGetOrCreateNew(Culture);
        }
        #endregion

        #region public static methods

        #region TextNumberComparer(Culture,Separators,ShorterIsSmaller)
        /// <summary>
        /// Gets a StringComparer for numberString intervaled with separators
        /// </summary>
        /// <param name="Culture">CultureInfo</param>
        /// <param name="Separators">Char[]</param>
        /// <param name="ShorterIsSmaller">ShorterIsSmaller</param>
        /// <param name="NumberBeforeText">NumberBeforeText</param>
        /// <returns></returns>
        public static IComparer<String> TextNumberComparer(CultureInfo Culture, Char[] Separators, Boolean ShorterIsSmaller, Boolean NumberBeforeText)
        {
            // The key records the culture name, the separators in sorted order and both flags, so
            // the same separators given in any order map to one cached comparer. For example,
            // "en-US", { '.', '-' }, true, false gives "en-US^-.^^True^False", because '-' sorts
            // before '.' and a Boolean appends as "True" or "False". Repeated separators stay in
            // the key, so { '.', '.' } and { '.' } get separate comparers.
            var loStringBuilder = new StringBuilder();
            loStringBuilder.Append(Culture.Name).Append(S_NUMBERTEXT_COMPARER_KEY_SEPARATOR);
            foreach (var separator in Separators.OrderBy(c => c))
            {
                loStringBuilder.Append(separator);
            }
            loStringBuilder.Append(S_NUMBERTEXT_COMPARER_KEY_SEPARATOR);
            loStringBuilder.Append(S_NUMBERTEXT_COMPARER_KEY_SEPARATOR).Append(ShorterIsSmaller);
            loStringBuilder.Append(S_NUMBERTEXT_COMPARER_KEY_SEPARATOR).Append(NumberBeforeText);
            var lsKey = loStringBuilder.ToString();
            // Lookup and insert happen under one lock on the dictionary, so concurrent callers
            // with the same key receive the same instance.
            lock (_RegularComparers)
            {
                if (_RegularComparers.ContainsKey(lsKey))
                {
                    return _RegularComparers[lsKey];
                }
                else
                {
                    // The caller's array is passed on in its original order; only the key uses the
                    // sorted order.
                    var loComparer = new StringTextNumberComparer(Separators, Culture, ShorterIsSmaller, NumberBeforeText);
                    _RegularComparers.Add(lsKey, loComparer);

                    return loComparer;
                }
            }
        }

        /// <summary>
        /// Gets a StringComparer for numberString intervaled with separators
        /// </summary>
        /// <returns></returns>
        public static IComparer<String> TextNumberComparer_Default() => TextNumberComparer(Thread.CurrentThread.CurrentCulture, new[] { '.', ',', '-' }, true, true);
        #endregion

        /// <summary>
        /// Gets a StringComparer for numberString intervaled with separators.
        /// Ex.: "Item10.45,35" larger than "Item5.22,4"
        /// </summary>
        public static IComparer<String> TextDoubleComparer(CultureInfo culture, Boolean IgnoreSpaces, Boolean NumberBeforeText, Boolean ShorterIsSmaller)
        {
            // A new comparer is built on every call; nothing is cached. Here NumberBeforeText
            // comes before ShorterIsSmaller, the reverse of the order in TextNumberComparer.
            return new StringTextDoubleComparer(culture, IgnoreSpaces)
            {
                NumberBeforeText = NumberBeforeText,
                ShorterIsSmaller = ShorterIsSmaller
            };
        }
        
        /// <summary>
        /// Gets a StringComparer for numberString intervaled with separators
        /// </summary>
        public static IComparer<String> TextDoubleComparer_Default()
        {
            // Uses the calling thread's current culture, with IgnoreSpaces, NumberBeforeText and
            // ShorterIsSmaller all true.
            return new StringTextDoubleComparer(Thread.CurrentThread.CurrentCulture, true)
            {
                NumberBeforeText = true,
                ShorterIsSmaller = true
            };
        }
        #endregion

        #region private static methods sorting
        /// <summary> helper method de ordenação de qualquer strings </summary>
        /// <typeparam name="T">tipo genérico resultante da avaliação da string em causa</typeparam>
        /// <param name="Source">IEnumerable com items a ordenar</param>
        /// <param name="Parser">método para criar objecto para comparação</param>
        /// <param name="Comparer">método de comparação de objectos do tipo genérico</param>
        /// <param name="Culture">CultureInfo</param>
        /// <returns>IEnumerable</returns>
        private static IEnumerable<string> Sort<T>(IEnumerable<String> Source, Func<string, T> Parser, Func<T, T, Int32> Comparer, CultureInfo Culture)
        {
            // Each string is parsed exactly once into a key pair, so the comparison delegate works
            // on parsed values instead of reparsing on every comparison as the Compare methods of
            // the date comparers do. Because this is an iterator, the body runs at the first
            // MoveNext, not when the public Sort methods return.
            var loCompleteList = new List<KeyValuePair<string, T>>();
            KeyValuePair<string, T> loPair;

            #region criar lista para ordenação
            foreach (var item in Source)
            {
                var loProp = Parser(item);
                loPair = new KeyValuePair<string, T>(item, loProp);
                loCompleteList.Add(loPair);
            }
            #endregion

            #region debug
            if (SharedObjects._TraceParser.Switch != null && (Int32)SharedObjects._TraceParser.Switch.Level <= (Int32)SourceLevels.Information)
            {
                #region log lista não ordenada
                var lsTypeName = typeof(T).Name;
                loCompleteList.ForEach(item =>
                    SharedObjects._TraceParser.TraceInformation(
                        "StringComparer.sort<{0}> :: {1} -> '{2}' [{3}]"
                        , lsTypeName, item.Key, item.Value.ToString(), Culture?.Name ?? "null"
                        )
                    );
                #endregion
            }
            #endregion

            #region ordenar lista
            // List.Sort is not stable, so strings whose keys compare equal may come out in any
            // order relative to each other.
            loCompleteList.Sort((item1, item2) => Comparer(item1.Value, item2.Value));
            #endregion

            #region gerar lista ordenada - iterador
            foreach (var item in loCompleteList)
            {
                // Only the original strings are yielded; the parsed keys are dropped.
                yield return item.Key;
            }
            #endregion
        }
        #endregion

        #region public static methods sorting
        /// <summary> Ordenação de strings que comtêm tempo </summary>
        /// <param name="Source">IEnumerable{string}</param>
        /// <param name="Culture">CultureInfo</param>
        public static IEnumerable<string> SortTime(IEnumerable<String> Source, CultureInfo Culture)
        {
            #region Componentes para ordenação
            // A new StringTimeComparer for Culture is built on each call instead of being taken
            // from the cache. Its ParseTime supplies the keys, and NumberSequenceComparer orders
            // them.
            var loComp = new StringTimeComparer(Culture);
            var loNscComp = new NumberSequenceComparer();
            #endregion
            return Sort(Source,
                (string timeString) => loComp.ParseTime(timeString),
                (item1, item2) => loNscComp.Compare(item1, item2),
                Culture);
        }

        /// <summary> Ordenação de strings que comtêm data </summary>
        /// <param name="Source">IEnumerable{string}</param>
        /// <param name="Culture">CultureInfo</param>
        public static IEnumerable<string> SortDate(IEnumerable<String> Source, CultureInfo Culture)
        {
            #region Componentes para ordenação
            // ParseDate yields [year, month, day], or an empty array for input it cannot read;
            // NumberSequenceComparer orders these arrays.
            var loComp = new StringDateComparer(Culture);
            var loNscComp = new NumberSequenceComparer();
            #endregion
            return Sort(Source,
                (string dateString) => loComp.ParseDate(dateString),
                (item1, item2) => loNscComp.Compare(item1, item2),
                Culture);
        }

        /// <summary> Ordenação de strings que comtêm data e tempo </summary>
        /// <param name="Source">IEnumerable{string}</param>
        /// <param name="Culture">CultureInfo</param>
        public static IEnumerable<string> SortDateTime(IEnumerable<String> Source, CultureInfo Culture)
        {
            #region Componentes para ordenação
            var loNscComp = new NumberSequenceComparer();
            #endregion
            // The static parser is called directly with Culture, so no comparer object is created.
            // Each key has six fields or none.
            return Sort(Source,
                (string dateTimeString) => StringDateTimeComparer.ParseDateTimeManual(dateTimeString, Culture),
                (item1, item2) => loNscComp.Compare(item1, item2),
                Culture);
        }

        /// <summary> Ordenação de strings que comtêm números com separador de decimais </summary>
        /// <param name="Source">IEnumerable{string}</param>
        /// <param name="Culture">CultureInfo</param>
        public static IEnumerable<string> SortNumber(IEnumerable<String> Source, CultureInfo Culture)
        {
            #region Componentes para ordenação
            var loComp = new StringNumberComparer(Culture);
            #endregion
            // Comparing with < and > yields -1, 0 or 1 without subtracting parsed values.
            return Sort(Source,
                (string numberString) => loComp.ParseNumber(numberString),
                (item1, item2) => item1 < item2 ? -1 : item1 > item2 ? 1 : 0,
                Culture);
        }

        /// <summary> Ordenação de strings que comtêm números inteiros </summary>
        /// <param name="Source">IEnumerable{string}</param>
        /// <param name="Culture">CultureInfo</param>
        public static IEnumerable<string> SortInteger(IEnumerable<String> Source, CultureInfo Culture)
        {
            #region Componentes para ordenação
            var loComp = new StringIntegerComparer(Culture);
            #endregion
            return Sort(Source,
                (string integerString) => loComp.ParseInteger(integerString),
                (item1, item2) => item1 < item2 ? -1 : item1 > item2 ? 1 : 0,
                Culture);
        }

        /// <summary> Ordenação de strings que se intercalam números com texto </summary>
        /// <param name="Source">IEnumerable{string}</param>
        /// <param name="Culture">CultureInfo</param>
        /// <param name="Separators">array de char para separar partes de numeros das de textos</param>
        /// <param name="ShorterIsSmaller">true se string mais curta é menor</param>
        /// <param name="NumberBeforeText">true se strings comecadas por numeros estão cima</param>
        /// <param name="Parallel"></param>
        public static IEnumerable<string> SortTextNumber(IEnumerable<String> Source, CultureInfo Culture, Char[] Separators, Boolean ShorterIsSmaller, Boolean NumberBeforeText, Boolean Parallel)
        {
            #region Componentes para ordenação
            // This method is itself an iterator, so even the factory and the comparer are created
            // only when enumeration starts. A new factory, and with it a new compiled regex, is
            // built on every enumeration; it is not shared with the TextNumberComparer cache.
            var loCompleteList = new List<KeyValuePair<string, NumberTextString>>();
            var loFact = new NumberTextString.NumberTextStringFactory(Separators);
            var loNtsc = new StringNumTxtComparer(Culture, ShorterIsSmaller, NumberBeforeText);
            #endregion

            #region parallel processing
            // Without AsOrdered, PLINQ does not keep the Source order in the list. Since the list
            // is sorted next, only the relative order of equal items can differ. One factory
            // serves all worker threads. The trace dump of parsed items is written only on the
            // sequential path.
            if (Parallel)
                loCompleteList = Source.AsParallel().Select(item => new KeyValuePair<string, NumberTextString>(item, loFact.createTextString(item))).ToList();
            #endregion
            #region non parallel processing
            else
            {
                foreach (var item in Source)
                {
                    loCompleteList.Add(new KeyValuePair<string, NumberTextString>(item, loFact.createTextString(item)));
                }
                #region debug
                if ((Int32)SharedObjects._TraceParser.Switch.Level <= (Int32)SourceLevels.Information)
                {
                    #region log lista não ordenada
                    loCompleteList.ForEach(item =>
                        SharedObjects._TraceParser.TraceInformation(
                            "StringComparer.sortTextNumber :: '{0}' -> '{1}' [{2}]"
                            , item.Key, item.Value.ToString(), Culture?.Name ?? "null"
                            )
                        );
                    #endregion
                }
                #endregion
            }
            #endregion
            #region ordenar lista
            // Items are compared on their parsed NumberTextString values by a StringNumTxtComparer
            // built from the caller's culture and flags; the separators served only for splitting.
            loCompleteList.Sort((item1, item2) => loNtsc.Compare(item1.Value, item2.Value));
            #endregion
            #region gerar lista ordenada - iterador
            foreach (var item in loCompleteList)
            {
                yield return item.Key;
            }
            #endregion
        }
        #endregion public static methods sorting

        #region static methods
        /// <summary> get NumberTextString List </summary>
        internal static List<KeyValuePair<String,NumberTextString>> GetList(IEnumerable<String> Source, Char[] Separators, Boolean Multithread)
        {
            // Runs the same split as SortTextNumber, but eagerly and without sorting, and returns
            // (original, parsed) pairs. With Multithread the pairs may come back in a different
            // order than Source; the sequential path keeps the Source order.
            var loCompleteList = new List<KeyValuePair<String, NumberTextString>>();
            #region Componentes para ordenação
            var loFact = new NumberTextString.NumberTextStringFactory(Separators);
            #endregion
            #region parallel processing
            if (Multithread)
                loCompleteList = Source.AsParallel().Select(item => new KeyValuePair<string, NumberTextString>(item, loFact.createTextString(item))).ToList();
            #endregion
            #region non parallel processing
            else
            {
                foreach (var item in Source)
                {
                    loCompleteList.Add(new KeyValuePair<string, NumberTextString>(item, loFact.createTextString(item)));
                }
            }
            #endregion
            return loCompleteList;
        }

        /// <summary>
        /// The check and the insert run under a lock on the dictionary itself, so each culture name
        /// gets exactly one instance even with concurrent callers. Later calls for that name return
        /// that instance whichever CultureInfo object they pass. The methods below repeat this
        /// pattern for their own caches.
        /// </summary>
        internal static StringTimeComparer TimeComparerGetOrCreateNew(CultureInfo Culture)
        {
            lock (_TimeComparers)
            {
                if (!_TimeComparers.ContainsKey(Culture.Name))
                {
                    var loComparer = new StringTimeComparer(Culture);
                    _TimeComparers.Add(Culture.Name, loComparer);
                    return loComparer;
                }
                return _TimeComparers[Culture.Name];
            }
        }
        internal static StringDateComparer DateComparerGetOrCreateNew(CultureInfo Culture)
        {
            lock (_DateComparers)
            {
                if (!_DateComparers.ContainsKey(Culture.Name))
                {
                    var loComparer = new StringDateComparer(Culture);
                    _DateComparers.Add(Culture.Name, loComparer);
                    return loComparer;
                }
                return _DateComparers[Culture.Name];
            }
        }
        internal static StringDateTimeComparer DateTimeComparerGetOrCreateNew(CultureInfo Culture)
        {
            lock (_DateTimeComparers)
            {
                if (!_DateTimeComparers.ContainsKey(Culture.Name))
                {
                    var loComparer = new StringDateTimeComparer(Culture);
                    _DateTimeComparers.Add(Culture.Name, loComparer);
                    return loComparer;
                }
                return _DateTimeComparers[Culture.Name];
            }
        }
        /// <summary>
        /// Private, unlike the three methods above; in this file it is reached only through
        /// NumberComparerByCulture, as the integer version is through IntegerComparerByCulture.
        /// </summary>
        private static StringNumberComparer NumberComparerGetOrCreateNew(CultureInfo Culture)
        {
            lock (_NumberComparers)
            {
                if (!_NumberComparers.ContainsKey(Culture.Name))
                {
                    var loComparer = new StringNumberComparer(Culture);
                    _NumberComparers.Add(Culture.Name, loComparer);
                    return loComparer;
                }
                return _NumberComparers[Culture.Name];
            }
        }
        private static StringIntegerComparer IntegerComparerGetOrCreateNew(CultureInfo Culture)
        {
            lock (_IntegerComparers)
            {
                if (!_IntegerComparers.ContainsKey(Culture.Name))
                {
                    var loComparer = new StringIntegerComparer(Culture);
                    _IntegerComparers.Add(Culture.Name, loComparer);
                    return loComparer;
                }
                return _IntegerComparers[Culture.Name];
            }
        }
        #endregion
    }
}
