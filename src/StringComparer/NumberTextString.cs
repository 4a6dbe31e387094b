/*
 * Splits a string into alternating text and number parts so that mixed strings such as "Item 10
 * 20b" can be ordered piece by piece. NumberTextStringFactory holds a regex built from the
 * caller's separators. createTextString uses that regex to cut the input into raw pieces, and
 * parsePart turns each piece into a tagged tuple, which addElement appends to a new
 * NumberTextString in input order. The result is read by position through Length and the indexer,
 * and ToString renders it for trace output. SharedObjects holds the TraceSource instances that
 * these classes write to.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

namespace QUADATO.Harness.Common.StringComparer
{
    /// <summary>
    /// NumberText partes
    /// </summary>
    public class NumberTextString
    {
        #region private member variables
        /// <summary>
        /// Each part is a tuple. Item1 is true for a number part. Item2 holds the trimmed text, or
        /// String.Empty for numbers. Item3 holds the integers of a number part, or
        /// Constants.LONG_EMPTY_ARRAY for text. Parts keep the order in which they occur in the
        /// source string.
        /// </summary>
        private List<Tuple<Boolean, String, UInt64[]>> _parts;
        #endregion

        #region private constructors
        private NumberTextString()
        {
            this._parts = new List<Tuple<bool, String, UInt64[]>>();
        }
        #endregion

        #region properties
        internal Int32 Length { get { return this._parts.Count; } }
        /// <summary>
        /// The index must lie in 0..Length-1; otherwise the underlying List throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal Tuple<Boolean, String, UInt64[]> this[Int32 pnIdx] { get { return this._parts[pnIdx]; } }
        #endregion

        #region public methods
        /// <summary>
        /// <see cref="System.Object.ToString()"/>
        /// </summary>
        /// <returns><see cref="System.Object.ToString()"/></returns>
        public override String ToString()
        {
            // Parts are joined with "|" and the integers of a number part with ",". With any
            // non-empty separator set, "Item 10 20b" renders as "Item|10,20|b".
            var sb = new StringBuilder();
            foreach (var item in this._parts)
            {
                if (item.Item1) {
                    foreach (var num in item.Item3)
                    {
                        var asnum = (Int32)num;
                        sb.Append(asnum).Append(",");
                    }
                    sb.RemoveLastChar();
                    sb.Append("|");
                } else
                {
                    sb.Append(item.Item2).Append("|");
                }
            }
            sb.RemoveLastChar();
            return sb.ToString();
        }
        #endregion

        #region private methods
        /// <summary> adicionar parte numérica </summary>
        private void addNumber(UInt64[] panNumber)
        {
            this._parts.Add(Tuple.Create<Boolean, String, UInt64[]>(true, String.Empty, panNumber));
        }

        /// <summary> adicionar parte textual </summary>
        private void addText(String psText)
        {
            this._parts.Add(Tuple.Create<Boolean, String, UInt64[]>(false, psText, Constants.LONG_EMPTY_ARRAY));
        }

        /// <summary> adicionar parte </summary>
        private void addElement(Tuple<Boolean, String, UInt64[]> poElement)
        {
            this._parts.Add(poElement);
        }
        #endregion

        #region inner class NumberTextStringFactory
        /// <summary>
        /// Fábrica de objectos NumberTextString
        /// </summary>
        internal class NumberTextStringFactory
        {
            /// <summary>regex para partes numéricas</summary>
            private readonly Regex moRegexNumber;
            /// <summary>
            /// These hold the digit count (19) and the leading digit (9) of Int64.MaxValue,
            /// computed once in the static constructor.
            /// </summary>
            private static readonly Int32 _longMaxDigits;
            private static readonly Int32 _longMaxFirstDigit;
            private static readonly Regex soRegexInteger;

            /// <summary>static constructor</summary>
            static NumberTextStringFactory() {
                // This regex is static because it does not depend on the separators; it extracts
                // the plain digit runs inside a number part.
                soRegexInteger = new Regex(@"[0-9]+", RegexOptions.Compiled);
                var lsLongMax = Int64.MaxValue.ToString();
                _longMaxDigits = lsLongMax.Length;
                // Subtracting 48, the character code of '0', turns the leading character into its
                // digit value.
                _longMaxFirstDigit = lsLongMax[0] - 48;
            }

            /// <summary>instance constructor</summary>
            internal NumberTextStringFactory(Char[] pacSeparators)
            {
                // The pattern is a digit run followed by any number of groups made of separators
                // or spaces and then digits. With ',' as the separator, "10, 20,30" matches as one
                // number part, while a separator not followed by a digit ends the match.
                var lsb = new StringBuilder();
                lsb.Append(@"[0-9]+([ ");
                if (pacSeparators.Length > 0) {
                    foreach (var separator in pacSeparators)
                    {
                        lsb.Append(separator.ToRegexString());
                    }
                    lsb.Append(@"]+");
                }
                lsb.Append(@"[0-9]+)*[0-9]*");
                this.moRegexNumber = new Regex(lsb.ToString(), RegexOptions.Compiled);
            }

            /// <summary> separar em partes numéricas intervaladas de partes textuais </summary>
            internal NumberTextString createTextString(String psStr)
            {
                // Each match is a number part. The text from the end of the previous match
                // (loFirst), or from the start of the string for the first match, is added before
                // it. For example, "ab12cd34" yields "ab", "12", "cd", "34".
                var loNumberMatches = this.moRegexNumber.Matches(psStr);
                var laParts = new List<String>();

                Match loMatch = null;
                Match loFirst = null;
                for (Int32 i = 0; i < loNumberMatches.Count; i++)
                {
                    loMatch = loNumberMatches[i];
                    if (loFirst != null)
                    {
                        #region texto entre partes numéricas
                        var lsBetween = psStr.Substring(loFirst.Index + loFirst.Length, loMatch.Index - (loFirst.Index + loFirst.Length));
                        laParts.Add(lsBetween);
                        #endregion
                    }
                    else if (loMatch.Index > 0)
                    {
                        #region texto no inicio da string
                        laParts.Add(psStr.Substring(0, loMatch.Index));
                        #endregion
                    }
                    #region parte numérica
                    laParts.Add(loMatch.Value);
                    #endregion
                    loFirst = loMatch;
                }

                // Text after the last match is kept only if something remains after trailing
                // whitespace is trimmed. With no match at all, the whole string becomes one piece,
                // so "" yields a single text part with empty text.
                if (loMatch != null && loMatch.Index + loMatch.Length < psStr.Length)
                {
                    #region texto após a última parte numérica
                    var lsLast = psStr.Substring(loMatch.Index + loMatch.Length).TrimEnd();
                    if (lsLast.Length > 0)
                        laParts.Add(lsLast);
                    #endregion
                }
                else if (loNumberMatches.Count == 0)
                {
                    laParts.Add(psStr);
                }

                #region criar objecto NumberTextString
                var loNumberTextString = new NumberTextString();
                foreach (var part in laParts)
                {
                    loNumberTextString.addElement(this.parsePart(part));
                }
                #endregion

                SharedObjects._TraceParser.TraceInformation(
                    "NumberTextStringFactory.createTextString :: '{0}' -> '{1}'"
                    , psStr, loNumberTextString.ToString());

                return loNumberTextString;
            }

            /// <summary> analisar parte inteira </summary>
            private Tuple<Boolean, String, UInt64[]> parsePart(String psPart)
            {
                // A piece with any digit becomes a number part holding every digit run in it, with
                // separators and spaces dropped: "10, 20,30" gives [10, 20, 30]. Text pieces never
                // contain digits, because every digit run starts a number match, so they take the
                // else branch.
                var loIntegers = soRegexInteger.Matches(psPart);
                if (loIntegers.Count > 0)
                {
                    var laNums = new UInt64[loIntegers.Count];
                    for (Int32 i = 0, c = laNums.Length; i < c; i++)
                    {
                        if (UInt64.TryParse(loIntegers[i].Value, out var value))
                        {
                            laNums[i] = value;
                        } else
                        {
                            // A digit run too large for UInt64, such as twenty-one nines, becomes
                            // UInt64.MaxValue, so all oversized runs get the same value. Leading
                            // zeros vanish: "007" gives 7.
                            laNums[i] = UInt64.MaxValue;
                        }
                    }
                    return Tuple.Create<Boolean, String, UInt64[]>(true, String.Empty, laNums);
                }
                else
                {
                    // Text is trimmed on both sides, so "Item " and " Item" become the same text.
                    return Tuple.Create<Boolean, String, UInt64[]>(false, psPart.Trim(), Constants.LONG_EMPTY_ARRAY);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Clase que agrega en un sólo objecto todas las propiedas estáticas necesárias para varías clases de esta libraria.
    /// </summary>
    internal static class SharedObjects
    {
        /// <summary>
        /// Both sources are looked up by name, so their switches and listeners come from the
        /// application's trace configuration. Only the global source has autoflush set. The
        /// Stopwatch is created here but not started.
        /// </summary>
        internal static TraceSource _TraceGlobal;
        internal static TraceSource _TraceParser;
        internal static Stopwatch _Stopwatch;
        static SharedObjects()
        {
            _TraceGlobal = new TraceSource("StringComparer.TraceGlobal");
            _TraceParser = new TraceSource("StringComparer.TraceParser");
            _TraceGlobal.SetWritersAutoflush(true);
            _Stopwatch = new Stopwatch();
        }
    }
}
