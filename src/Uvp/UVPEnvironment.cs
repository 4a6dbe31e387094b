using System;

namespace QUADATO.Harness.Common.Uvp

{
    /// <summary>
    /// Enumeration of the domains. 
    /// </summary>
    /// <remarks>Attention! Changes in the list of enumerations, including changes in the values (integers) for significant values can bring bugs in the browsing client.</remarks>
    [Flags]
    public enum UVPEnvironment
    {
        /// <summary>
        /// A flags enum whose composites are unions of single bits. Library = 1|2 = 3, Studio3D =
        /// 4|8 = 12, Studio2D = 16|32 = 48 and Studio = 60. Test membership with a bitwise AND, not
        /// with equality.
        /// </summary>
        Unset = 0,
        Library2D = 1,
        Library3D = 2,
        Library = Library2D | Library3D,
        Workspace = 4,
        Workdesk = 8,
        Studio3D = Workspace | Workdesk,
        Nailboard = 16,
        CableDrawing = 32,
        Studio2D = CableDrawing | Nailboard,
        Studio = Studio2D | Studio3D
    }
}
