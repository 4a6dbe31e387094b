/*
 * Structured BOM output settings: format and separator, group-naming switches, the properties for
 * groups and the general property list, plus dialog and filter settings.
 */
using System.Collections.Generic;

namespace QUADATO.Harness.Common.Interfaces
{
    public interface IHpDStructuredBom
    {
        string Format { get; }

        string Separator { get; }

        bool StoreAllExternalGroupnames { get; }

        bool UseCriteronAsExtGroupName { get; }

        List<IPropertyConf> GroupPropertyList { get; }

        List<IPropertyConf> PropertyList { get; }

        IDialogConfig Dialog { get; }

        IFilterConfig Filter { get; }
    }
}
