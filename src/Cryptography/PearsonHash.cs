using System;

namespace QUADATO.Harness.Common.Cryptography
{
    /// <summary>
    /// Pearson hashing: an 8-bit hash of any data through a permutation table of 0..255.
    /// </summary>
    public static class PearsonHash
    {
        /// <summary>
        /// A permutation of 0..255 shuffled by a random sequence fixed by the seed, so the same
        /// seed always gives the same table.
        /// </summary>
        public static byte[] GeneratePermutationTable(int seed)
        {
            var table = new byte[256];
            for (int i = 0; i < table.Length; i++)
            {
                table[i] = (byte)i;
            }
            var random = new Random(seed);
            for (int i = table.Length - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);
                byte swap = table[i];
                table[i] = table[j];
                table[j] = swap;
            }
            return table;
        }

        public static byte ComputeHash(byte[] data, byte[] table)
        {
            byte hash = 0;
            foreach (byte b in data)
            {
                hash = table[hash ^ b];
            }
            return hash;
        }
    }
}
