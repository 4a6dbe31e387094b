/*
 * Filter settings: an ERP property descriptor, plus a specific property descriptor and a value for
 * it.
 */
namespace QUADATO.Harness.Common.Interfaces
{
    public interface IFilterConfig
    {
        string ErpPropertyDescriptor { get; }

        string SpecificPropertyDescriptor { get; }

        string SpecificPropertyValue { get; }
    }
}
