/*
 * String helpers for formatting, joining, length-prefixed encoding, argument checks, comparison,
 * quote trimming, loose bool parsing, escaping, shortening text and file paths, prefix replacement
 * and file-name sanitizing. The methods are static and keep no state; several return the input
 * unchanged for null or empty text rather than throwing, and the small wrappers are marked
 * DebuggerStepThrough so the debugger steps over them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace QUADATO.Harness.Common.Extensions
{
    public static class StringExtension
    {
        #region str. manipulation

        /// <summary>
        /// Shorthand for string.Format with the receiver as the format string, so
        /// "{0}-{1}".FormatMe(1, 2) gives "1-2".
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public static string FormatMe(this string str, params object[] args)
        {
            return string.Format(str, args);
        }

        /// <summary>
        /// Same, with a provider controlling how numbers and dates in args are formatted.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public static string FormatMe(this string str, IFormatProvider format, params object[] args)
        {
            return string.Format(format, str, args);
        }

        /// <summary>
        /// Joins with a single-character delimiter by forwarding its string form to the overload
        /// below.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public static string Aggregate(this IEnumerable<string> strings, char delimiter)
        {
            return strings.Aggregate(delimiter.ToString() ?? "");
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static string Aggregate(this IEnumerable<string> strings, string delimiter)
        {
            // ReSharper disable once PossibleMultipleEnumeration
            string[] match = strings as string[] ?? strings.ToArray();
            // Input is materialized once into an array, reused if already one, so it is not
            // enumerated twice; an empty input returns an empty string because Aggregate without a
            // seed throws on empty sequences. E.g. {"a","b","c"} with ", " gives "a, b, c".
            if (match.Length == 0)
            {
                return string.Empty;
            }

            // ReSharper disable once PossibleMultipleEnumeration
            return match.Aggregate((a, b) => a + delimiter + b);
        }

        /// <summary>
        /// Produces a 4-byte Int32 byte count from BitConverter, in the machine's byte order,
        /// followed by the encoded bytes; the count is of bytes, not characters, so "é" in UTF-8
        /// gives a prefix of 2 and 6 bytes in total. Null input returns null.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public static byte[] ToByteArrayWithLength32(this string inputString, Encoding encoding)
        {
            if (inputString == null)
            {
                return null;
            }

            var bytes = new List<byte>();
            bytes.AddRange(BitConverter.GetBytes(encoding.GetByteCount(inputString)));
            bytes.AddRange(encoding.GetBytes(inputString));
            return bytes.ToArray();
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static void ThrowIfNullOrEmpty(this string inputString, string parameterName)
        {
            if (IsNullOrEmpty(inputString))
            {
                throw new ArgumentException("Cannot be null or empty.", parameterName);
            }
        }

        /// <summary>
        /// A null parameterName is replaced by an empty string before the exception is built.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public static void ThrowIfNullOrWhitespace(this string inputString, string parameterName = null)
        {
            if (IsNullOrWhiteSpace(inputString))
            {
                throw new ArgumentException("Parameter cannot be null, empty or consists only of white-space characters.", parameterName ?? string.Empty);
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static bool IsNullOrWhiteSpace(this string inputString)
        {
            return string.IsNullOrWhiteSpace(inputString);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static bool IsNullOrEmpty(this string inputString)
        {
            return string.IsNullOrEmpty(inputString);
        }

        /// <summary>
        /// Case-insensitive equality under invariant culture rules; returns true or false rather
        /// than an ordering.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public static bool WeakCompareTo(this string firstString, string secondString)
        {
            return string.Compare(firstString, secondString, true, CultureInfo.InvariantCulture) == 0;
        }

        /// <summary>
        /// Removes the start and end quote if there is one.
        /// The quote has to be at the start and at end of the string or
        /// none shall be removed.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="trimChars">The trim chars.</param>
        /// <returns></returns>
        public static string TrimBothEnds(this string text, params char[] trimChars)
        {
            // No trim characters means nothing can be removed.
            if (trimChars == null || trimChars.Length == 0)
            {
                return text;
            }
            if (IsNullOrEmpty(text))
            {
                return text;
            }
            // Each pass removes one outer pair only when both ends hold the same listed character;
            // e.g. 'x' wrapped in double quotes with both quote kinds listed loses two pairs and
            // becomes x, while text whose two ends differ is returned unchanged.
            do
            {
                var textLength = text.Length;
                var firstChar = text[0];
                var lastChar = text[textLength - 1];
                // A single character counts as both ends, so the length check is what keeps a lone
                // quote from being stripped.
                if (textLength < 2 || firstChar != lastChar || !trimChars.Contains(firstChar))
                {
                    break;
                }
                text = text.Substring(1, textLength - 2);
            }
            while (!IsNullOrEmpty(text));
            return text;
        }

        /// <summary>
        /// Accepts the integers 0 and 1 as false and true, otherwise falls back to bool.Parse,
        /// which takes true or false in any letter case; any other input, such as "2" or null, ends
        /// in the catch and yields null.
        /// </summary>
        public static bool? ToBool(this string inputString)
        {
            bool? result = null;
            int boolValue = -1;

            if (int.TryParse(inputString, out boolValue))
            {
                if (boolValue == 0 || boolValue == 1)
                {
                    return boolValue == 1;
                }
            }

            try
            {
                // ReSharper disable once ExceptionNotDocumented
                result = bool.Parse(inputString);
            }
            // ReSharper disable once EmptyGeneralCatchClause
            catch
            {
            }
            return result;
        }

        public static string EscapeBackSlashes(this string text)
        {
            // Doubles every backslash, e.g. a\b becomes a\\b; null stays null.
            return text?.Replace(@"\", @"\\");
        }

        public static string EscapeBackSlashes(this char character)
        {
            return character.ToString().Replace(@"\", @"\\");
        }

        public static string EscapeQuotation(this string text)
        {
            // Puts a backslash before each double quote and leaves existing backslashes as they
            // are; null stays null.
            return text?.Replace("\"", "\\\"");
        }

        ///<summary>
        /// ignorecase, trim by defult true - compunded compary string method
        ///</summary>
        public static bool Match(this string s1, string s2, bool caseSensitive = true, bool trim = true, CultureInfo culture = null)
        {
            // Null, empty and whitespace-only strings all normalize to empty, so null matches "
            // "; other strings are trimmed only when trim is set.
            culture = culture ?? CultureInfo.InvariantCulture;
            s1 = (string.IsNullOrWhiteSpace(s1)) ? string.Empty : (trim) ? s1.Trim() : s1;
            s2 = (string.IsNullOrWhiteSpace(s2)) ? string.Empty : (trim) ? s2.Trim() : s2;

            // A case-insensitive comparison upper-cases both sides in the chosen culture,
            // invariant by default.
            if (!caseSensitive)
            {
                s1 = s1.ToUpper(culture);
                s2 = s2.ToUpper(culture);
            }
            return s1 == s2;
        }

        /// <summary>
        ///     Truncates the specified text if the text length is greater than the maximum length.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="maxLength">The maximum length.</param>
        /// <param name="ellipsisCharacter">The ellipsis character.</param>
        /// <returns></returns>
        public static string Truncate(this string text, int maxLength, string ellipsisCharacter = "")
        {
            if (IsNullOrEmpty(text))
            {
                return text;
            }
            // Text within the limit is returned unchanged, with no ellipsis added.
            if (maxLength >= text.Length)
            {
                return text;
            }
            // The ellipsis counts toward the limit: "abcdefgh" with maxLength 5 and "..." keeps 2
            // characters and gives "ab..."; an ellipsis longer than maxLength leaves an empty
            // string.
            maxLength = maxLength - (ellipsisCharacter?.Length).GetValueOrDefault();
            if (maxLength < 0)
            {
                return "";
            }
            return $"{text.Substring(0, maxLength)}{ellipsisCharacter}";
        }

        /// <summary>
        ///     Compacts (shortens) the specified path text if the path text's length is greater than the maximum length.
        /// </summary>
        /// <param name="pathText">The path text.</param>
        /// <param name="maxLength">The maximum length.</param>
        /// <param name="ellipsisCharacter">The ellipsis character.</param>
        /// <returns></returns>
        public static string CompactPath(this string pathText, int maxLength, string ellipsisCharacter)
        {
            // Path.GetFullPath serves only as a validity check; a path it rejects, including null,
            // is returned unchanged.
            try
            {
                Path.GetFullPath(pathText);
            }
            catch (Exception)
            {
                return pathText;
            }
            // A non-positive limit returns null rather than an empty string.
            if (maxLength <= 0)
            {
                return null;
            }
            if (pathText.Length <= maxLength)
            {
                return pathText;
            }
            // With no separator there is no file name to keep apart, so the path is returned at
            // full length.
            var lastDirectorySeparatorIndex = pathText.LastIndexOf(Path.DirectorySeparatorChar);
            if (lastDirectorySeparatorIndex < 0)
            {
                return pathText;
            }
            // The kept tail includes the separator. E.g. with backslash as separator,
            // "C:\a\bb\ccc\file.txt" (20 chars), maxLength 15 and "...": tail "\file.txt" (9),
            // head length 15 - 12 = 3 gives "C:\", result "C:\...\file.txt" at 15 chars.
            var fileName = pathText.Substring(lastDirectorySeparatorIndex, pathText.Length - lastDirectorySeparatorIndex);
            var start = pathText.Substring(0, Math.Max(maxLength - (fileName.Length + ellipsisCharacter.Length), 0));
            // The head is cut back to its last separator so no partial folder name remains; with
            // no separator in it, LastIndexOf gives -1 and the head becomes empty.
            if (!start.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                start = start.Substring(0, start.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            }

            var result = new StringBuilder();
            result.Append(start).Append(ellipsisCharacter).Append(fileName);
            var resultLength = result.ToString().Length;
            // If the tail alone is too long, characters are dropped from its front by the excess;
            // the same path at maxLength 10 gives an empty head and "...\file.txt" (12), so the
            // tail loses 2 and the result is "...ile.txt".
            if (resultLength > maxLength)
            {
                fileName = fileName.Substring(resultLength - maxLength);
                result.Clear();
                result.Append(start).Append(ellipsisCharacter).Append(fileName);
            }
            return result.ToString();
        }

        /// <summary>
        /// Replaces oldValue once, only where the text begins with it; null or empty text or
        /// oldValue, or no match, return text unchanged.
        /// </summary>
        public static string ReplaceStart(this string text, string oldValue, string newValue)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            if (string.IsNullOrEmpty(oldValue))
            {
                return text;
            }
            if (!text.StartsWith(oldValue))
            {
                return text;
            }
            return newValue + text.Substring(oldValue.Length);
        }

        /// <summary>
        /// Returns the first argument that is neither null nor empty, or null when there is none.
        /// </summary>
        public static string FirstNonEmptyString(params string[] stringParams)
        {
            return stringParams.FirstOrDefault(x => !string.IsNullOrEmpty(x));
        }

        /// <summary>
        ///     Converts string to valid file name
        /// </summary>
        /// <param name="fileName">File Name</param>
        /// <returns>Valid File Name</returns>
        public static string ToValidFileName(this string fileName)
        {
            // Builds a regex character class from the platform's invalid file-name characters,
            // escaped, and replaces each occurrence with an underscore, e.g. on Windows "a:b?.txt"
            // becomes "a_b_.txt".
            var regexSearch = new string(Path.GetInvalidFileNameChars());
            var r = new Regex(string.Format("[{0}]", Regex.Escape(regexSearch)));
            var sanitized = r.Replace(fileName, "_");
            return sanitized;
        }

        #endregion
    }
}
