/*
 * Per-property export flags and pre/post hooks, each paired with a 'Specified' partner so an
 * absent value can be told apart from false or empty.
 */
namespace QUADATO.Harness.Common.Interfaces
{
    // eis
    public interface IHpDExportActionProperty
    {
        bool Mandatory { get; }

        bool MandatorySpecified { get; }

        bool Output { get; }

        bool OutputSpecified { get; }

        bool Visible { get; }

        bool VisibleSpecified { get; }

        string PreProcessAction { get; }

        bool PreProcessActionSpecified { get; }

        string PostProcessAction { get; }

        bool PostProcessActionSpecified { get; }
    }
}
