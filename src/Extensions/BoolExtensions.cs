/*
 * Converts a bool to the text "1" or "0", and turns a nullable bool into a plain one.
 */
namespace QUADATO.Harness.Common.Extensions
{
	/// <summary>A bool extensions.</summary>
	public static class BoolExtensions
    {
        public const string TrueAsNumberOne = "1";
        public const string FalseAsNumberZero = "0";

        public static string ToNumericString(this bool value)
        {
            return value ? TrueAsNumberOne : FalseAsNumberZero;
        }

        public static bool ToBool(this bool? nullableBool)
        {
            // Null counts as false, so only an explicit true gives true.
            return nullableBool != null && (bool)nullableBool;
        }
    }
}
