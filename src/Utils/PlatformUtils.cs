using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using Quadato.EplApi.Starter;

namespace QUADATO.Harness.Common.Utils
{
    /// <summary>
    /// Collection of utilities for platform inground access
    /// </summary>
    public class PlatformUtils
    {
        /// <summary>
        /// The least supported version of QUADATO
        /// </summary>
        public static readonly Version LeastSupportedVersion = new Version("2.9.0");
        /// <summary>
        /// The first version of QUADATO that is no longer supported
        /// </summary>
        public static readonly Version FirstGreaterUnsupportedVersion = new Version("2.10");
        
        public const int HpdexSupportedRevision = 14007;

        /// <summary>
        /// The Supported Versions of QUADATO
        /// </summary>
        /// <remarks>
        /// Order indicates priority - the lower index the higher priority
        /// </remarks>
        public static readonly List<string> SupportedVariants = new List<string>
        {
            "Electric P8",
            "Pro Panel",
            "Fluid"
        };

        /// <summary>
        /// Returns versions and paths of supported and installed Quadato versions, ordered by variant priority
        /// </summary>
        /// <returns></returns>
        public static List<Tuple<Version, string>> GetQuadatoBinPaths()
        {
            // The true argument and the ref list are passed straight to the QUADATO locator; the
            // list is filled by that call.
            var quadatoLocator = new QuadatoFinder();
            var installedQuadatoInfo = new List<QuadatoData>();
            quadatoLocator.GetInstalledQuadatoVersions(ref installedQuadatoInfo, true);

            // parse versions, filter out empty and not supported
            var latestSuitableVersion = installedQuadatoInfo
                .EmptyIfNull()
                .WhereNotNull()
                .Where(app =>
                    SupportedVariants.Find(s => s == app.QuadatoVariant).IsNotNullOrEmpty()
                ).Select(app =>
                    new Tuple<Version, string, string>(
                        TryParseVersion(app.QuadatoVersion),
                        app.QuadatoPath,
                        app.QuadatoVariant)
                ).Where(
                    pair => null != pair.Item1
                ).Where(
                    pair => LeastSupportedVersion.CompareTo(pair.Item1) < 1
                ).Where(
                    pair => pair.Item1.CompareTo(FirstGreaterUnsupportedVersion) < 0
                ).OrderBy(
                    pair => pair.Item1
                )
                .ToList();
            
            // Orders the list by variant priority after the version sort, so lower-index variants
            // come first.
            SortOrderByPriorities(latestSuitableVersion);

            var allPaths = new List<Tuple<Version, string>>();

            foreach(var i in latestSuitableVersion)
            {
                var path = i?.Item2;
                // Cuts the path at its last backslash. For example "C:\P\Electric P8\2.9.4\Bin"
                // becomes "C:\P\Electric P8\2.9.4". Paths with no backslash are skipped.
                var versionOnKeyIndex = path?.LastIndexOf("\\");
                if (versionOnKeyIndex.HasValue && versionOnKeyIndex.Value >= 0)
                {
                    allPaths.Add( new Tuple<Version, string>(i.Item1,path.Substring(0, versionOnKeyIndex.Value)));
                }
            }

            return allPaths;
        }

        /// <summary>
        /// Returns variant names and paths of supported and installed Quadato versions
        /// </summary>
        /// <returns></returns>
        public static List<KeyValuePair<string, string>> GetQuadatoBinPathsWithNames()
        {
            var allPaths = new List<KeyValuePair<string, string>>();

            foreach (var i in GetQuadatoBinPaths())
            {
                var path = i.Item2;
                // The match is made by substring on the path, not by the stored variant. The
                // checks run in priority order, and paths naming no variant are left out.
                if (path.Contains(SupportedVariants[0]))
                {
                    allPaths.Add(new KeyValuePair<string, string>("QUADATO Electric P8", path));
                }
                else if (path.Contains(SupportedVariants[1]))
                {
                    allPaths.Add(new KeyValuePair<string, string>("QUADATO Pro Panel", path));
                }
                else if (path.Contains(SupportedVariants[2]))
                {
                    allPaths.Add(new KeyValuePair<string, string>("QUADATO Fluid", path));
                }
            }

            return allPaths;
        }

        private static void SortOrderByPriorities(List<Tuple<Version, string, string>> latestSuitableVersion)
        {
            latestSuitableVersion.Sort((
                Tuple<Version, string, string> o, 
                Tuple<Version, string, string> p
            ) =>
            {
              // A lower index means higher priority. Equal variants keep the version order.
              var variantPriorityIndexO = SupportedVariants.IndexOf(o.Item3);
              var variantPriorityIndexP = SupportedVariants.IndexOf(p.Item3);
              if (variantPriorityIndexO > variantPriorityIndexP)
              {
                  return 1;
              }
              else if (variantPriorityIndexO < variantPriorityIndexP)
              {
                  return -1;
              }
              else
              {
                  return o.Item1.CompareTo(p.Item1);
              }
            });
        }

        private static Version TryParseVersion(string versionString)
        {
            // Returns null, not an exception, for null or unparsable text; callers drop those
            // entries.
            if (versionString != null && Version.TryParse(versionString, out Version result))
            {
                return result;
            }

            return null;
        }
    }
}
