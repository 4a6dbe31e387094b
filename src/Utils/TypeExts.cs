/*
 * Extension and generic helpers for enums: bit tests on int and long, splitting an int into the
 * declared enum values whose bits it shares, and typed wrappers over Enum parsing and value
 * listing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUADATO.Harness.Common.Utils
{
    public static class Enums
    {
        #region bool TestFlag(this content,flag)
        /// <summary>
        /// True when content and flag share at least one bit. For example, 5 (101) and 4 give true,
        /// and a flag of 0 always gives false.
        /// </summary>
        public static bool TestFlag(this int content, int flag)
        {
            return (content & flag) != 0;
        }
        public static bool TestFlag(this long content, long flag)
        {
            return (content & flag) != 0;
        }
        #endregion

        /// <summary>
        /// Get a list of flag-defined value
        /// </summary>
        /// <typeparam name="T">Flag-defined enum</typeparam>
        /// <param name="enumValue">Flag-defined enum value</param>
        /// <returns>A list of separated values</returns>
        public static IEnumerable<T> GetFlags<T>(this int enumValue)
        {
            return FlaggedEnum<T>.GetFlags(enumValue);
        }
        public static IEnumerable<int> GetFlags(this int enumValue, Type enumType)
        {
            // Returns every declared value that shares a bit with enumValue, including composite
            // values. A zero value is never returned. Cast<int> throws if the enum's underlying
            // type is not int.
            return Enum.GetValues(enumType).Cast<int>().Where(ev => (enumValue & ev) != 0);
        }

    }

    public static class Enum<T>
    {
        private static readonly Type _type = typeof(T);

        public static bool IsDefined(object value)
        {
            return Enum.IsDefined(_type, value);
        }

        public static T Parse(string value)
        {
            return (T)Enum.Parse(_type, value);
        }

        /// <summary>
        /// Any parse failure, such as null or an unknown name, returns false and leaves result as
        /// it was.
        /// </summary>
        public static bool TryParse(string value, ref T result)
        {
            try
            {
                result = Parse(value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static IEnumerable<T> GetValues()
        {
            return Enum.GetValues(_type).Cast<T>();
        }
    }

    public static class FlaggedEnum<T>
    {
        private static readonly Type _type = typeof(T);
        private static readonly bool _flagged = typeof(T).GetCustomAttributes(typeof(FlagsAttribute), false).Any();

        public static IEnumerable<T> GetFlags(int enumValue)
        {
            // For an enum declaring 1, 2 and 4, an enumValue of 6 yields the values 2 and 4, in
            // the order Enum.GetValues returns them.
            return Enum.GetValues(_type).Cast<int>().Where(ev => (enumValue & ev) != 0).Cast<T>();
        }
    }
}
