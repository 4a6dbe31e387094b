/*
 * Shared static values for the comparer code: empty arrays, a single-space date-time separator,
 * the characters that ToRegexString escapes, comma and period, and the en-US culture.
 */
using System.Globalization;

namespace QUADATO.Harness.Common.StringComparer
{
	internal static class Constants 
	{
		internal static ulong[] LONG_EMPTY_ARRAY
		{
			get
			{
				return _emptyLongs;
			}
		}

		internal static int[] INT_EMPTY_ARRAY
		{
			get
			{
				return _emptyInts;
			}
		}

		internal static string[] AS_DEFAULT_TIME_SEPARATOR
		{
			get
			{
				return _DefaultDateTimeSeparator;
			}
		}

		internal static char[] AC_REGEX_CHARS_TO_ESCAPE
		{
			get
			{
				return _RegexCharsToEscape;
			}
		}

		internal static char[] AC_COMMA_PERIOD
		{
			get
			{
				return _CharsCommaPeriod;
			}
		}

		internal static CultureInfo O_CULTURE_EN_US
		{
			get
			{
				return _enUSCulture;
			}
		}

		/// <summary>
		/// Each property returns these same static instances on every call, not copies.
		/// </summary>
		private static ulong[] _emptyLongs = new ulong[0];
		private static int[] _emptyInts = new int[0];
		private static string[] _DefaultDateTimeSeparator = new string[] { " " };
		private static char[] _RegexCharsToEscape = new char[] { '.', '$', '^', '{', '[', '(', '|', ')', '*', '+', '?', '\\', '-', ']' };
		private static char[] _CharsCommaPeriod = new char[] { ',', '.' };
		/// <summary>
		/// GetCultureInfo returns a cached, read-only culture object.
		/// </summary>
		private static CultureInfo _enUSCulture = CultureInfo.GetCultureInfo("en-US");
	}
}
