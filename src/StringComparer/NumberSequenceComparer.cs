/*
 * Compares arrays of numbers element by element, with two settings fixed at construction.
 * ImportanceAscending picks the direction in which shared positions are compared. ShorterIsSmaller
 * decides ties when one array is a prefix-equal match of the other. The ulong overload applies the
 * same rules as the int[] overload required by IComparer<int[]>.
 */
using System.Collections.Generic;
using System;

namespace QUADATO.Harness.Common.StringComparer
{
    internal class NumberSequenceComparer : IComparer<int[]>
    {
        private bool _importanceAscending;
        private bool _shorterIsSmaller;

        public NumberSequenceComparer()
        {
            this.ImportanceAscending = true;
            this.ShorterIsSmaller = true;
        }

        /// <summary>
        /// The chained parameterless constructor sets both defaults first, then both are
        /// overwritten here. The setters are private, so the settings never change after
        /// construction.
        /// </summary>
        public NumberSequenceComparer(bool pbImportanceAscending, bool pbShorterIsSmaller) : this()
        {
            this.ImportanceAscending = pbImportanceAscending;
            this.ShorterIsSmaller = pbShorterIsSmaller;
        }

        /// <summary>
        /// Same algorithm as the int[] overload below, for ulong arrays.
        /// </summary>
        public int Compare(ulong[] x, ulong[] y)
        {
            try
            {
                if (ImportanceAscending)
                {
                    int lenMax = Math.Min(x.Length, y.Length);
                    for (int i = 0; i < lenMax; i++)
                    {
                        if (x[i] < y[i])
                        {
                            return -1;
                        }
                        if (x[i] > y[i])
                        {
                            return 1;
                        }
                    }
                    if (x.Length == y.Length)
                    {
                        return 0;
                    }
                    return (this.ShorterIsSmaller) ? ((x.Length < y.Length) ? -1 : 1) : ((x.Length < y.Length) ? 1 : -1);
                }
                int lenMaxRevers = Math.Min(x.Length, y.Length);
                for (int ind = lenMaxRevers - 1; ind >= 0; ind--)
                {
                    if (x[ind] < y[ind])
                    {
                        return -1;
                    }
                    if (x[ind] > y[ind])
                    {
                        return 1;
                    }
                }
                if (x.Length == y.Length)
                {
                    return 0;
                }
                return (this.ShorterIsSmaller) ? ((x.Length < y.Length) ? -1 : 1) : ((x.Length < y.Length) ? 1 : -1);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// With ImportanceAscending the first differing element from index 0 decides. Otherwise the
        /// positions shared by both arrays are scanned from the last one down to 0. Example:
        /// x={1,5} and y={2,3} give -1 ascending (1&lt;2) and 1 otherwise (5&gt;3).
        /// </summary>
        public int Compare(int[] x, int[] y)
        {
            try
            {
                if (this.ImportanceAscending)
                {
                    int lenMax = Math.Min(x.Length, y.Length);
                    for (int i = 0; i < lenMax; i++)
                    {
                        if (x[i] < y[i])
                        {
                            return -1;
                        }
                        if (x[i] > y[i])
                        {
                            return 1;
                        }
                    }
                    // When all shared positions are equal, length decides. Example: {1,2} against
                    // {1,2,3} gives -1 if ShorterIsSmaller is true and 1 if it is false.
                    if (x.Length == y.Length)
                    {
                        return 0;
                    }
                    return (this.ShorterIsSmaller) ? ((x.Length < y.Length) ? -1 : 1) : ((x.Length < y.Length) ? 1 : -1);
                }
                int lenMaxRevers = Math.Min(x.Length, y.Length);
                for (int ind = lenMaxRevers - 1; ind >= 0; ind--)
                {
                    if (x[ind] < y[ind])
                    {
                        return -1;
                    }
                    if (x[ind] > y[ind])
                    {
                        return 1;
                    }
                }
                if (x.Length == y.Length)
                {
                    return 0;
                }
                return (this.ShorterIsSmaller) ? ((x.Length < y.Length) ? -1 : 1) : ((x.Length < y.Length) ? 1 : -1);
            }
            catch (Exception)
            {
                // Any exception, such as from a null array, makes the pair compare as equal.
                return 0;
            }
        }

        public bool ImportanceAscending
        {
            get
            {
                return this._importanceAscending;
            }
            private set
            {
                this._importanceAscending = value;
            }
        }

        public bool ShorterIsSmaller
        {
            get
            {
                return this._shorterIsSmaller;
            }
            private set
            {
                this._shorterIsSmaller = value;
            }
        }
    }
}
