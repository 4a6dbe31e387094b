/*
 * Compares two NumberTextString values piece by piece. Each piece is a tuple that says whether it
 * is numeric and holds its text and number parts. Numeric pieces go to NumberSequenceComparer,
 * text pieces to a culture-aware string compare, and a number facing text is settled by
 * NumberBeforeText. If all shared pieces are equal, the piece count decides, directed by
 * ShorterIsSmaller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Globalization;

namespace QUADATO.Harness.Common.StringComparer
{
  internal class StringNumTxtComparer : ComparerBase, IComparer<NumberTextString>
  {
    private NumberSequenceComparer _NumberComparer = null;

    public bool ShorterIsSmaller { get; private set; }
    public bool NumberBeforeText { get; private set; }

    internal StringNumTxtComparer()
      : this(Thread.CurrentThread.CurrentCulture)
    {
    }
    internal StringNumTxtComparer(CultureInfo Culture)
      : this(Culture, true, true)
    {
    }
    internal StringNumTxtComparer(CultureInfo Culture, bool ShorterIsSmaller, bool NumberBeforeText)
      : base(Culture)
    {
      this.ShorterIsSmaller = ShorterIsSmaller;
      this.NumberBeforeText = NumberBeforeText;

      // The inner number comparer gets the same ShorterIsSmaller flag as this comparer.
      _NumberComparer = new NumberSequenceComparer(true, ShorterIsSmaller);
    }

    #region IComparer<NumberTextString> Members

    public int Compare(NumberTextString X, NumberTextString Y)
    {
      {
        Int32 res;
        for (int i = 0, maxlength = Math.Min(X.Length, Y.Length); i < maxlength; i++)
        {
          Tuple<bool, string, ulong[]> curX = X[i];
          Tuple<bool, string, ulong[]> curY = Y[i];

          if (curX.Item1 && curY.Item1)
          {
            if ((res = _NumberComparer.Compare(curX.Item3, curY.Item3)) != 0)
              return res;
          }
          else if (!curX.Item1 && !curY.Item1)
          {
            if ((res = string.Compare(curX.Item2, curY.Item2, Culture, CompareOptions.None)) != 0)
              return res;
          }
          else
          {
            // Example: at one index X holds a number and Y holds text; with NumberBeforeText true
            // the result is -1, so numbers sort before text.
            if (NumberBeforeText == true)
            {
              return ((curX.Item1) ? -1 : 1);
            }
            else
            {
              return ((!curX.Item1) ? -1 : 1);
            }
          }
        }
      }

      // Example: pieces ["ab", 12] vs ["ab"] match on the shared piece. With ShorterIsSmaller true
      // the longer X yields 1.
      if (X.Length == Y.Length)
        return 0;

      if (!ShorterIsSmaller)
      {
        return ((X.Length < Y.Length) ? 1 : -1);
      }
      return ((X.Length < Y.Length) ? -1 : 1);
    }

    #endregion
  }
}
