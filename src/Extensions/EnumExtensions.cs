/*
 * Tests enum values for shared bits, reads an attribute from an enum member, and maps Language
 * values to culture codes. The culture table is a static dictionary that is built on first use and
 * then reused. CultureCode takes the lock and fills the table before it reads it, and
 * EnsureCultureCodesCreated relies on that lock being held.
 */
namespace QUADATO.Harness.Common.Extensions
{
using System;
using System.Collections.Generic;
using QUADATO.Harness.Common.LrsSystem;

	/// <summary>An enum extensions.</summary>
	public static class EnumExtensions
    {
        /// <summary>
        /// Stays null until the first CultureCode call fills it.
        /// </summary>
        private static Dictionary<Language, string> _cultureCodes;
        private static readonly object _cultureCodesLock = new object();
        /// <summary>Test flag.</summary>
        public static bool TestFlag(this Enum content, Enum flag)
        {
            ulong contentULong = Convert.ToUInt64(content);
            ulong flagULong = Convert.ToUInt64(flag);
            // True when any bit is shared, not only when all are: content 5 (0101) and flag 6
            // (0110) give 4, so the result is true even though bit 2 of the flag is not set.
            return (contentULong & flagULong) != 0;
        }

	    /// <summary>Test flag.</summary>
	    public static bool TestFlag(this Enum content, int flag)
        {
            // The int flag is widened to long before the AND; a zero flag always gives false, and
            // content 5 with flag 4 gives true.
            return ((long)Convert.ToUInt64(content) & flag) != 0;
        }

		/// <summary>Test flag.</summary>
		public static bool TestFlag(this Enum content, long flag)
        {
            return ((long)Convert.ToUInt64(content) & flag) != 0;
        }

		/// <summary>Gets the attribute of type.</summary>
		public static T GetAttributeOfType<T>(object enumVal) where T : System.Attribute
        {
            // Looks up the member named by the value's text and reads only its own attributes
            // (inherit is false), returning the first match or null.
            var attrs = enumVal.GetType().GetMember(enumVal.ToString())[0].GetCustomAttributes(typeof(T), false);
            if (attrs.Length == 0)
                return null;
            else
                return (T)attrs[0];
        }

		/// <summary>A Language extension method that cultures code.</summary>
		public static string CultureCode(this Language language)
        {
            // The table is filled and read under one lock, so a first use from several threads
            // at once is safe.
            lock (_cultureCodesLock)
            {
                EnsureCultureCodesCreated();
                // A Language with no entry in the table makes the indexer throw
                // KeyNotFoundException.
                return _cultureCodes[language];
            }
        }

        private static void EnsureCultureCodesCreated()
        {
            // Returns early once the table has one entry per Language value; otherwise it reuses
            // or creates the dictionary and writes every entry again, and overwriting by key means
            // running it twice adds no duplicates.
            if (_cultureCodes != null && _cultureCodes.Count == Enum.GetValues(typeof(Language)).Length)
                return;
            _cultureCodes = _cultureCodes ?? new Dictionary<Language, string>();
            _cultureCodes[Language.Empty] = "None";
            _cultureCodes[Language.Chinese_simplified] = "zh-CN";
            _cultureCodes[Language.Chinese_traditional] = "zh-TW";
            _cultureCodes[Language.Czech] = "cs-CZ";
            _cultureCodes[Language.English] = "en-US";
            _cultureCodes[Language.German] = "de-DE";
            _cultureCodes[Language.French] = "fr-FR";
            _cultureCodes[Language.Hungarian] = "hu-HU";
            _cultureCodes[Language.Italian] = "it-IT";
            _cultureCodes[Language.Japanese] = "ja-JP";
            _cultureCodes[Language.Korean] = "ko-KR";
            _cultureCodes[Language.Polish] = "pl-PL";
            _cultureCodes[Language.Russian] = "ru-RU";
            _cultureCodes[Language.Spanish] = "es-ES";
            _cultureCodes[Language.Turkish] = "tr-TR";
        }
    }
}
