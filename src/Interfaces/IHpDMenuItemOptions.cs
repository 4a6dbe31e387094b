/*
 * Options for a menu item: the application types it applies to.
 */
using QUADATO.Harness.Common.Messaging;

namespace QUADATO.Harness.Common.Interfaces
{
    public interface IHpdMenuItemOptions
    {
        AppType ApplicationType { get; }
    }
}
