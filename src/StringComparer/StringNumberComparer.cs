/*
 * Orders strings by their numeric value, parsed as double under the comparer's culture.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;

namespace QUADATO.Harness.Common.StringComparer
{
  internal class StringNumberComparer : ComparerBase, IComparer<string>
  {
    internal StringNumberComparer()
      : this(Thread.CurrentThread.CurrentCulture)
    {
    }
    internal StringNumberComparer(CultureInfo Culture)
      : base(Culture)
    {
    }
    /// <summary>
    /// Swaps the thread culture so double.Parse reads separators as Culture does; for example,
    /// "1,5" is 1.5 under a culture that uses a decimal comma. The finally block restores the
    /// culture even on failure.
    /// </summary>
    internal double ParseNumber(string Number)
    {
      CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
      try
      {
        Thread.CurrentThread.CurrentCulture = Culture;
        return double.Parse(Number);
      }
      finally
      {
        Thread.CurrentThread.CurrentCulture = oldCulture;
      }
    }
    #region IComparer<string> Members

    public int Compare(string X, string Y)
    {
      // Parses with Culture; unparsable input throws FormatException.
      double x = ParseNumber(X);
      double y = ParseNumber(Y);

      // A NaN value fails both tests, so it compares equal to any number.
      return ((x > y) ? 1 : ((y > x) ? -1 : 0));
    }

    #endregion
  }
}
