/*
 * Splits each string into alternating text and number pieces with a regex, then compares the
 * pieces in order. Numbers compare numerically and text compares culture-aware, and where a number
 * meets text NumberBeforeText decides. When the shared pieces are equal the piece count decides,
 * directed by ShorterIsSmaller. The static parse overload with the space-tolerant regex also
 * serves StringRangeComparer.ParseRange.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace QUADATO.Harness.Common.StringComparer
{
  internal class StringTextDoubleComparer : ComparerBase, IComparer<string>
  {
    static Regex soRegexDouble;
    Regex _regexDouble;

    static StringTextDoubleComparer()
    {
      // This pattern lets surrounding spaces belong to the number; the one-argument
      // parseDoubleTextString overload uses it.
      soRegexDouble = new Regex("[ ]*[0-9]+[.,]{0,1}[0-9]*[ ]*", RegexOptions.Compiled);
    }

    internal StringTextDoubleComparer()
      : this(System.Threading.Thread.CurrentThread.CurrentCulture, false)
    {
    }
    internal StringTextDoubleComparer(System.Globalization.CultureInfo Culture, bool IgnoreSpaces)
      : base(Culture)
    {
      moNtsFactory = new NumberTextString.NumberTextStringFactory(Constants.AC_COMMA_PERIOD);
      if (IgnoreSpaces == true)
      {
        // With IgnoreSpaces the spaces around a number are swallowed by the match and stay out of
        // the neighbouring text pieces; otherwise they remain in the text. The parameterless
        // constructor passes false.
        _regexDouble = new Regex("[ ]*[0-9]+[.,]{0,1}[0-9]*[ ]*", RegexOptions.Compiled);
      }
      else
      {
        _regexDouble = new Regex("[0-9]+[.,]{0,1}[0-9]*", RegexOptions.Compiled);
      }
      // Both flags start true; the public properties below can change them after construction.
      mbShorterIsSmaller = true;
      mbNumberBeforeText = true;
    }


    #region IComparer<string> Members

    public int Compare(string x, string y)
    {
      // Null is treated as empty, so null and "" are equal and sort before any non-empty string.
      if (x == null)
        x = String.Empty;
      if (y == null)
        y = String.Empty;

      DoubleTextString xS = parseDoubleTextString(x, _regexDouble);
      DoubleTextString yS = parseDoubleTextString(y, _regexDouble);
      if ((x.Length == 0) && (y.Length > 0))
        return -1;
      if ((y.Length == 0) && (x.Length > 0))
        return 1;
      if ((x.Length == y.Length) && (x.Length == 0))
        return 0;

      for (int i = 0, count = Math.Min(xS.length, yS.length); i < count; i++)
      {
        // Example: "a10" vs "a9" splits into ["a", 10] and ["a", 9]. The text pieces are equal and
        // 10 > 9 gives 1, whereas a plain string compare would put "a10" first.
        if (xS[i].Item1 && yS[i].Item1)
        {	//Double-Vergleich
          if (xS[i].Item3 < yS[i].Item3)
            return -1;
          if (xS[i].Item3 > yS[i].Item3)
            return 1;
        }
        else if (!xS[i].Item1 && !yS[i].Item1)
        {	//String-Vergleich
          int res = String.Compare(xS[i].Item2, yS[i].Item2, Culture, CompareOptions.None);
          if (res != 0)
            return res;
        }
        else
        {	//Double vor Text?
          // With mbNumberBeforeText true, the side holding the number sorts first: x numeric
          // returns -1.
          if (!mbNumberBeforeText)
          {
            if (xS[i].Item1)
              return 1;
            return -1;
          }
          else
          {
            if (!xS[i].Item1)
              return 1;
            return -1;
          }
        }
      }
      //Double und Text "gemischt" (auch nur Texte, oder nur Doubles)

      //bei Gleichheit der ersten Werte -> Länge entscheidet
      if (xS.length != yS.length)
      {
        // Example: "a1" vs "a1b" gives two pieces against three; with mbShorterIsSmaller true x is
        // shorter and the result is -1.
        if (!mbShorterIsSmaller)
        {
          if (xS.length >= yS.length)
          {
            return -1;
          }
          return 1;
        }
        if (xS.length >= yS.length)
        {
          return 1;
        }
        return -1;
      }
      return 0;
    }

    internal static DoubleTextString parseDoubleTextString(string psText)
    {
      return parseDoubleTextString(psText, soRegexDouble);
    }

    /// <summary>
    /// Each regex match becomes a number piece, and any text before the first match or between
    /// matches becomes a text piece. Example: "ab12cd3" yields "ab", 12, "cd", 3. Text after the
    /// last match is trimmed at its end and dropped if only spaces remain. With no match the whole
    /// string is one text piece.
    /// </summary>
    private static DoubleTextString parseDoubleTextString(string psText, Regex DoubleFinder)
    {
      if (psText == null)
        psText = String.Empty;

      DoubleTextString oRes = new DoubleTextString();

      if (DoubleFinder == null)
      {
        oRes.addText(psText);
        return oRes;
      }

      char csPeriode = '.';
      char csKomma = ',';

      MatchCollection moMatches = DoubleFinder.Matches(psText);
      Match oAkt = null, oLast = null;
      for (int i = 0; i < moMatches.Count; i++)
      {
        oAkt = moMatches[i];
        if (oLast != null)
        {
          //Text überspringen
          string z = psText.Substring(oLast.Index + oLast.Length, oAkt.Index - (oLast.Index + oLast.Length));
          oRes.addText(z);
        }
        else if (oAkt.Index > 0)
        {
          oRes.addText(psText.Substring(0, oAkt.Index));
        }
        //Double finden
        oRes.addDouble(Double.Parse(oAkt.Value.Replace(csKomma, csPeriode), Constants.O_CULTURE_EN_US));
        oLast = oAkt;
      }
      if ((oAkt != null) && (oAkt.Index + oAkt.Length < psText.Length))
      {
        string z = psText.Substring(oAkt.Index + oAkt.Length).TrimEnd();
        if (z.Length > 0)
          oRes.addText(z);
      }
      else if (moMatches.Count == 0)
        oRes.addText(psText);

      return oRes;
    }

    #endregion

    #region properties
    private NumberTextString.NumberTextStringFactory moNtsFactory;
    private bool mbShorterIsSmaller;
    private bool mbNumberBeforeText;
    /// <summary>
    /// bestimmt ob kürzere Zeichenketten als kleiner behandelt werden sollten<br />
    /// default -> true
    /// </summary>
    public bool ShorterIsSmaller
    {
      set { mbShorterIsSmaller = value; }
      get { return mbShorterIsSmaller; }
    }
    /// <summary>
    /// bestimmt ob Nummern vor Text große Bedeutung haben<br />
    /// default -> true
    /// </summary>
    public bool NumberBeforeText
    {
      set { mbNumberBeforeText = value; }
      get { return mbNumberBeforeText; }
    }
    #endregion
  }
}
