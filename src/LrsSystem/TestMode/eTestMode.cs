namespace QUADATO.Harness.Common.LrsSystem.TestMode
{
	/// <summary>
	/// Test mode for the object LangResHandler.
	/// </summary>
	internal enum eTestMode
	{
		/// <summary>
		/// Normal mode.
		/// </summary>
		Normal,

		/// <summary>
		/// Dot mode.
		/// In this mode, the return string will be surrounded by a single dots.
		/// In this way it is easy, even visually, to distinguish lines translated across the application.	
		/// </summary>
		Dot,

		/// <summary>
		/// Star mode.
		/// In this mode the return string will be surrounded by asterisks.
		/// In this way it is easy, even visually, to distinguish lines translated across the application.
		/// </summary>
		Star,

		/// <summary>
		/// Longest mode.
		/// </summary>
		Longest
	}
}
