/*
 * Describes export actions. The base has a name and a command. The local variant controls the
 * output-documents dialog. The other variant looks up language, pre- and post-process actions,
 * visibility, output, mandatory flag and schema name for each OutputDocumentTypes value.
 */
using QUADATO.Harness.Common.Interfaces.Plugins;

namespace QUADATO.Harness.Common.Interfaces
{
    public interface IHpDExportActionLocal: IHpDExportActionBase
    {
        bool ShowOutputDocumentsDialog { get; }        
        bool ShowOutputDocumentsDialogSpecified { get; }
    }

    public interface IHpDExportAction : IHpDExportActionBase
    {
        string Language(OutputDocumentTypes type);
        string PreProcessAction(OutputDocumentTypes type);
        string PostProcessAction(OutputDocumentTypes type);
        bool Visible(OutputDocumentTypes type);
        bool Output(OutputDocumentTypes type);
        bool Mandatory(OutputDocumentTypes type);
        string SchemaName(OutputDocumentTypes type);
    }

    public interface IHpDExportActionBase
    {
        string Name { get; }

        EpisCommandEnum Action { get; }


    }
}
