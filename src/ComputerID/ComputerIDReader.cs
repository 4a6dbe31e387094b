/*
 * Builds a hardware fingerprint from WMI device data and scores how closely a stored fingerprint
 * matches the local machine. For each device type, GetDeviceID joins all property values into an
 * ID string and caches it per hash version, and DeviceID hashes that string. GetComputerHash joins
 * the per-type hashes with "-" and appends "#" plus the version. VerifyComputerHash reads the
 * version back from the stored string, recomputes the local hash under that version, and compares
 * the parts by position against the weight table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUADATO.Harness.Common.Extensions;
using QUADATO.Harness.Common.Cryptography;
using QUADATO.Harness.Common.Utils;

namespace QUADATO.Harness.Common.ComputerID
{
    /// <summary>
    /// Computer hash algorithm implementation.
    /// </summary>
    public static class ComputerIDReader
    {
        #region Constants

        private const string ID_DELIMITER = "|";
        private const string HASH_DELIMITER = "-";
        private const string VERSION_DELIMITER = "#";

        private const int EMPTY_FIELDS_SUPPORTED_END_VERSION = 0;

        /// <summary>
        /// The score starts at CRITERIUM_MAX and loses the weight of each mismatched part; a hash
        /// passes only if the score stays strictly above SAME_HASH_LIMIT.
        /// </summary>
        private const int CRITERIUM_MAX = 100;
        private const int SAME_HASH_LIMIT = 75;

        /// <summary>
        /// Weights are indexed by hash part position and sum to 100, so the array needs one entry
        /// per device type. Example: a mismatch only in the fourth part leaves 70 and fails; a
        /// mismatch only in the first part leaves 80 and passes; mismatches in the first and second
        /// parts leave exactly 75, which fails.
        /// </summary>
        private static int[] HASH_PART_WEIGHT = new int[] { 20, 5, 10, 30, 15, 10, 10 };

        #endregion

        #region Private variables

        /// <summary>
        /// The cache is keyed by hash version and then by device type, so WMI is queried once per
        /// pair for the life of the process and later hardware changes are not picked up.
        /// </summary>
        private static Dictionary<int, Dictionary<Device.DeviceType, DeviceID>> DEVICES_IDS = new Dictionary<int, Dictionary<Device.DeviceType, DeviceID>>();

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the hash pattern defined by MemberID values. Can be used for validation of hash length, etc.
        /// </summary>
        public static string HashPattern
        {
            get
            {
                string pattern = string.Empty;
                foreach (Device.DeviceType type in Enum<Device.DeviceType>.GetValues())
                {
                    pattern += HASH_DELIMITER + DeviceID.DEVICE_ID_PATERN;
                }

                // Each value prepends "-xxyyzz", so only the leading delimiter needs trimming; the
                // pattern has no "#version" suffix.
                return pattern.TrimStart(HASH_DELIMITER[0]);
            }
        }

        #endregion

        #region Public methods

        public static string GetComputerHash()
        {
            return GetComputerHash(Device.HASH_VERSION);
        }

        private static string GetComputerHash(int hashVersion)
        {
            string hash = "";
            Enum<Device.DeviceType>.GetValues().ToList().ForEach(deviceType =>
            {
                DeviceID deviceID = ComputerIDReader.GetDeviceID(deviceType, hashVersion);
                hash += deviceID.ComputeHash() + HASH_DELIMITER;
            });

            // Trim removes the trailing delimiter left by the loop; for example, parts a, b and c
            // under version 1 give "a-b-c#1".
            return hash.Trim(HASH_DELIMITER[0]) + VERSION_DELIMITER + hashVersion;
        }

        public static bool VerifyComputerHash(string computerHash)
        {
            // Recomputing under the stored version gives both sides the same property lists and
            // empty-field handling, so an older-version hash can still match.
            List<DeviceID> localComputerIDs = ParseHash(GetComputerHash(GetHashVersion(computerHash)));
            List<DeviceID> verifableComputerIDs = ParseHash(computerHash);

            if (localComputerIDs.Count != verifableComputerIDs.Count)
                throw new ArgumentException("Provided hash is not in required format.", "computerHash");

            int sameHashRatio = CRITERIUM_MAX;
            for (int i = 0; i < localComputerIDs.Count; i++)
            {
                if (!string.Equals(localComputerIDs[i].Hash, verifableComputerIDs[i].Hash))
                    sameHashRatio -= HASH_PART_WEIGHT[i];
            }

            return sameHashRatio > SAME_HASH_LIMIT;
        }

        public static bool VerifyHashPattern(string hash)
        {
            if (string.IsNullOrEmpty(hash))
                return false;

            // Only the number of "-" parts is checked, not their length or content.
            return ParseHash(hash).Count == Enum<Device.DeviceType>.GetValues().Count();
        }

        #endregion

        #region Helpers

        private static int GetHashVersion(string hash)
        {
            int version = EMPTY_FIELDS_SUPPORTED_END_VERSION;
            string[] items = hash.Split(new string[] { VERSION_DELIMITER }, StringSplitOptions.None);
            // A hash with no "#" is treated as version 0. Text after a second "#" is ignored, and
            // a non-integer suffix throws.
            if (items.Length == 1)
                return version;

            if (!int.TryParse(items[1], out version))
                throw new InvalidOperationException("Cannot parse version from given hash. It is probably corrupted or in wrong format.");

            return version;
        }

        private static List<DeviceID> ParseHash(string computerHash)
        {
            computerHash = computerHash.Split(new string[] { VERSION_DELIMITER }, StringSplitOptions.None)[0];
            List<DeviceID> result = new List<DeviceID>();
            // Splitting keeps empty entries, so "a--b" yields three parts. Each resulting DeviceID
            // has a null ID, so ComputeHash returns the stored part unchanged.
            computerHash.Split(new string[] { HASH_DELIMITER }, StringSplitOptions.None).ToList().ForEach(hashPart =>
            {
                result.Add(new DeviceID(null) { Hash = hashPart });
            });

            return result;
        }

        private static DeviceID GetDeviceID(Device.DeviceType type, int hashVersion)
        {
            if (!DEVICES_IDS.ContainsKey(hashVersion))
                DEVICES_IDS.Add(hashVersion, new Dictionary<Device.DeviceType, DeviceID>());

            if (!DEVICES_IDS[hashVersion].ContainsKey(type))
            {
                string id = "";
                Device.GetAllDevices(type, hashVersion).ToList().ForEach(device =>
                {
                    device.Properties.ToList().ForEach(property =>
                    {
                        id += property.ToString() + ID_DELIMITER;
                    });
                });

                // From version 1 on, empty values are dropped and the ID is wrapped in delimiters.
                // For values "A", "", "B", version 0 gives "A||B|" and later versions give
                // "|A|B|"; a type with no values gives "||".
                if (hashVersion > EMPTY_FIELDS_SUPPORTED_END_VERSION)
                    id = ID_DELIMITER + string.Join(ID_DELIMITER, id.Split(new string[] { ID_DELIMITER }, StringSplitOptions.RemoveEmptyEntries).ToArray()) + ID_DELIMITER;

                DEVICES_IDS[hashVersion][type] = new DeviceID(id);
            }

            return DEVICES_IDS[hashVersion][type];
        }

        #endregion
    }
}
