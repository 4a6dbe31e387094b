/*
 * A configuration that loads from and saves to a caller-given path, and can be initialized.
 */
namespace QUADATO.Harness.Common.Interfaces
{
    public interface IBaseFileEpisEisConfig
    {
        bool IsInitialized { get; }

        void LoadConfig(string path, bool versionIndependent);

        void SaveConfig(string path, bool versionIndependent);

        void Initialize();

    }
}
