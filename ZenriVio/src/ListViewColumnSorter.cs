/*
 * Compares two list-view rows by the text of one column. Cells are compared as numbers when both
 * parse as doubles under the current culture, otherwise as case-insensitive text, and the sort
 * order set decides the sign.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace ZenriVio
{
	/// <summary>
	/// Sorts list-view rows by one column, numerically when both cells hold numbers.
	/// </summary>
	public class ListViewColumnSorter : IComparer
	{
		private int mColumnToSort = 0;
		private SortOrder mOrderOfSort = SortOrder.None;
		private readonly CaseInsensitiveComparer mObjectCompare = new CaseInsensitiveComparer();

		public int Compare(object x, object y)
		{
			ListViewItem a = (ListViewItem)x;
			ListViewItem b = (ListViewItem)y;
			// A row with fewer cells than the sort column counts as empty text, so short rows sort
			// with blanks rather than throwing.
			string ta = mColumnToSort < a.SubItems.Count ? a.SubItems[mColumnToSort].Text : string.Empty;
			string tb = mColumnToSort < b.SubItems.Count ? b.SubItems[mColumnToSort].Text : string.Empty;
			int result;
			double da, db;
			if (double.TryParse(ta, out da) && double.TryParse(tb, out db))
			{
				result = da.CompareTo(db);
			}
			else
			{
				result = mObjectCompare.Compare(ta, tb);
			}
			if (mOrderOfSort == SortOrder.Ascending)
			{
				return result;
			}
			if (mOrderOfSort == SortOrder.Descending)
			{
				return -result;
			}
			// With SortOrder.None every pair compares equal.
			return 0;
		}

		public int SortColumn
		{
			get { return mColumnToSort; }
			set { mColumnToSort = value; }
		}

		public SortOrder Order
		{
			get { return mOrderOfSort; }
			set { mOrderOfSort = value; }
		}
	}
}
