/*
 * Orders strings by the boolean they parse to under the comparer's culture. Unparsable text counts
 * as false, so false sorts before true.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Threading;

namespace QUADATO.Harness.Common.StringComparer
{
	public class StringBoolComparer : ComparerBase, IComparer<string>
	{
		internal StringBoolComparer() : this(Thread.CurrentThread.CurrentCulture)
		{
		}

		internal StringBoolComparer(CultureInfo Culture) : base(Culture)
		{
		}

		internal bool ParseBool(string value)
		{
			// The thread culture is swapped in for the parse and restored in finally, even when
			// parsing throws.
			CultureInfo cultureBackup = Thread.CurrentThread.CurrentCulture;
			try
			{
				Thread.CurrentThread.CurrentCulture = Culture;
				// Blank text, text that bool.Parse rejects, and null (Trim throws, and the catch
				// absorbs it) all give false.
				if (value.Trim() == string.Empty)
				{
					return false;
				}
				return bool.Parse(value);
			}
			catch
			{
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = cultureBackup;
			}
			return false;
		}

        // converting the string to boolean 
		public int Compare(string x, string y)
		{
            bool valueX = ParseBool(x);
            bool valueY = ParseBool(y);
			// Example: "true" against "" gives 1, because true is greater than false.
			return valueX.CompareTo(valueY);
		}
	}
}
