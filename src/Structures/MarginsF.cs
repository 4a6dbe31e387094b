/*
 * Four float page margins; as a struct it is copied on assignment, and its default has all four at
 * zero.
 */
namespace QUADATO.Harness.Common.Structures
{
    /// <summary>
    /// Page margins.
    /// </summary>
    public struct MarginsF
    {
        public float Left;
        public float Right;
        public float Top;
        public float Bottom;
    }
}
