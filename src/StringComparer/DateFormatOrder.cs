/*
 * Two flags that say where year, month and day stand in a culture's short date pattern.
 * ParseYearFirstMonthBeforeDay fills them. The default, both false, is what a day-first pattern
 * yields.
 */
namespace QUADATO.Harness.Common.StringComparer
{
    internal struct DateFormatOrder
    {
        private bool _MonthBeforeDay;
        private bool _YearFirst;

        public bool MonthBeforeDay
        {
            get
            {
                return _MonthBeforeDay;
            }
            set
            {
                _MonthBeforeDay = value;
            }
        }

        public bool YearFirst
        {
            get
            {
                return _YearFirst;
            }
            set
            {
                _YearFirst = value;
            }
        }
    }
}
