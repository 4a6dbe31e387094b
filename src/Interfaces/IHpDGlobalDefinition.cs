namespace QUADATO.Harness.Common.Interfaces
{
    public interface IHpDGlobalDefinition
    {
        /// <summary>
        /// Folder, where HpD Configuration files will be searched
        /// </summary>
        string ConfigFolder { get; }

        /// <summary>
        /// The installation folder of HpD.
        /// </summary>
        string HpDInstallFolder { get; }
    }
}
