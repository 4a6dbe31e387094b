/*
 * Read-only dialog settings. Most options come as a value property paired with an Enabled flag,
 * and a few also with a Visible flag, so a dialog can prefill a control, lock it or hide it.
 * SumUpPlusSingleDt and UseExternalMainNameAsExtGroupName have no such partner. The context-menu
 * entries are listed as well.
 */
using System.Collections.Generic;

namespace QUADATO.Harness.Common.Interfaces
{
    public interface IDialogConfig
    {
        bool SendAllGroups { get; }

        bool SendAllGroupsEnabled { get; }

        string QuadatoCriterion { get; }

        bool QuadatoCriterionEnabled { get; }

        string BomFilter { get; }

        bool BomFilterEnabled { get; }

        bool SumUpParts { get; }

        bool SumUpPartsEnabled { get; }

        bool SumUpPlusSingleDt { get; }

        string SingleCriterionValue { get; }

        bool SingleCriterionValueEnabled { get; }

        bool ListOfGroups { get; }

        bool ListOfGroupsEnabled { get; }

        string ExternalMainName { get; }

        bool ExternalMainNameEnabled { get; }

        /// <summary>
        /// CriterionFilterEnabled, DescriptionsEnabled, ExternalGroupNamesEnabled and
        /// OutputsEnabled have no value property here and only carry an enabled state.
        /// </summary>
        bool CriterionFilterEnabled { get; }

        bool DescriptionsEnabled { get; }

        bool DescriptionsVisible { get; }

        bool ExternalGroupNamesEnabled { get; }

        bool OutputsEnabled { get; }

        string UpdateGroupNames { get; }

        bool UpdateGroupNamesEnabled { get; }

        bool UseExternalMainNameAsExtGroupName { get; }

        bool AutomaticCableLengthMapping { get; }

        bool AutomaticCableLengthMappingEnabled { get; }

        bool AutomaticCableLengthMappingVisible { get; }

        List<IContextMenuItemConf> ContextMenuItems { get; }
    }
}
