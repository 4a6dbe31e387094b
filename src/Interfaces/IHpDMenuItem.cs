/*
 * One configured menu entry: the action with its file path and parameter, visibility, description
 * and status-bar text in raw and localized form, a picture file and app-type options.
 */
using System.Windows.Forms;
using QUADATO.Harness.Common.Reflection;

namespace QUADATO.Harness.Common.Interfaces
{
    public interface IHpDMenuItem
    {
        string ActionName { get; }   
        string ActionFilePath { get; }
        string ActionParameter { get; }
        bool Visible { get; }
        string ActionDescription { get; }
        string ActionDescriptionLocalized { get; }
        string StatusBarText { get; }
        string StatusBarTextLocalized { get; }
        string PictureFile { get; }

        IHpdMenuItemOptions ItemOptions { get; }
    }
}
