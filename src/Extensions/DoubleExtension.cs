using System;
using System.Globalization;

namespace QUADATO.Harness.Common.Extensions
{
    public static class DoubleExtension
    {
        /// <summary>
        /// Error of epsilon that is compared
        /// </summary>
        public const double Epsilon = 1.0e-12;

        /// <summary>
        /// Double values are thought equal if the error between them is less than relative error (1.0e-5f, 10 μ)
        /// </summary>
        public const double RelativeError = 1.0e-5;

        /// <summary>
        /// Infinities print as symbols. Everything else, NaN included, uses the invariant culture
        /// so the decimal separator is always '.'.
        /// </summary>
        public static string ToStringEx(this double value)
        {
            if (double.IsPositiveInfinity(value))
            {
                return "∞";
            }
            if (double.IsNegativeInfinity(value))
            {
                return "-∞";
            }
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Equality here is relative to the magnitudes. Example: 100000 and 100001 give delta 1
        /// over sum 200001, about 5e-6, so they are equal at the default 1e-5.
        /// </summary>
        public static bool EqualsRelative(this double value1, double value2, double relativeError = RelativeError)
        {
            var absoluteValue1 = Math.Abs(value1);
            var absoluteValue2 = Math.Abs(value2);
            var deltaValue = Math.Abs(value1 - value2);

            // A zero product means one operand is zero, so the check falls back to an absolute
            // threshold of relativeError squared (1e-10 by default).
            if ((value1 * value2) == 0) // if one of variables is zero
            {
                return deltaValue < (relativeError * relativeError);
            }

            // use relative error
            return (deltaValue / (absoluteValue1 + absoluteValue2)) < relativeError;
        }

        /// <summary>
        /// Determine whether floating point value is close to zero with epsilon.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="epsilon"></param>
        /// <returns></returns>
        public static bool IsCloseToZero(this double a, double epsilon = Epsilon)
        {
            return IsEqual(a, 0, epsilon);
        }

        //creates this method for mapping <=
        public static bool IsEqual(double a, double b, double epsilon = Epsilon)
        {
            // The test is inclusive, so a difference of exactly epsilon still counts as equal.
            return Math.Abs(b - a) <= epsilon;
        }

        /// <summary>
        /// Determine whether the first floating point value is greater or equal than second floating point value using RELATIVE margin .
        /// If Relative error is NULL, normal margin is used
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="relativeError"></param>
        /// <returns></returns>
        public static bool IsGreaterOrEqualWithRelativeComparation(double a, double b, double relativeError = RelativeError)
        {
            // Strictly greater values pass without the relative test. Only near-equal values use
            // the relative margin.
            return a > b || EqualsRelative(a, b, relativeError);
        }

        /// <summary>
        /// Determine whether the first floating point value is greater or equal than second floating point value using EPSYLON margin .
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="epsilon"></param>
        /// <returns></returns>
        public static bool IsGreaterOrEqual(double a, double b, double epsilon = Epsilon)
        {
            return a > b || IsEqual(a, b, epsilon);
        }

        /// <summary>
        /// Determine whether the first floating point value is lesser or equal than second floating point value . use EPSYLON margin .
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="epsilon"></param>
        /// <returns></returns>
        public static bool IsLesserOrEqual(double a, double b, double epsilon = Epsilon)
        {
            return a < b || IsEqual(a, b, epsilon);
        }

        /// <summary>
        /// Determine whether the first floating point value is lesser or equal than second floating point value using RELATIVE margin .
        /// If Relative error is NULL, normal margin is used
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="relativeError"></param>
        /// <returns></returns>
        public static bool IsLesserOrEqualWithRelativeComparation(double a, double b, double relativeError = RelativeError)
        {
            return a < b || EqualsRelative(a, b, relativeError);
        }

        /// <summary>
        /// Converts a floating point value to a string in an invariant format
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string Real2Str(double val)
        {
            return val.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts a floating point value to a string in an invariant format
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string Real2Str(float val)
        {
            // "R9" gives nine significant digits, which is enough for the text to parse back to
            // the same float.
            return val.ToString("R9", CultureInfo.InvariantCulture);
        }
    }
}
