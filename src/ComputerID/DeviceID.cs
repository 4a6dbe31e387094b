/*
 * Holds a device ID string and hashes it by running three Pearson hashes over its ASCII bytes,
 * each with its own permutation table, then concatenating the hex results.
 */
using System;
using System.Text;
using QUADATO.Harness.Common.Cryptography;
using System.Security.Cryptography.Xml;
using System.Security.Cryptography;
using QUADATO.Harness.Common.Extensions;

namespace QUADATO.Harness.Common.ComputerID
{
    /// <summary>
    /// Represents unique device ID and provides hashing functionality.
    /// </summary>
    public class DeviceID : IComparable<DeviceID>
    {
        #region Fields

        /// <summary>
        /// Built once when the type is first used and shared by every instance; hashes compared
        /// during verification must come from these same tables.
        /// </summary>
        private static byte[] PRIMARY_PERMUTATION_TABLE = PearsonHash.GeneratePermutationTable(12345);
        private static byte[] SECONDARY_PERMUTATION_TABLE = PearsonHash.GeneratePermutationTable(54321);
        private static byte[] TERTIARY_PERMUTATION_TABLE = PearsonHash.GeneratePermutationTable(15243);

        public const string DEVICE_ID_PATERN = "xxyyzz";

        public string ID { get; private set; }

        public string Hash { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of DeviceId with given device id. 
        /// </summary>
        /// <param name="deviceID">Desired device id.</param>
        internal DeviceID(string deviceID)
        {
            this.ID = deviceID;
        }

        #endregion

        #region Public method - hashing

        public string ComputeHash()
        {
            // A null ID, as in DeviceIDs parsed from a stored hash, leaves Hash untouched and
            // simply returns it.
            if (this.ID != null)
            {
                // ASCII encoding turns each non-ASCII character into '?', so IDs that differ only
                // in such characters hash alike.
                byte[] data = Encoding.ASCII.GetBytes(this.ID);
                this.Hash = PearsonHash.ComputeHash(data, DeviceID.PRIMARY_PERMUTATION_TABLE).ToHexString(false) +
                    PearsonHash.ComputeHash(data, DeviceID.SECONDARY_PERMUTATION_TABLE).ToHexString(false) +
                    PearsonHash.ComputeHash(data, DeviceID.TERTIARY_PERMUTATION_TABLE).ToHexString(false);
            }

            return this.Hash;
        }

        #endregion

        #region IComparable<DeviceID> implementation

        public int CompareTo(DeviceID other)
        {
            // Recomputes both hashes, then compares them with culture-sensitive string comparison.
            return string.Compare(ComputeHash(), other.ComputeHash());
        }

        #endregion
    }
}
