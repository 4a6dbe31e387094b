/*
 * Orders strings as times of day. The first two or three digit runs become hour, minute and
 * second, and the culture's AM/PM designators shift the hour to a 24-hour value. Compare uses
 * ParseTimeManual directly, while ParseTime tries DateTime.Parse first. Designator and time
 * regexes are built per culture name and cached in static dictionaries, each guarded by a lock on
 * itself. createTimeRegex builds the full time pattern that GetRegex caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Globalization;
using System.Text.RegularExpressions;

namespace QUADATO.Harness.Common.StringComparer
{
  internal class StringTimeComparer : ComparerBase, IComparer<string>
  {

    #region static strings and Regex
    static Regex _StatNumberRegex;
    static Dictionary<string, Regex> _StatRegexTimes;
    static Dictionary<string, Regex> _StatRegexAMs;
    static Dictionary<string, Regex> _StatRegexPMs;

    static StringTimeComparer()
    {
      // [0-9] matches ASCII digits only, so other digit scripts are not counted as numbers.
      _StatNumberRegex = new Regex("[0-9]+", RegexOptions.Compiled);
      _StatRegexTimes = new Dictionary<string, Regex>();
      _StatRegexAMs = new Dictionary<string, Regex>();
      _StatRegexPMs = new Dictionary<string, Regex>();
    }
    #endregion

    #region Variables
    internal String[] _TimeSeparator;

    #endregion

    #region Constructors
    internal StringTimeComparer()
      : this(Thread.CurrentThread.CurrentCulture)
    {
    }
    internal StringTimeComparer(CultureInfo culture)
      : base(culture)
    {
      _TimeSeparator = new string[] { Culture.DateTimeFormat.TimeSeparator };
    }
    #endregion

    #region IComparer<string> Members

    /// <summary>
    /// Times that fail to parse become empty arrays, which sort before the valid times, as in
    /// SortTime, and equal to each other.
    /// </summary>
    public int Compare(string X, string Y)
    {
      int[] xTime = ParseTimeManual(X, Culture);
      int[] yTime = ParseTimeManual(Y, Culture);

      SharedObjects._TraceParser.TraceInformation("{0} :: {1} -> '{2}' [{3}]", "TimeComparer.Compare", X,
                        ((xTime != null) && (xTime.Length > 0) ? xTime.toString() : "null"), Culture.Name);
      SharedObjects._TraceParser.TraceInformation("{0} :: {1} -> '{2}' [{3}]", "TimeComparer.Compare", Y,
                        ((yTime != null) && (yTime.Length > 0) ? yTime.toString() : "null"), Culture.Name);

      // Example: "9:05" vs "10:00" parse to [9,5,0] and [10,0,0]; the hours decide and the result
      // is -1.
      if (xTime.Length > 0 && yTime.Length > 0)
      {
        int maxlength = Math.Min(xTime.Length, yTime.Length);
        for (int i = 0; i < maxlength; i++)
        {
          if (xTime[i] < yTime[i])
            return -1;
          if (yTime[i] < xTime[i])
            return 1;
        }
        //alle gleich
        if (xTime.Length != yTime.Length)
        {
          return (xTime.Length < yTime.Length) ? -1 : 1;
        }
        return 0;
      }
      return (xTime.Length > 0) ? 1 : ((yTime.Length > 0) ? -1 : 0);
    }


    #endregion

    #region Internal methods
    /// <summary>
    /// Reads hour, minute and second from DateTime.Parse under Culture, and falls back to the
    /// manual digit scan on any exception. Compare does not go through this method.
    /// </summary>
    internal int[] ParseTime(string Time)
    {
      try
      {
        DateTime dt = DateTime.Parse(Time, Culture);
        return new int[] { dt.Hour, dt.Minute, dt.Second };
      }
      catch (Exception)
      {
        return StringTimeComparer.ParseTimeManual(Time, Culture);
      }
    }

    internal static int[] ParseTimeManual(string Time, CultureInfo Culture)
    {
      try
      {
        MatchCollection oMatches = _StatNumberRegex.Matches(Time);
        int[] res = new Int32[3];
        // Exactly two or three digit runs are required: "10:30" and "10:30:15" parse, but
        // "10:30:15.250" has four runs and yields the empty array.
        if ((oMatches.Count == 2) || (oMatches.Count == 3))
        {
          // A digit run too long for Int32 throws OverflowException, which the catch below turns
          // into the empty array.
          res[0] = Int32.Parse(oMatches[0].Value);
          res[1] = Int32.Parse(oMatches[1].Value);
          if (oMatches.Count == 3)
          {
            res[2] = Int32.Parse(oMatches[2].Value);
          }
          else
          {
            res[2] = 0;
          }

          // Examples under en-US: "12:30 AM" becomes hour 0, "1:15 PM" becomes 13, and "12:10 PM"
          // stays 12. Designators match anywhere in the string, case-insensitively. Hours and
          // minutes are not range-checked, so "25:99" gives [25,99,0].
          if ((Culture.DateTimeFormat.AMDesignator.Length > 0) && (GetRegexAM(Culture).Matches(Time).Count > 0) && (res[0] == 12))
          {
            res[0] -= 12;
          }
          else if ((Culture.DateTimeFormat.PMDesignator.Length > 0) && (GetRegexPM(Culture).Matches(Time).Count > 0) && (res[0] < 12))
          {
            res[0] += 12;
          }
          return res;
        }
        return Constants.INT_EMPTY_ARRAY;
      }
      catch (Exception)
      {
        return Constants.INT_EMPTY_ARRAY;
      }
    }

    /// <summary>
    /// Caches one compiled regex per culture name; each static dictionary is locked while it is
    /// read or filled.
    /// </summary>
    internal static Regex GetRegex(CultureInfo Culture)
    {
      // The regex is compiled while the lock is held, so concurrent first calls for one culture
      // build it only once.
      lock (_StatRegexTimes)
      {
        if (_StatRegexTimes.ContainsKey(Culture.Name) == false)
        {
          Regex oRegex = new Regex(StringTimeComparer.createTimeRegex(Culture), RegexOptions.Compiled);
          _StatRegexTimes.Add(Culture.Name, oRegex);
        }
        return _StatRegexTimes[Culture.Name];
      }
    }

    private static Regex GetRegexAM(CultureInfo Culture)
    {
      lock (_StatRegexAMs)
      {
        if (_StatRegexAMs.ContainsKey(Culture.Name) == false)
        {
          // The designator becomes a regex pattern unescaped, so regex characters in it change the
          // match; an empty designator would match any text, so ParseTimeManual skips it.
          Regex oRegex = new Regex("(?i)" + Culture.DateTimeFormat.AMDesignator.ToUpper(), RegexOptions.Compiled);
          _StatRegexAMs.Add(Culture.Name, oRegex);
        }
        return _StatRegexAMs[Culture.Name];
      }
    }

    private static Regex GetRegexPM(CultureInfo Culture)
    {
      lock (_StatRegexPMs)
      {
        if (_StatRegexPMs.ContainsKey(Culture.Name) == false)
        {
          // Mirrors GetRegexAM for the PM designator.
          Regex oRegex = new Regex("(?i)" + Culture.DateTimeFormat.PMDesignator.ToUpper(), RegexOptions.Compiled);
          _StatRegexPMs.Add(Culture.Name, oRegex);
        }
        return _StatRegexPMs[Culture.Name];
      }
    }

    /// <summary>
    /// Builds a pattern of a one- or two-digit hour, the separator with optional spaces, a
    /// two-digit-or-less minute, an optional seconds group, and then optional AM/PM designators.
    /// Example under en-US: it starts "[0-9]{1,2}[ ]*[:]+[ ]*[0-9]{1,2}".
    /// </summary>
    internal static string createTimeRegex(CultureInfo poCulture)
    {
      StringBuilder oBuilder = new StringBuilder();

      oBuilder.Append("[0-9]{1,2}");//HOUR
      // The separator is placed inside a character class, so a multi-character separator matches
      // any run of its characters.
      oBuilder.Append("[ ]*["); oBuilder.Append(poCulture.DateTimeFormat.TimeSeparator); oBuilder.Append("]+[ ]*");

      oBuilder.Append("[0-9]{1,2}"); //Minute

      oBuilder.Append("([ ]*["); oBuilder.Append(poCulture.DateTimeFormat.TimeSeparator); oBuilder.Append("]+[ ]*[0-9]{1,2}){0,1}");
      //Second

      oBuilder.Append("[ ]*((?i)(").Append(poCulture.DateTimeFormat.AMDesignator.ToLower()).Append(")|(")
        .Append(poCulture.DateTimeFormat.PMDesignator.ToLower());
      // The trailing * makes the designator group optional and repeatable; the inline (?i) makes
      // the rest of the pattern case-insensitive.
      oBuilder.Append("))*");
      //AM oCulture.DateTimeFormat.AMDesignator PM oCulture.DateTimeFormat.PMDesignator

      return oBuilder.ToString();
    }
    #endregion
  }
}
