/*
 * A configuration that loads itself through a parameterless LoadConfig and reports IsInitialized.
 */
namespace QUADATO.Harness.Common.Interfaces
{ 
    public interface IBaseFileEpisConfig
    {
        bool IsInitialized { get; }

        void LoadConfig();
    }
}
