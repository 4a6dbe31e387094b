/*
 * Settings for one context-menu entry: the action it runs, its label, visibility, parameter and
 * multi-selection support.
 */
using System.Windows.Forms;

namespace QUADATO.Harness.Common.Interfaces
{
    public interface IContextMenuItemConf
    {
        string ActionName { get; }
        string ActionDescription { get; }
        bool MultiSelect { get; }
        bool Visible { get; }
        string ActionParameter { get; }
    }
}
