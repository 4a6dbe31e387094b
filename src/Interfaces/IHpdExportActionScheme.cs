/*
 * Export settings for one schema and language: output, mandatory, visible and pre/post hooks, each
 * paired with a 'Specified' flag so absent values differ from false or empty.
 */
namespace QUADATO.Harness.Common.Interfaces
{
    // eis
    public interface IHpdExportActionScheme 
    {
        string SchemaName { get; }

        string Language { get; }

        bool Output { get; }

        bool OutputSpecified { get; }

        bool Mandatory { get; }

        bool MandatorySpecified { get; }

        bool Visible { get; }

        bool VisibleSpecified { get; }

        string PreProcessAction { get; }

        bool PreProcessActionSpecified { get; }

        string PostProcessAction { get; }

        bool PostProcessActionSpecified { get; }
    }
}
