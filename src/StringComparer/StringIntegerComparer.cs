/*
 * Orders strings that hold integers: first by sign, then by length, and only parses when sign and
 * length are equal.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Globalization;

namespace QUADATO.Harness.Common.StringComparer
{
  internal class StringIntegerComparer : ComparerBase, IComparer<string>
  {
    internal StringIntegerComparer()
      : this(Thread.CurrentThread.CurrentCulture)
    {
    }
    internal StringIntegerComparer(CultureInfo Culture)
      : base(Culture)
    {
    }
    /// <summary>
    /// Temporarily switches the thread culture so that int.Parse uses Culture; finally restores the
    /// old culture even when parsing throws.
    /// </summary>
    internal int ParseInteger(string Integer)
    {
      CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
      try
      {
        Thread.CurrentThread.CurrentCulture = Culture;
        return int.Parse(Integer);
      }
      finally
      {
        Thread.CurrentThread.CurrentCulture = oldCulture;
      }
    }
    #region IComparer<string> Members

    /// <summary>
    /// Example: "9" vs "10" has the same sign, and "10" is longer, so the result is -1. For "-9" vs
    /// "-10", the longer "-10" is the smaller. Equal lengths fall through to int.Parse under the
    /// current thread culture. A null argument throws.
    /// </summary>
    public int Compare(string X, string Y)
    {
      bool xSign = X.StartsWith("-");
      bool ySign = Y.StartsWith("-");
      if ((xSign == false) && (ySign == false) ||
         (xSign == true) && (ySign == true))
      {
        if (X.Length > Y.Length)
        {
          return (xSign) ? -1 : 1;
        }
        else if (Y.Length > X.Length)
        {
          return (xSign) ? 1 : -1;
        }
        else
        {
          int x = int.Parse(X);
          int y = int.Parse(Y);
          return ((x > y) ? 1 : ((x == y) ? 0 : -1));
        }
      }
      else
      {
        // With mixed signs the negative string is always smaller.
        return (xSign) ? -1 : 1;
      }
    }

    #endregion
  }
}
