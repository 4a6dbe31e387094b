/*
 * Builds a name of the form "base(n)" that is not in names, compared case-insensitively. If the
 * name already ends in "(digits)", that number is the first candidate and the text before it is
 * the base; otherwise the whole name is the base and the search starts at 1. For example, "Doc(2)"
 * with names "Doc(2)" and "doc(3)" gives "Doc(4)", and "Doc" with an empty list gives "Doc(1)".
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace QUADATO.Harness.Common.Utils
{
    public static class StringUtils
    {
        public static string GenerateNameWithIndex(string name, System.Collections.Generic.List<string> names)
        {
            var startNum = 1;
            // (.+) needs at least one character before the bracket, so a name like "(5)" does not
            // match and gives "(5)(1)".
            const string pattern = "(.+)(\\(([0-9]+)\\))$";
            // A null name is treated as an empty string.
            var match = Regex.Match(name ?? "", pattern, RegexOptions.IgnoreCase);
            var baseName = name ?? "";

            // An index too large for an int is kept as part of the base name.
            if (match.Success && int.TryParse(match.Groups[3].Value, out var index))
            {
                startNum = index;
                baseName = match.Groups[1].Value;
            }

            var nextNum = CreateNewGenerateStep(startNum, startNum, 1, ref baseName, names);
            return string.Format("{0}({1})", baseName, nextNum);
        }

        private static int CreateNewGenerateStep(int currentNum, int startNum, int incrementor, ref string baseName, System.Collections.Generic.List<string> names)
        {
            var name = baseName;
            // Each check scans the whole list, so the cost grows with the number of taken indices
            // times the list size.
            while (names.Any(p => string.Equals(p, string.Format("{0}({1})", name, currentNum), System.StringComparison.OrdinalIgnoreCase)))
            {
                try
                {
                    currentNum = checked(currentNum + 1);
                }
                catch (System.OverflowException)
                {
                    // Past int.MaxValue, the current name gains a "(incrementor)" suffix and
                    // counting restarts at 1. For example, if "A(2147483647)" is taken, the next
                    // candidate is "A(1)(1)".
                    name = string.Format("{0}({1})", name, incrementor);
                    incrementor++;
                    currentNum = 1;
                }
            }

            // The lengthened prefix is passed back through ref, so the caller formats it with the
            // returned number.
            baseName = name;
            return currentNum;
        }

    }
}
