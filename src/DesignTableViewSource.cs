/*
 * Serves a table view from cells built ahead of time rather than dequeued. Sections holds each
 * section's rows in order, SectionNames holds each section's header and footer titles, and
 * CustomRowHeight overrides the height of single cells. The section count comes from SectionNames,
 * so Sections needs at least that many entries or RowsInSection will index past its end.
 */
using System;
using System.Collections.Generic;
using Foundation;
using UIKit;

namespace MonoTouch.Design {
	public class DesignTableViewSource : UITableViewSource
	{
		public List<List<UITableViewCell>> Sections { get; set; }
		public List<Tuple<string, string>> SectionNames { get; private set; }
		public Dictionary<UITableViewCell, float> CustomRowHeight { get; private set; }

		public DesignTableViewSource ()
		{
			SectionNames = new List<Tuple<string, string>> ();
			Sections = new List<List<UITableViewCell>> ();
			CustomRowHeight = new Dictionary<UITableViewCell, float> ();
		}
		
		public override nint RowsInSection (UITableView tableview, nint section)
		{
			// The row count is the length of that section's prebuilt cell list.
			return Sections [ (int) section].Count;
		}

		public override nfloat GetHeightForRow (UITableView tableView, NSIndexPath indexPath)
		{
			float customHeight;
			UITableViewCell row = Sections [indexPath.Section] [indexPath.Row];
			// The lookup is keyed by the cell object itself; any cell without an entry gets the
			// table's uniform RowHeight.
			return CustomRowHeight.TryGetValue (row, out customHeight) ? customHeight : tableView.RowHeight;
		}

		public override UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
		{
			// Returns the stored cell, so a row is backed by the same cell instance on every call.
			return Sections [indexPath.Section] [indexPath.Row];
		}

		public override nint NumberOfSections (UITableView tableView)
		{
			return SectionNames.Count;
		}

		public override string TitleForHeader (UITableView tableView, nint section)
		{
			return SectionNames [(int) section].Item1;
		}

		public override string TitleForFooter (UITableView tableView, nint section)
		{
			// Item2 of the pair is the footer title, while Item1 above is the header title.
			return SectionNames [(int) section].Item2;
		}
	}
}
