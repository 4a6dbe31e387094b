namespace QUADATO.Harness.Common.Interfaces
{
    public interface IPathsTranslator
    {
        /// <summary>
        /// Transform file path from P8 path type to HpD path type
        /// </summary>
        string P8PathToHpdPath(string p8Path);

        /// <summary>
        /// The reverse of P8PathToHpdPath.
        /// </summary>
        string HpdPathToP8Path(string hpdPath);

        /// <summary>
        /// Expands the system variables of the integration inside a path.
        /// </summary>
        string ReplaceEpisSystemVariables(string path);
    }
}
