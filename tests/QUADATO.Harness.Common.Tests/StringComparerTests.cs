using System.Globalization;
using System.Linq;
using Xunit;
using SC = QUADATO.Harness.Common.StringComparer.StringComparer;

namespace QUADATO.Harness.Common.Tests
{
    public class StringComparerTests
    {
        [Fact]
        public void TextNumberComparer_OrdersEmbeddedNumbersNaturally()
        {
            var items = new[] { "Item10", "Item2", "Item1" };
            var sorted = items.OrderBy(s => s, SC.TextNumberComparer(CultureInfo.InvariantCulture, new[] { '.', ',', '-' }, true, true)).ToArray();
            Assert.Equal(new[] { "Item1", "Item2", "Item10" }, sorted);
        }
    }
}
