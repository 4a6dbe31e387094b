namespace QUADATO.Harness.Common.Persistence
{
	/// <summary>
	/// The interface for serialization.
	/// </summary>
	public interface IParsable
	{
		/// <summary>
		/// Parse is meant to read the text that GetParsableText produced.
		/// </summary>
		void Parse(string value);
		string GetParsableText();
	}
}
