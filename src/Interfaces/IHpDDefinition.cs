/*
 * Read-only settings for moving data between HpD and PDM. Transfer folder paths are named by
 * direction, Hpd2Pdm or Pdm2Hpd, and by kind of data. There are external programs to start for
 * each command, and pre- and post-process hooks around each transfer.
 */
namespace QUADATO.Harness.Common.Interfaces
{
    public interface IHpDDefinition
    {
        string TransferpathHpd2PdmBom { get; }
        string TransferpathHpd2PdmData { get; }
        string TransferpathPdm2HpdData { get; }
        string TransferpathPdm2HpdMessage { get; }
        string TransferpathHpd2PdmDocuments { get; }
        string TransferpathHpd2PdmDxfdwg { get; }
        string TransferpathHpd2PdmImages { get; }
        string TransferpathHpd2PdmStep { get; }
        string TransferpathHpd2PdmVrml { get; }
        string TransferpathPdm2HpdParts { get; }
        string TransferpathHpd2PdmPdf { get; }
        string TransferpathHpd2PdmProjects { get; }
        string TransferpathPdm2HpdProjects { get; }

        /// <summary>
        /// Program entries for the main call and for the check-in, insert, undo and export
        /// variants, then an exit code, a process timeout and an outgoing parameter for them.
        /// </summary>
        string ErpPdmProgram { get; }        
        string ErpPdmProgramCheckIn { get; }
        string ErpPdmProgramInsert { get; }
        string ErpPdmProgramUndo { get; }
        string ErpPdmProgramExport { get; }        
        int ErpPdmProgramSuccessExitCode { get; } 
        int ErpPdmProgramProcessTimeout { get; }
        string ErpPdmProgramOutgoingParameter { get; }

        /// <summary>
        /// General switches, the local projects folder, a prefix for forced synchronization and the
        /// main menu name.
        /// </summary>
        bool BackupFiles { get; }
        bool RemoveProjectFromHpd { get; }
        string LocalProjectsPath { get; }
        string ForceSynchronizationPrefix { get; }
        bool ImportEmptyProperties { get; }
        string MainMenuName { get; }

        /// <summary>
        /// One pre- and one post-process entry for each transfer kind and direction;
        /// PreProcessTimeout and PostProcessTimeout are the matching limits.
        /// </summary>
        string ProjectHpd2PdmPreProcess{ get; }
        string ProjectHpd2PdmPostProcess { get; }
        string ProjectPdm2HpdPreProcess { get; }
        string ProjectPdm2HpdPostProcess { get; }
        string ProjectHeaderHpd2PdmPreProcess { get; }
        string ProjectHeaderHpd2PdmPostProcess { get; }
        string ProjectHeaderPdm2HpdPreProcess { get; }
        string ProjectHeaderPdm2HpdPostProcess { get; }
        string DocumentHpd2PdmPreProcess { get; }
        string DocumentHpd2PdmPostProcess { get; }
        string BomHpd2PdmPreProcess { get; }
        string BomHpd2PdmPostProcess { get; }
        int PreProcessTimeout { get; }
        int PostProcessTimeout { get; }
    }
}
