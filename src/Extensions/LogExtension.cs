namespace QUADATO.Harness.Common.Extensions
{
	/// <summary>A log extension.</summary>
	public static class LogExtension
    {
        /// <summary>
        /// Parameter assertion zadáva asertáciu pre označentie nutnej podmienky pre splnenie volania metódy.
        /// Logovanie informácii, že predpoklad nebol dodhodnotný sa robí v prípade FALSE. Priebeh programu pokračuje.
        /// </summary>
        public static T AssertLog<T>(this T instance, System.Predicate<T> assertion, string message = null)
        {
            // A null predicate counts as passing. A failure only logs a warning and still returns
            // the instance, so chaining continues.
            if (assertion != null && !assertion(instance))
            {
                Log.Warn(message ?? "Assertion failed with no message");
            }
            return instance;
        }
    }
}
