// Stand-in for Quadato.EplApi.Starter, the platform's starter API that lists the installed
// platform versions. The platform is a host program that cannot be had here: this finder reads
// the installations from the text file named by the environment variable QUADATO_INSTALLATIONS,
// one installation a line as "variant|version|bin path"; blank lines and lines starting with '#'
// are skipped.
using System;
using System.Collections.Generic;
using System.IO;

namespace Quadato.EplApi.Starter
{
    public class QuadatoData
    {
        public string QuadatoVariant { get; set; }
        public string QuadatoVersion { get; set; }
        public string QuadatoPath { get; set; }
    }

    public class QuadatoFinder
    {
        public const string InstallationsVariable = "QUADATO_INSTALLATIONS";

        /// <summary>
        /// Adds the listed installations to the list; the flag is taken and not used.
        /// </summary>
        public void GetInstalledQuadatoVersions(ref List<QuadatoData> installations, bool silent)
        {
            var file = Environment.GetEnvironmentVariable(InstallationsVariable);
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return;
            }
            foreach (var line in File.ReadAllLines(file))
            {
                var parts = line.Split('|');
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#") || parts.Length != 3)
                {
                    continue;
                }
                installations.Add(new QuadatoData { QuadatoVariant = parts[0].Trim(), QuadatoVersion = parts[1].Trim(), QuadatoPath = parts[2].Trim() });
            }
        }
    }
}
