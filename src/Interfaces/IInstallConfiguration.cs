/*
 * Installation settings filled by LoadConfig: configuration, install, message and demo-database
 * paths, installed components, language and EPIS folders, with IsLoaded giving the load state.
 */
using Microsoft.Win32;

namespace QUADATO.Harness.Common.Interfaces
{
    public interface IInstallConfiguration
    {
        string ConfigPath { get; }
        string InstallationPath { get; }
        string InstalledComponents { get; }
        string Language { get; }
        string MessagePath { get; }
        string PartsDemoDbPath { get; }
        bool IsLoaded { get; }
        string EpisConfigFolder { get; }

        string EpisBinFolder { get; }

        void LoadConfig();
    }
}
