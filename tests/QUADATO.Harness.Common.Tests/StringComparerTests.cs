/*
 * Tests comparers that order strings by their embedded numbers, decimals, dates, times, numbers
 * and booleans, plus the regex count and trim helpers and the BOM row comparer. Culture-dependent
 * cases either pass a CultureInfo or set the thread culture through CultureScope, which restores
 * it afterwards.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using QUADATO.Harness.Common.StringComparer;
using Xunit;
using SC = QUADATO.Harness.Common.StringComparer.StringComparer;

namespace QUADATO.Harness.Common.Tests
{
    public class StringComparerTests
    {
        [Fact]
        public void TextOrdering_PutsEmbeddedNumbersAndDecimalsInNumericOrder()
        {
            using (new CultureScope("en-US"))
            {
                var sections = new[] { "A10", "A2", "A1.10", "A1.9" };
                // Digit runs compare as numbers with '.' as the separator, so A1.9 comes before
                // A1.10; a plain ordinal sort would put them the other way round.
                Assert.Equal(new[] { "A1.9", "A1.10", "A2", "A10" }, sections.OrderBy(s => s, SC.TextNumberComparer_Default()));
                Assert.Equal(new[] { "A1.9", "A1.10", "A2", "A10" },
                    SC.SortTextNumber(sections, CultureInfo.CurrentCulture, new[] { '.' }, true, true, false));

                var decimals = new[] { "A10", "A2", "A1.5", "A1.25" };
                // Each value is read as one decimal number, so 1.25 < 1.5 < 2 < 10.
                Assert.Equal(new[] { "A1.25", "A1.5", "A2", "A10" }, decimals.OrderBy(s => s, SC.TextDoubleComparer_Default()));
            }
        }

        [Fact]
        public void TextOrdering_TakesRegexCharactersAsPlainSeparators()
        {
            var parts = new[] { "P1-10", "P1+5", "P1-2" };
            var dashAndPoint = new[] { '-', '.' };
            // Separators are taken literally, not as regex syntax: '-' splits P1-2 and P1-10 into
            // numeric parts, so 2 comes before 10, and P1+5 sorts ahead of both.
            Assert.Equal(new[] { "P1+5", "P1-2", "P1-10" }, parts.OrderBy(s => s, SC.TextNumberComparer(CultureInfo.InvariantCulture, dashAndPoint, true, true)));
            Assert.Equal(new[] { "P1+5", "P1-2", "P1-10" }, SC.SortTextNumber(parts, CultureInfo.InvariantCulture, dashAndPoint, true, true, false));
            // ']' would be special inside a regex character class, yet here it works as a plain
            // separator and compares equal to a space.
            Assert.Equal(0, SC.TextNumberComparer(CultureInfo.InvariantCulture, new[] { ']' }, true, true).Compare("A1]5", "A1 5"));
        }

        [Fact]
        public void TypedOrdering_ParsesByTheGivenCulture()
        {
            var de = new CultureInfo("de-DE");
            var us = new CultureInfo("en-US");
            // German dates are day first, so 15.01 sorts before 01.02.
            Assert.Equal(new[] { "15.01.2020", "01.02.2020" }, SC.SortDate(new[] { "01.02.2020", "15.01.2020" }, de));
            // US dates are month first: 02/01 is 1 February, later than 15 January.
            Assert.True(SC.DateComparerByCulture(us).Compare("02/01/2020", "01/15/2020") > 0);
            // 11 AM sorts before 1 PM, so the AM/PM designator is honoured rather than the digits.
            Assert.Equal(new[] { "11:00 AM", "1:00 PM" }, new[] { "1:00 PM", "11:00 AM" }.OrderBy(s => s, SC.TimeComparerByCulture(us)));
            Assert.True(SC.DateTimeComparerByCulture(de).Compare("01.02.2020 08:00", "01.02.2020 17:30") < 0);
            // With de-DE the comma is the decimal mark, giving 1.5 < 2 < 10.25.
            Assert.Equal(new[] { "1,5", "2", "10,25" }, SC.SortNumber(new[] { "2", "10,25", "1,5" }, de));
            Assert.Equal(new[] { "9", "10", "100" }, SC.SortInteger(new[] { "100", "9", "10" }, us));
            Assert.Equal(new[] { "no", "false", "True" }, new[] { "True", "no", "false" }.OrderBy(s => s, SC.StringBoolComparer));

            // Text that is no date or time sorts before the valid values, the same way each time.
            Assert.True(SC.DateComparerByCulture(us).Compare("n/a", "01/15/2020") < 0);
            Assert.True(SC.DateComparerByCulture(us).Compare("01/15/2020", "n/a") > 0);
            // The same rule seen from the other side: a valid time compares greater than
            // unparsable text.
            Assert.True(SC.TimeComparerByCulture(us).Compare("1:00 PM", "later") > 0);
            Assert.True(SC.DateTimeComparerByCulture(de).Compare("n/a", "01.02.2020 08:00") < 0);
        }

        [Fact]
        public void NumberComparerByCulture_ParsesWithItsCultureNotTheThreads()
        {
            using (new CultureScope("en-US"))
            {
                // The thread culture is en-US, where the comma groups thousands; the comparer's
                // own de-DE culture reads "1,5" as 1.5.
                var sorted = new[] { "2", "1,5", "10,25" }.OrderBy(s => s, SC.NumberComparerByCulture(new CultureInfo("de-DE")));
                Assert.Equal(new[] { "1,5", "2", "10,25" }, sorted);
            }
        }

        [Fact]
        public void TimeComparer_WithoutDesignators_KeepsTwentyFourHourTimes()
        {
            var culture = (CultureInfo)new CultureInfo("fr-FR").Clone();
            // With both designators blank, the times must still parse and sort as 24-hour values,
            // from 0:10 to 13:15.
            culture.DateTimeFormat.AMDesignator = "";
            culture.DateTimeFormat.PMDesignator = "";
            var sorted = new[] { "12:30", "11:00", "13:15", "0:10" }.OrderBy(s => s, SC.TimeComparerByCulture(culture));
            Assert.Equal(new[] { "0:10", "11:00", "12:30", "13:15" }, sorted);
        }

        [Fact]
        public void CountBetween_CountsAMatchEndingOnTheRightBoundOnlyWhenAllowed()
        {
            // "12" covers indexes 0–1, "34" covers 3–4 and "56" covers 6–7. With both bounds
            // inclusive, 12 and 34 count. Excluding the right bound drops 34, which ends at 4;
            // excluding the left bound drops 12, which starts at 0.
            var matches = Regex.Matches("12 34 56", "[0-9]+");
            Assert.Equal(2, matches.CountBetween(0, 4, true, true));
            Assert.Equal(1, matches.CountBetween(0, 4, true, false));
            Assert.Equal(1, matches.CountBetween(0, 4, false, true));
        }

        [Fact]
        public void TrimHelpers_TrimEveryCopyAtBothEndsAndFindTheDigits()
        {
            // Every repeat of the string is removed from both ends, so "--a--" becomes "a".
            Assert.Equal("a", "--a--".TrimStrings("-"));
            Assert.Equal("5", "ab5x".TrimToNumbers());
            // Text is cut back to the first and last digit, keeping any letters between them.
            Assert.Equal("12cd3", "ab12cd3x".TrimToNumbers());
        }

        [Fact]
        public void BOMComparer_GroupsByTypeOrderThenSortsTheColumn()
        {
            var rows = new[]
            {
                new[] { "Other", "A1" }, new[] { "Wire", "A2" }, new[] { "Cable", "A10" }, new[] { "Cable", "A2" }
            };
            // Rows group by their type in column 0, following TypesOrder, with unlisted types
            // last. Within a group, column 1 sorts with embedded numbers, so A2 comes before A10.
            var comparer = new BOMComparer { TypeIndex = 0, SortIndex = 1, TypesOrder = new[] { "Cable", "Wire" } };
            Assert.Equal(new[] { "Cable A2", "Cable A10", "Wire A2", "Other A1" },
                rows.OrderBy(r => r, comparer).Select(r => r[0] + " " + r[1]));

            // Descending reverses only the order inside each group; Cable still comes before Wire
            // and Other.
            comparer.SortOrder = SortOrder.Descending;
            Assert.Equal(new[] { "Cable A10", "Cable A2", "Wire A2", "Other A1" },
                rows.OrderBy(r => r, comparer).Select(r => r[0] + " " + r[1]));
        }
    }
}
