/*
 * One group in a structured BOM view: criterion, external name, output and exported flags, its
 * property mappings and an attached object.
 */
using System.Collections.Generic;

namespace QUADATO.Harness.Common.Interfaces
{
    public interface IStructuredBomViewGroup
    {
        string Criterion { get; set; }

        string ExternalGroupName { get; set; }

        bool Output { get; set; }

        bool Exported { get; set; }

        List<IQuadatoToUserPropertyMapping> Properties { get; set; }

        object RepresentingObject { get; set; }
    }
}
