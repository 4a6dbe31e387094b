namespace QUADATO.Harness.Common.Uvp
{
    /// <summary>
    /// Helps in setting the behavior of the "Unifies" functions to convert the results in the tool "Accounting for BOM"
    /// </summary>
    public enum DcAggregationFunctions
    {
        /// <summary>
        /// The numbers are explicit and Unset = 0 is the default, even though it is declared last.
        /// </summary>
        Sum = 1,
        Max = 2,
        Min = 3,
        Avg = 4,
        Count = 5,
        All = 6,
        Unset = 0
    }
}
