namespace QUADATO.Harness.Common.LrsSystem
{
	/// <summary>
	/// LRSOption.
	/// </summary>
	public enum LRSOption
	{
		/// <summary>
		/// The members are numbered by position from 0.
		/// </summary>
		No,
		Yes,
		Break,
		Yes_Break,
		/// <summary>
		/// The Break bit of Yes_Break; masking it out leaves the Yes part.
		/// </summary>
		PrimitiveBreak = Break
	}
}
