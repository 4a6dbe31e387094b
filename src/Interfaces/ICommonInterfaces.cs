/*
 * Shared enumerations for BOM property kinds, command identifiers, property categories and the
 * application kind a feature applies to.
 */
using System.Drawing.Imaging;

namespace QUADATO.Harness.Common.Interfaces
{
    public enum EpisBOMPropertyType
    {
        Common,
        UserDefined,
        Undefined
    }

    public enum EpisCommandEnum
    {
        None,
        AboutAction,
        StartProcess,
        StartPDM,
        StartPDMWithProject,
        StartPDMWithParameter,
        OpenProjectFromPDM,
        OpenProjectFromPDM_RO,
        CheckInProject,
        SaveProject,
        InsertProject,
        ExportDocuments,
        ExportStructuredBOM,
        UpdateProjectHeader,
        ProjectHeaderPdmToHpd,
        ProjectHeaderHpdToPdm,
        ForceUpdate,
        ForceFullUpdate,
        UndoCheckOutProject,
        MessagePdmToHpd,
        OpenProject,
        GetProject,
        CloseProject
    }
    /// <summary>
    /// AppType is a flag set: None is 0, All is -1 so every bit is set, and Library and Studio
    /// combine, so test it with a mask, not equality.
    /// </summary>
    [System.Flags]
    public enum AppType
    {
        None,
        Library = 1,
        Studio = 2,
        All = -1
    }

    public enum PropertyType
    {
        Part,
        PartReference,
        Function,
        Project,
        None,
        Common,
        HierarchyStructure,
        UserDefined
    }
}
