/*
 * Holds a string split into an ordered run of numeric and text parts. Parts are appended one at a
 * time with addDouble and addText, read back by position, and joined with "|" for display.
 */
using System.Collections.Generic;
using System.Text;
using System;

namespace QUADATO.Harness.Common.StringComparer
{
    internal class DoubleTextString
    {
        /// <summary>
        /// Item1 true marks a number held in Item3, with Item2 empty. False marks text held in
        /// Item2, with Item3 set to 0.
        /// </summary>
        protected List<Tuple<bool, string, double>> _Parts;

        internal DoubleTextString()
        {
            this._Parts = new List<Tuple<bool, string, double>>();
        }

        internal int length
        {
            get
            {
                return this._Parts.Count;
            }
        }

        public Tuple<bool, string, double> this[int pnIdx]
        {
            get
            {
                return this._Parts[pnIdx];
            }
        }

        public void addDouble(double pdDouble)
        {
            this._Parts.Add(Tuple.Create<bool, string, double>(true, string.Empty, pdDouble));
        }

        public void addText(string psText)
        {
            this._Parts.Add(Tuple.Create<bool, string, double>(false, psText, 0));
        }

        public override string ToString()
        {
            StringBuilder loResult = new StringBuilder();
            for (int i = 0; i < this._Parts.Count; i++)
            {
                Tuple<bool, string, double> loPart = this._Parts[i];
                if (loPart.Item1)
                {
                    // The number is formatted with the current culture. Example: the text "ab"
                    // followed by 3.5 gives "ab|3.5" once RemoveLastChar drops the trailing bar.
                    loResult.Append(loPart.Item3.ToString()).Append("|");
                }
                else
                {
                    loResult.Append(loPart.Item2).Append("|");
                }
            }
            loResult.RemoveLastChar();
            return loResult.ToString();
        }
    }
}
