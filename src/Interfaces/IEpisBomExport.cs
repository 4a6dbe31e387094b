/*
 * Interfaces a flat bill-of-materials export reads: a source supplies a group name and parts, each
 * giving flags, original names and per-property values.
 */
using System.Collections.Generic;

namespace QUADATO.Harness.Common.Interfaces
{
    public interface IEpisFlatBOMExportSource
    {
        string ExternalGroupName { get; }

        IEnumerable<IEpisFlatBOMPartExportSource> Parts { get; }
    }

    public interface IEpisFlatBOMPartExportSource
    {
        bool IsCountable { get; }

        bool IsMeasurable { get; }

        List<string> OrigPartNames { get; }
        string GetEpisPropertyValue(IEpisBOMProperty property);
    }
}
