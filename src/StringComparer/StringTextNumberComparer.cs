/*
 * Compares strings by splitting them into NumberTextString pieces with a factory built from the
 * given separator characters. It traces both parsed forms and hands the pair to
 * StringNumTxtComparer. Empty strings sort before non-empty ones, and a null argument throws at
 * the length check.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace QUADATO.Harness.Common.StringComparer
{
  internal class StringTextNumberComparer : ComparerBase, IComparer<string>
  {
    protected NumberTextString.NumberTextStringFactory _NtsFactory = null;
    protected NumberSequenceComparer _NsComparer = null;
    protected StringNumTxtComparer _NtComparer = null;

    public NumberSequenceCompareOptions _NwcOptions = NumberSequenceCompareOptions.AsSequence;

    /// <summary>
    /// Unlike the other comparers here, the short constructor defaults to the invariant culture
    /// rather than the current thread culture.
    /// </summary>
    internal StringTextNumberComparer(char[] Separators)
      : this(Separators, CultureInfo.InvariantCulture)
    {
    }
    internal StringTextNumberComparer(char[] Separators, CultureInfo culture)
      : this(Separators, culture, true, true)
    {
    }
    internal StringTextNumberComparer(char[] Separators, CultureInfo Culture, bool ShorterIsSmaller, bool NumberBeforeText)
      : base(Culture)
    {
      _NsComparer = new NumberSequenceComparer();
      _NtsFactory = new NumberTextString.NumberTextStringFactory(Separators);
      // ShorterIsSmaller and NumberBeforeText are fixed here for the inner comparer and cannot be
      // changed later through this class.
      _NtComparer = new StringNumTxtComparer(Culture, ShorterIsSmaller, NumberBeforeText);
      _NwcOptions = NumberSequenceCompareOptions.AsSequence;
    }

    #region IComparer<string> Members

    public int Compare(string x, string y)
    {
      if (x.Length == 0 && y.Length > 0) { return -1; }
      if (y.Length == 0 && x.Length > 0) { return 1; }
      if (x.Length == y.Length && x.Length == 0) { return 0; }
      NumberTextString oTxtX = _NtsFactory.createTextString(x);
      NumberTextString oTxtY = _NtsFactory.createTextString(y);
      // Runs on every comparison, so sorting n items traces two lines per compare on the shared
      // trace source.
      SharedObjects._TraceParser.TraceInformation("{0} :: {1} -> '{2}'", "StringTextNumberComparer.Compare", x, (oTxtX != null ? oTxtX.ToString() : "null"));
      SharedObjects._TraceParser.TraceInformation("{0} :: {1} -> '{2}'", "StringTextNumberComparer.Compare", y, (oTxtY != null ? oTxtY.ToString() : "null"));

      return _NtComparer.Compare(oTxtX, oTxtY);
    }

    #endregion

    #region properties

    public NumberSequenceCompareOptions NumberCompareOptions
    {
      set { _NwcOptions = value; }
      get { return _NwcOptions; }
    }

    #endregion
  }
}
