/*
 * Main configuration loaded through LoadConfig: transfer definition, metadata mappings, menu
 * items, export actions and structured BOM settings.
 */
using System.Collections.Generic;

namespace QUADATO.Harness.Common.Interfaces
{
    public interface IHpDConfig : IBaseFileEpisConfig
    {
        IHpDDefinition Definition { get; }

        List<IHpDMetadata> Metadata { get; }

        List<IHpDMenuItem> MenuItems { get; }

        List<IHpDExportAction> ExportActions { get; }

        IHpDStructuredBom StructuredBom { get; }
    }
}
