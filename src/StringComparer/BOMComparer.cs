/*
 * Orders rows of string cells for a grid-like list. Rows are grouped first by where the value in
 * the type column appears in a configured type list. Within a group they are ordered by one sort
 * column, using the comparer from TextDoubleComparer_Default multiplied by the sort direction.
 * TypeIndex, SortIndex, SortOrder and TypesOrder must be set before sorting, since Compare reads
 * them on every call.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System;

namespace QUADATO.Harness.Common.StringComparer
{
	public class BOMComparer : IComparer<string[]>
	{
		private int _typeIndex;
		private int _sortIndex;
		private List<string> _typesOrder;
		private IComparer<string> _comparer;
		private int _order;

		/// <summary>
		/// Starts ascending, with type grouping off (-1). _sortIndex is never set here and keeps 0,
		/// so column 0 is the sort column until SortIndex is set.
		/// </summary>
		public BOMComparer()
		{
            _comparer = StringComparer.TextDoubleComparer_Default();
            SortOrder = SortOrder.Ascending;
            _typesOrder = new List<string>();
			_typeIndex = -1;
		}

        /// <summary>
        /// String comparer method of the BOMComparer class
        /// </summary>
        /// <param name="x">A string array object that identifies a String to be compared</param>
        /// <param name="y">A string array object that identifies a String to be compared</param>
        /// <returns>Negatice integer if x less than y, 0 if x equals y, positive if X greater than y</returns>
		public int Compare(string[] x, string[] y)
		{
            // Types found in _typesOrder come before types not in it, in list order. This step
            // ignores _order, so a descending sort does not reverse the grouping. Example with
            // list ["A","B"]: a row typed "B" against one typed "A" gives 1. Two unlisted rows, or
            // two rows of the same type, fall through to the sort column.
            if (_typeIndex >= 0)
            {
                int indexInDDList_X = _typesOrder.IndexOf(x[_typeIndex]);
                int indexInDDList_Y = _typesOrder.IndexOf(y[_typeIndex]);
                if ((indexInDDList_X >= 0) && (indexInDDList_Y >= 0))
                {
                    if (indexInDDList_X > indexInDDList_Y)
                    {
                        return 1;
                    }
                    if (indexInDDList_Y > indexInDDList_X)
                    {
                        return -1;
                    }
                }
                else
                {
                    if (indexInDDList_X >= 0)
                    {
                        return -1;
                    }
                    if (indexInDDList_Y >= 0)
                    {
                        return 1;
                    }
                }
            }
            // A sort index of -1 turns off the column comparison, so rows in the same type group
            // compare equal.
            if (_sortIndex == -1)
            {
                return 0; 
            }
            return _comparer.Compare(x[_sortIndex], y[_sortIndex]) * _order;
		}

		public SortOrder SortOrder
		{
			get
			{
				if (_order == 1)
				{
					return SortOrder.Ascending;
				}
				if (_order == -1)
				{
					return SortOrder.Descending;
				}
				return SortOrder.None;
			}
			// Setting SortOrder.None assigns nothing, so _order keeps its previous sign.
			set
			{
				if (value == SortOrder.Ascending)
				{
					_order = 1;
					return;
				}
				if (value == SortOrder.Descending)
				{
					_order = -1;
				}
			}
		}

		public int SortIndex
		{
			get
			{
				return _sortIndex;
			}
			set
			{
				_sortIndex = value;
			}
		}

		public int TypeIndex
		{
			get
			{
				return _typeIndex;
			}
			set
			{
				_typeIndex = value;
			}
		}

		public IEnumerable<string> TypesOrder
		{
			get
			{
				return this._typesOrder;
			}
			// The sequence is copied into a new list, so later changes to the caller's collection
			// do not affect ordering.
			set
			{
				this._typesOrder = new List<string>(value);
			}
		}
	}
}
