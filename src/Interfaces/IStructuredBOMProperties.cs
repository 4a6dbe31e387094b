/*
 * Three sets of BOM property mappings, mandatory, user-required and group user-required, filled by
 * Load from the given info object.
 */
using System.Collections.Generic;
using QUADATO.Harness.Common.Persistence;

namespace QUADATO.Harness.Common.Interfaces
{
    public interface IStructuredBOMProperties
    {
        IEnumerable<IEpisBOMProperty> MandatoryProperties { get; }

        IEnumerable<IEpisBOMProperty> UserRequiredProperties { get; }

        IEnumerable<IEpisBOMProperty> GroupUserRequiredProperties { get; }

        void Load(IEPISInfo episInfo);
    }
}
