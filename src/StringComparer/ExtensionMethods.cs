/*
 * Small helpers for the comparer code. They cover trace output, trimming and slicing of strings,
 * and lookups in regex match collections ordered by index. There are also random date and time
 * text builders for test data, and reading the day/month/year order from a culture. The methods
 * are independent of each other, except that toString and RemoveLastChar are used by other members
 * and ToRegexString uses Constants.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System;

namespace QUADATO.Harness.Common.StringComparer
{
	public static class ExtensionMethods
	{
		private static Regex _RegexNumbers;

		static ExtensionMethods()
		{
			_RegexNumbers = new Regex("[0-9]");
		}

		/// <summary>
		/// Only TextWriterTraceListener instances whose Writer is a StreamWriter are changed. Other
		/// listeners are skipped.
		/// </summary>
		public static void SetWritersAutoflush(this TraceSource traceSource, bool autoflush)
		{
			foreach (object item in traceSource.Listeners)
			{
				TextWriterTraceListener listener = item as TextWriterTraceListener;
				if (listener == null)
				{
					continue;
				}
				StreamWriter writer = listener.Writer as StreamWriter;
				if (writer != null)
				{
					writer.AutoFlush = autoflush;
				}
			}
		}

		public static void TraceParsedIntArray(this TraceSource traceSource, string valueToParse, int[] parsedArray, CultureInfo usedCulture, string source)
		{
			// Any exception while formatting or writing the trace is swallowed, so tracing never
			// stops a parse. An empty or null array is shown as "null".
			try
			{
                traceSource.TraceInformation("{0} :: {1} -> '{2}'. [{3}]",
                    new object[] { source, valueToParse,
                    parsedArray != null && parsedArray.Length > 0 ? parsedArray.toString() : "null",
                    usedCulture != null ? usedCulture.Name : "null"
                    });
			}
			catch(Exception)
			{
			}
		}

		public static void TraceParsedTextNumber(this TraceSource traceSource, string valueToParse, NumberTextString parsedValue, CultureInfo usedCulture, string source)
		{
			try
			{
                traceSource.TraceInformation("{0} :: {1} -> '{2}'. [{3}]",
                    new object[] { source, valueToParse, parsedValue, usedCulture != null ? usedCulture.Name : "null"});
			}
            catch (Exception)
			{
			}
		}

		/// <summary>
		/// Each pass removes at most one prefix or one suffix per string, and passes repeat until
		/// nothing changes. Example: "--a-" trimmed by "-" becomes "-a-", then "a-", then "a". If
		/// the text equals a prefix or is shorter, the result is empty.
		/// </summary>
		public static string TrimStrings(this string psString, params string[] pasStringsToTrim)
		{
            bool lbOnceMore;
            do
			{
                lbOnceMore = false;
                foreach (var str in pasStringsToTrim)
                {
                    int lnIdxStart = psString.IndexOf(str);
                    // The prefix is checked at the first occurrence and the suffix at the last, so
                    // "a-b-" with "-" gives "a-b".
                    int lnIdxEnd = psString.LastIndexOf(str);
                    if (lnIdxStart == 0)
                    {
                        if (psString.Length > str.Length)
                        {
                            psString = psString.Substring(str.Length);
                            lbOnceMore = true;
                        }
                        else
                        {
                            return string.Empty;
                        }
                    }
                    else if ((lnIdxEnd > 0) && (lnIdxEnd == (psString.Length - str.Length)))
                    {
                        psString = psString.Substring(0, lnIdxEnd);
                        lbOnceMore = true;
                    }
                }
            } while (lbOnceMore);
            return psString;
		}

		public static int IndexOfFirst<T>(this IEnumerable<T> poSet, Func<T, bool> poSelector)
		{
			var lnIdx = 0;
			foreach (var poData in poSet)
			{
				if (poSelector.Invoke(poData))
				{
					return lnIdx;
				}
				lnIdx++;
			}
			return -1;
		}

		public static int IndexOfLast<T>(this IEnumerable<T> poSet, Func<T, bool> poSelector)
		{
			var lnIdx = 0;
			var lnIdxLast = -1;
			foreach (var poData in poSet)
			{
				if (poSelector.Invoke(poData))
				{
					lnIdxLast = lnIdx;
				}
				lnIdx++;
			}
			return lnIdxLast;
		}

		/// <summary>
		/// Counts the matches that lie fully between the two indexes. The flags decide whether a
		/// match may start exactly on pnLeftIndex or end exactly on pnRightIndex. Matches that
		/// start before the left bound are skipped rather than ending the scan.
		/// </summary>
		public static int CountBetween(this MatchCollection poMatches, int pnLeftIndex, int pnRightIndex, bool pbMayStartAtFirst, bool pbMayEndAtLast)
		{
			var lnResult = 0;
			var lnCount = poMatches.Count;
			for (int i = 0; i < lnCount; i++)
			{
				Match loMatch = poMatches[i];
				var lnIdxRight = loMatch.Index + loMatch.Length - 1;
				// Matches are assumed to be in index order, so the first match past the right
				// bound ends the scan; a match ending exactly on the bound ends it too unless
				// pbMayEndAtLast is true.
				if ((lnIdxRight > pnRightIndex) || ((lnIdxRight == pnRightIndex) && (pbMayEndAtLast == false)))
				{
					break;
				}
				if ((loMatch.Index > pnLeftIndex) || ((loMatch.Index == pnLeftIndex) && (pbMayStartAtFirst != false)))
				{
					if ((lnIdxRight < pnRightIndex) || ((lnIdxRight == pnRightIndex) && (pbMayEndAtLast != false)))
					{
						lnResult++;
						continue;
					}
					break;
				}
			}
			return lnResult;
		}

		/// <summary>
		/// Returns the last match whose end (Index plus Length) is at or before pnIndex, or null.
		/// Example: matches at 0 with length 2 and at 5 with length 1, with pnIndex 3: the first
		/// qualifies because 2 is at most 3, the second does not because 6 is above 3, so the first
		/// is returned.
		/// </summary>
		public static Match GetLastBeforeIndex(this MatchCollection poMatches, int pnIndex)
		{
			Match loResult = null;
			var lnCount = poMatches.Count;
			for (int i = 0; i < lnCount; i++)
			{
				if ((poMatches[i].Index + poMatches[i].Length) <= pnIndex)
				{
					loResult = poMatches[i];
				}
				else
				{
					return loResult;
				}
			}
			return loResult;
		}

		/// <summary>
		/// Returns the first match starting after pnIndex, or at it when pbMayStartAtIndex is true.
		/// Returns null if there is none.
		/// </summary>
		public static Match GetFirstAfterIndex(this MatchCollection poMatches, int pnIndex, bool pbMayStartAtIndex)
		{
			var lnCount = poMatches.Count;
			for (int i = 0; i < lnCount; i++)
			{
				if (poMatches[i].Index > pnIndex)
				{
					return poMatches[i];
				}
				if (pbMayStartAtIndex)
				{
					if (poMatches[i].Index == pnIndex)
					{
						return poMatches[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Each distinct match value appears once. The dictionary is used only as a set of seen
		/// values.
		/// </summary>
		public static string[] DistinctMatches(this MatchCollection poMatches)
		{
			var ldicDistinct = new Dictionary<string, string>();

			foreach (Match poMatch in poMatches)
			{
			    if (! ldicDistinct.ContainsKey(poMatch.Value))
				{
					ldicDistinct.Add(poMatch.Value, poMatch.Value);
				}
			}
			return ldicDistinct.Keys.ToArray();
		}

		public static StringBuilder RemoveLastChar(this StringBuilder psString)
		{
			if (psString.Length > 0)
			{
				psString.Remove(psString.Length - 1, 1);
			}
			return psString;
		}

		/// <summary>
		/// Joins with commas, for example {1,2,3} gives "1,2,3". An empty array gives an empty
		/// string.
		/// </summary>
		public static string toString(this int[] panArray)
		{
			var loStringBuilder = new StringBuilder();
			foreach (var loNum in panArray)
			{
				loStringBuilder.Append(loNum).Append(",");
			}
			return loStringBuilder.RemoveLastChar().ToString();
		}

		/// <summary>
		/// Characters in AC_REGEX_CHARS_TO_ESCAPE get a backslash prefix, so '.' becomes a
		/// backslash followed by '.', and a Regex then matches it literally.
		/// </summary>
		public static string ToRegexString(this char pcCharacter)
		{
			if (Constants.AC_REGEX_CHARS_TO_ESCAPE.Contains(pcCharacter))
			{
				return "\\" + pcCharacter.ToString();
			}
			return pcCharacter.ToString();
		}

		public static bool NextBool(this Random poRand)
		{
			// Next(0, 2) yields 0 or 1, so each result has even odds.
			return poRand.Next(0, 2) < 1;
		}

		/// <summary>
		/// Builds day, separator, month, separator, year. Whether days and months below 10 get a
		/// leading zero, and whether a space follows each separator, is chosen at random. Example:
		/// 5 March 2020 with "." may give "05. 3.2020".
		/// </summary>
		public static string ToDate1(this DateTime poDateTime, Random poRand, string psDateSeparator)
		{
			var loStringBuilder = new StringBuilder();
			int lnValue = poDateTime.Day;
			if (poRand.NextBool() && lnValue < 10)
			{
				loStringBuilder.Append("0");
			}
			loStringBuilder.Append(lnValue).Append(psDateSeparator);
			if (poRand.NextBool())
			{
				loStringBuilder.Append(" ");
			}
			lnValue = poDateTime.Month;
			if (poRand.NextBool() && lnValue < 10)
			{
				loStringBuilder.Append("0");
			}
			loStringBuilder.Append(lnValue).Append(psDateSeparator);
			if (poRand.NextBool())
			{
				loStringBuilder.Append(" ");
			}
			lnValue = poDateTime.Year;
			loStringBuilder.Append(lnValue);
			return loStringBuilder.ToString();
		}

		/// <summary>
		/// Hour and minute only, and the result ends with the separator. Example: 9:07 with ":" may
		/// give "9:07:" or "09: 7:".
		/// </summary>
		public static string ToTime1(this DateTime poDateTime, Random poRand, string psDateSeparator)
		{
			var loStringBuilder = new StringBuilder();
			int lnValue = poDateTime.Hour;
			if (poRand.NextBool() && lnValue < 10)
			{
				loStringBuilder.Append("0");
			}
			loStringBuilder.Append(lnValue).Append(psDateSeparator);
			if (poRand.NextBool())
			{
				loStringBuilder.Append(" ");
			}
			lnValue = poDateTime.Minute;
			if (poRand.NextBool() && lnValue < 10)
			{
				loStringBuilder.Append("0");
			}
			loStringBuilder.Append(lnValue).Append(psDateSeparator);
			return loStringBuilder.ToString();
		}

		public static string[] RemoveEmptyEntries(this string[] pasStrArray)
		{
			var llResult = new List<string>();
			foreach (var lsStr in pasStrArray)
			{
				if (lsStr.Length > 0)
				{
					llResult.Add(lsStr);
				}
			}
			return llResult.ToArray();
		}

		/// <summary>
		/// A pattern starting with d or D counts as day first. One starting with m or M counts as
		/// month first. Otherwise the pattern is split on the culture's date separator: three parts
		/// mean year first, and the second part decides month versus day. Example: "yyyy-MM-dd"
		/// split on "-" gives YearFirst and MonthBeforeDay both true. Any other part count leaves
		/// both flags false.
		/// </summary>
		internal static DateFormatOrder ParseYearFirstMonthBeforeDay(this CultureInfo poCulture)
		{
			string[] lasSeparators = new string[] { poCulture.DateTimeFormat.DateSeparator };
			DateFormatOrder loResult = default(DateFormatOrder);
			if (poCulture.DateTimeFormat.ShortDatePattern.StartsWith("d", StringComparison.OrdinalIgnoreCase))
			{
				loResult.YearFirst = false;
				loResult.MonthBeforeDay = false;
			}
			else if (poCulture.DateTimeFormat.ShortDatePattern.StartsWith("m", StringComparison.OrdinalIgnoreCase))
			{
				loResult.MonthBeforeDay = true;
				loResult.YearFirst = false;
			}
			else
			{
				string[] lasParts = poCulture.DateTimeFormat.ShortDatePattern.Split(lasSeparators, StringSplitOptions.RemoveEmptyEntries);
				if (lasParts.Length == 3)
				{
					loResult.YearFirst = true;
					if (lasParts[1].StartsWith("d", StringComparison.OrdinalIgnoreCase))
					{
						loResult.MonthBeforeDay = false;
					}
					else
					{
						loResult.MonthBeforeDay = true;
					}
				}
			}
			return loResult;
		}

		/// <summary>
		/// Keeps the span from the first digit to the last digit, inclusive, with everything in
		/// between. Example: "ab12c3d" gives "12c3". Text without digits is returned unchanged.
		/// </summary>
		public static string TrimToNumbers(this string psStr)
		{
			MatchCollection loMatches = _RegexNumbers.Matches(psStr);
			if (loMatches.Count == 0)
			{
				return psStr;
			}
			if (loMatches.Count == 1)
			{
				// With a single digit, that digit is returned.
				return psStr.Substring(loMatches[0].Index, 1);
			}
			return psStr.Substring(loMatches[0].Index, loMatches[loMatches.Count - 1].Index - loMatches[0].Index + 1);
		}

		/// <summary>
		/// Keeps at most the first maxSubstringLength characters, cutting from the right end.
		/// Example: "abcdef" with 3 gives "abc".
		/// </summary>
		public static string TrimStringFromRight(this string input, int maxSubstringLength)
		{
			int length = input.Length > maxSubstringLength ? maxSubstringLength : input.Length;
			return input.Substring(0, length);
		}
	}
}
