namespace QUADATO.Harness.Common
{
	/// <summary>
	/// Process-wide switches: DEBUG enables the translators' save mode, RedPill holds
	/// RedPillMod.IsActive.
	/// </summary>
	public static class CommonFlags
	{
		public static bool DEBUG;
		public static bool RedPill;
	}
}
