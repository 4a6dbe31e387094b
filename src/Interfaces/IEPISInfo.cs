using System.Windows.Forms;

namespace QUADATO.Harness.Common.Interfaces
{
    /// <summary>
    /// Central access to the installation data, the local, shared and ERP configuration, and the
    /// structured BOM data of the integration.
    /// </summary>
    public interface IEPISInfo
    {
        IInstallConfiguration InstalConfig { get; }

        IHpDLocalConfig LocalConfig { get; }

        IHpDConfig Config { get; }

        IErpPdmConfig ErpConfig { get; }

        IStructuredBOMProperties StructuredBOMProperties { get; }

        /// <summary>
        /// Structure of structured BOM eis temporary file. Containing property mapping and groups(grupings), for which the structured bom should be created. 
        /// </summary>
        IEisFile EisFile { get; set; }

        /// <summary>
        /// IsActive and IsEnabled are two separate states.
        /// </summary>
        bool IsActive { get; }

        bool IsEnabled { get; }

        /// <summary>
        /// To open the blocking dialogs
        /// </summary>
        Form AppFormBlocking { get; }

        /// <summary>
        /// Loads the configuration objects that this instance exposes.
        /// </summary>
        void Load();

        /// <summary>
        /// The signal file is written and deleted as a pair.
        /// </summary>
        void WriteSignalFile();

        void DeleteSignalFile();
    }
}
