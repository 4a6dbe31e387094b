using System;

namespace QUADATO.Harness.Common.StringComparer
{
	/// <summary>
	/// Options for comparing two strings containing a sequence of numbers, leading zeroes are important.
	/// </summary>
	internal enum NumberSequenceCompareOptions
	{
		/// <summary> The numbers should be compared in sequence</summary>
		AsSequence,
		/// <summary>The numbers should be compared as Numbers</summary>
		AsNumber
	}	
}
