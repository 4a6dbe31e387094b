/*
 * Supported languages; Empty is 0, so it is the value of any unset Language field.
 */
namespace QUADATO.Harness.Common.LrsSystem
{
	/// <summary>
	/// Language.
	/// </summary>
	public enum Language
	{
		Empty,
		German,
		English,
		French,
		Italian,
		Spanish,
		Russian,
		Japanese,
		Korean,
		Chinese_traditional,
		Chinese_simplified,
		Hungarian,
		Polish,
		Czech,
		Turkish
	}

}
