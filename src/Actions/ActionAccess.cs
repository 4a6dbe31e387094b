namespace QUADATO.Harness.Common.Actions
{
    /// <summary>
    /// Action access type.
    /// </summary>
    public enum ActionAccess
    {
        /// <summary>
        /// A release (final) build of Quadato.
        /// </summary>
        Release,
        /// <summary>
        /// A red pill build of Quadato. This builds have access to potentially dangerous functions.
        /// </summary>
        RedPill
    }
}
