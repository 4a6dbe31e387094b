/*
 * A settings file for a structured BOM run, loaded and saved through the base interface: project
 * name, criterion and filter, summing and group options, and the group list.
 */
using System.Collections.Generic;

namespace QUADATO.Harness.Common.Interfaces
{
    public interface IEisFile : IBaseFileEpisEisConfig
    {
        string ProjectName { get; set; }

        string QuadatoCriterion { get; set; }

        bool SumUpParts { get; set; }

        bool SendAllGroups { get; set; }

        bool SendAllGroupsEnabled { get; set; }

        string CriterionFilter { get; set; }

        bool ShowDialog { get; set; }
      
        string ExternalMainName { get; set; }

        bool ListOfGroups { get; set; }

        bool AutomaticCableLengthMapping { get; set; }

        List<IStructuredBomViewGroup> Groups { get; set; }

        /// <summary>
        /// Named in the XmlSerializer 'Specified' pattern for ListOfGroups.
        /// </summary>
        bool ListOfGroupsSpecified { get; set; }
    }
}
