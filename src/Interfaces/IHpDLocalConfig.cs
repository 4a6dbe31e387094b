/*
 * Local configuration loaded through LoadConfig, with global folder definitions and locally set
 * export actions.
 */
using System.Collections.Generic;
using QUADATO.Harness.Common;
using QUADATO.Harness.Common.Interfaces;

namespace QUADATO.Harness.Common.Interfaces
{
    public interface IHpDLocalConfig : IBaseFileEpisConfig
    {
        IHpDGlobalDefinition HpDGlobalDef { get; }

        List<IHpDExportActionLocal> ExportActions { get; }        
    }
}
