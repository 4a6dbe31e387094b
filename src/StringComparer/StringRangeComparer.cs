using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Globalization;

namespace QUADATO.Harness.Common.StringComparer
{
  internal class StringRangeComparer : ComparerBase, IComparer<string>
  {
    internal StringRangeComparer()
      : this(Thread.CurrentThread.CurrentCulture)
    {
    }
    internal StringRangeComparer(CultureInfo Culture)
      : base(Culture)
    {
    }

    #region IComparer<string> Members

    public int Compare(string X, string Y)
    {
      //Compares ranges like: "800", "20-800", "200-400-600", "200-600; 800"
      DoubleTextString xDoubles = ParseRange(X);
      DoubleTextString yDoubles = ParseRange(Y);

      double? xDouble1 = null, xDouble2 = null, yDouble1 = null, yDouble2 = null;

      // Both strings are scanned to their ends; at the step past the longer one a single number
      // becomes the range from it to itself, e.g. "800" is 800-800.
      for (int i = 0, length = Math.Max(xDoubles.length, yDoubles.length); i <= length; i++)
      {
        if (i == length)
        {
          xDouble2 = xDouble2 ?? xDouble1;
          yDouble2 = yDouble2 ?? yDouble1;
        }
        if (i < xDoubles.length && xDoubles[i].Item1)
        {
          if (!xDouble1.HasValue)
          {
            xDouble1 = xDoubles[i].Item3;
          }
          else if (!xDouble2.HasValue)
          {
            xDouble2 = xDoubles[i].Item3;
          }
        }
        if (i < yDoubles.length && yDoubles[i].Item1)
        {
          if (!yDouble1.HasValue)
          {
            yDouble1 = yDoubles[i].Item3;
          }
          else if (!yDouble2.HasValue)
          {
            yDouble2 = yDoubles[i].Item3;
          }
        }
        if (xDouble1.HasValue && yDouble1.HasValue && xDouble2.HasValue && yDouble2.HasValue)
        {
          //sort doubles
          SortDoubles(ref xDouble1, ref xDouble2);
          SortDoubles(ref yDouble1, ref yDouble2);
          if (xDouble1 == yDouble1 && xDouble2 == yDouble2)
            return 0; //gleich
          if (xDouble2 < yDouble1)
            return -1; //x < y
          if (yDouble2 < xDouble1)
            return 1; //y < x
          // Overlapping ranges: a contained range sorts first, e.g. 300-400 before 200-600.
          if (xDouble1 >= yDouble1 && xDouble2 <= yDouble2)
            return -1; //y umschließt x
          if (yDouble1 >= xDouble1 && yDouble2 <= xDouble2)
            return 1; //x umschließt y
          // Partial overlap falls back to the lower start, e.g. 100-300 before 200-400.
          if (xDouble1 < yDouble1)
            return -1; //weiß nicht wieso -> aber besser als NULL
          return 1;
        }
      }
      // No number on either side leaves the order undecided.
      return 0;
    }

    internal static void SortDoubles(ref double? Num1, ref double? Num2)
    {
      if (Num1 <= Num2)
        return;
      double? tmp = Num1;
      Num1 = Num2;
      Num2 = tmp;
    }

    internal static DoubleTextString ParseRange(string Range)
    {
      return StringTextDoubleComparer.parseDoubleTextString(Range);
    }

    #endregion
  }
}
