/*
 * Random test-data builders for the comparer code, all drawing from one static Random.
 * GenerateTextNumberSequences builds a pool of letter strings with GenerateString. It then
 * concatenates pool entries with number runs from GenerateNumberSequence, alternating the two
 * kinds of fragment.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QUADATO.Harness.Common.StringComparer
{
    //Simple methods to be used for test-data-generation
    internal class HelperMethods
    {
        private static Random _rand;

        static HelperMethods()
        {
            _rand = new Random();
        }

        internal static void SwapInts(ref int A, ref int B)
        {
            int X = A;
            A = B;
            B = X;
        }

        /// <summary>
        /// The result is Array1's items followed by Array2's, for example {1,2} and {3} give
        /// {1,2,3}.
        /// </summary>
        internal static int[] JoinInts(int[] Array1, int[] Array2)
        {
            int lnLength1 = Array1.Length;
            int lnLength2 = Array2.Length;
            int[] lnlSum = new int[lnLength1 + lnLength2];
            for (int i1 = 0; i1 < lnLength1; i1++)
            {
                lnlSum[i1] = Array1[i1];
            }
            for (int i2 = 0; i2 < lnLength2; i2++)
            {
                lnlSum[lnLength1 + i2] = Array2[i2];
            }
            return lnlSum;
        }

        internal static List<string> GenerateTextNumberSequences(int Count, int MinTextLength, int MaxTextLength, int MaxNumSeqLength, char[] Separators)
        {
            // The pool has exactly max(Count/10, 20) strings, because the loop below runs to the
            // list's Capacity. For example, Count 500 gives 50 texts and Count 100 gives 20.
            List<string> lTexts = new List<string>(Math.Max(Count / 10, 20)); //Die Anzahl der benutzten Texte wird auf ein Zehntel reduziert
            List<string> lResult = new List<string>(Count);
            StringBuilder lCurrent = new StringBuilder();
            //Erzeuge Texte
            foreach (int i1 in System.Linq.Enumerable.Range(1, lTexts.Capacity))
            {
                lTexts.Add(GenerateString(MinTextLength, MaxTextLength));
            }
            //Erzeuge NumberText-Fragmente
            foreach (int i1 in System.Linq.Enumerable.Range(1, Count))
            {
                //Anzahlt Fragmente
                int lnSeqCount = _rand.Next(1, MaxNumSeqLength + 1);
                // The first fragment kind is random and later fragments alternate between text and
                // number runs. Number values range from 1 to 20.
                bool lbText = _rand.NextBool();
                lCurrent.Clear();
                foreach (int i2 in System.Linq.Enumerable.Range(1, lnSeqCount))
                {
                    lCurrent.Append(lbText ? lTexts[_rand.Next(0, lTexts.Count)] :
                    GenerateNumberSequence(MaxNumSeqLength, 1, 20, Separators));
                    lbText = !lbText;
                }
                lResult.Add(lCurrent.ToString());
            }
            return lResult;
        }

        /// <summary>
        /// One separator is chosen for the whole run, and the run has 1 to MaxNumSeqLength numbers.
        /// The +1 on the bounds makes Random.Next's exclusive upper bound inclusive. Example:
        /// separator '.' may give "3.17.5".
        /// </summary>
        internal static string GenerateNumberSequence(int MaxNumSeqLength, int MinNumValue, int MaxNumValue, char[] Separators)
        {
            //Auswählen eines zufälligen Separators
            int lnSeparator = _rand.Next(0, Separators.Length);
            StringBuilder lString = new StringBuilder();
            int lnSeqLength = _rand.Next(1, MaxNumSeqLength + 1);
            //Sequenz zusammensetzen
            foreach (int i3 in System.Linq.Enumerable.Range(1, lnSeqLength))
            {
                //Nummer hinzufügen
                lString.Append(_rand.Next(MinNumValue, MaxNumValue + 1)).Append(Separators[lnSeparator]);
            }
            lString.RemoveLastChar();
            return lString.ToString();
        }

        /// <summary>
        /// Lowercase letters 'a' to 'z', with a length from MinLength to MaxLength inclusive.
        /// </summary>
        internal static string GenerateString(int MinLength, int MaxLength)
        {
            int lnLength = _rand.Next(MinLength, MaxLength + 1);
            char[] lString = new char[lnLength];
            for (int i1 = 0; i1 < lnLength; i1++)
            {
                lString[i1] = (char)_rand.Next((int)'a', (int)'z' + 1);
            }
            return new string(lString);
        }

    }
}
