// Stand-in for the iOS SDK: UITableView and its cells, header/footer views and source. The table lays out its header view,
// sections (header, rows, footer) and footer view from top to bottom, asking its source for the rows and their heights.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace UIKit {
	[Register ("UITableView", true)]
	public partial class UITableView : UIScrollView {
		// Heights iOS uses for a section title: plain tables show a small bar, grouped ones more space.
		const float PlainTitleHeight = 22;
		const float GroupedHeaderTitleHeight = 38;
		const float GroupedFooterTitleHeight = 30;
		const float GroupedSpacing = 18;

		class Section {
			public CGRect Rect;
			public UITableViewHeaderFooterView Header;
			public UITableViewHeaderFooterView Footer;
			public List<CGRect> Rows = new List<CGRect> ();
			public List<UITableViewCell> Cells = new List<UITableViewCell> ();
		}

		readonly List<Section> sections = new List<Section> ();
		UIView tableHeaderView;
		UIView tableFooterView;
		// As in UIKit, the table counts the heights its header and footer views had when they were set.
		nfloat tableHeaderHeight, tableFooterHeight;
		UITableViewSource source;

		public UITableView ()
		{
		}

		public UITableView (CGRect frame, UITableViewStyle style) : base (frame)
		{
			Style = style;
		}

		protected UITableView (IntPtr handle) : base (handle)
		{
		}

		[Export ("style")]
		public virtual UITableViewStyle Style { get; private set; }

		[Export ("rowHeight")]
		public virtual nfloat RowHeight { get; set; } = 44;

		[Export ("sectionHeaderHeight")]
		public virtual nfloat SectionHeaderHeight { get; set; } = -1;

		[Export ("sectionFooterHeight")]
		public virtual nfloat SectionFooterHeight { get; set; } = -1;

		[Export ("tableHeaderView")]
		public virtual UIView TableHeaderView {
			get { return tableHeaderView; }
			set { ReplaceSubview (ref tableHeaderView, ref tableHeaderHeight, value); }
		}

		[Export ("tableFooterView")]
		public virtual UIView TableFooterView {
			get { return tableFooterView; }
			set { ReplaceSubview (ref tableFooterView, ref tableFooterHeight, value); }
		}

		void ReplaceSubview (ref UIView field, ref nfloat height, UIView value)
		{
			if (field == value)
				return;
			if (field != null && field.Superview == this)
				field.RemoveFromSuperview ();
			field = value;
			height = value == null ? 0 : value.Frame.Height;
			if (value != null)
				AddSubview (value);
			LayoutTable ();
		}

		public UITableViewSource Source {
			get { return source; }
			set {
				source = value;
				ReloadData ();
			}
		}

		[Export ("reloadData")]
		public virtual void ReloadData ()
		{
			foreach (var section in sections) {
				section.Header?.RemoveFromSuperview ();
				section.Footer?.RemoveFromSuperview ();
				foreach (var cell in section.Cells)
					if (cell.Superview == this)
						cell.RemoveFromSuperview ();
			}
			sections.Clear ();

			if (source != null) {
				var sectionCount = (long) source.NumberOfSections (this);
				for (int s = 0; s < sectionCount; s++) {
					var section = new Section ();
					var header = source.TitleForHeader (this, s);
					if (header != null)
						section.Header = new UITableViewHeaderFooterView (header);
					var footer = source.TitleForFooter (this, s);
					if (footer != null)
						section.Footer = new UITableViewHeaderFooterView (footer);

					var rowCount = (long) source.RowsInSection (this, s);
					for (int r = 0; r < rowCount; r++) {
						// Every row's cell is requested and added as a subview when data is
						// reloaded, while UIKit asks its data source only for the cells of rows
						// that are on screen.
						var cell = source.GetCell (this, NSIndexPath.FromItemSection (r, s));
						section.Cells.Add (cell);
						// A null cell still keeps its row and rect here, while UIKit raises an
						// exception when the data source returns no cell for a row.
						if (cell != null)
							AddSubview (cell);
					}
					if (section.Header != null)
						AddSubview (section.Header);
					if (section.Footer != null)
						AddSubview (section.Footer);
					sections.Add (section);
				}
			}
			LayoutTable ();
		}

		nfloat TitleHeight (string title, nfloat setHeight, bool header)
		{
			if (setHeight >= 0 && title != null)
				return setHeight;
			if (Style == UITableViewStyle.Grouped)
				return title != null ? (header ? GroupedHeaderTitleHeight : GroupedFooterTitleHeight) : GroupedSpacing;
			return title != null ? PlainTitleHeight : 0;
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			LayoutTable ();
		}

		// Puts everything below the previous part at the table's full width; the content size is the total height.
		void LayoutTable ()
		{
			var width = Bounds.Width;
			nfloat y = 0;
			if (tableHeaderView != null) {
				tableHeaderView.Frame = new CGRect (0, 0, width, tableHeaderView.Frame.Height);
				y += tableHeaderHeight;
			}

			for (int s = 0; s < sections.Count; s++) {
				var section = sections [s];
				var top = y;

				var headerHeight = TitleHeight (section.Header?.Text, SectionHeaderHeight, true);
				if (section.Header != null)
					section.Header.Frame = new CGRect (0, y, width, headerHeight);
				y += headerHeight;

				section.Rows.Clear ();
				for (int r = 0; r < section.Cells.Count; r++) {
					var height = source != null ? source.GetHeightForRow (this, NSIndexPath.FromItemSection (r, s)) : RowHeight;
					var rect = new CGRect (0, y, width, height);
					section.Rows.Add (rect);
					if (section.Cells [r] != null)
						section.Cells [r].Frame = rect;
					y += height;
				}

				var footerHeight = TitleHeight (section.Footer?.Text, SectionFooterHeight, false);
				if (section.Footer != null)
					section.Footer.Frame = new CGRect (0, y, width, footerHeight);
				y += footerHeight;

				section.Rect = new CGRect (0, top, width, y - top);
			}

			if (tableFooterView != null) {
				tableFooterView.Frame = new CGRect (0, y, width, tableFooterView.Frame.Height);
				y += tableFooterHeight;
			}
			ContentSize = new CGSize (width, y);
		}

		[Export ("rectForSection:")]
		public virtual CGRect RectForSection (nint section)
		{
			return sections [(int) section].Rect;
		}

		[Export ("rectForRowAtIndexPath:")]
		public virtual CGRect RectForRowAtIndexPath (NSIndexPath indexPath)
		{
			return sections [(int) indexPath.Section].Rows [(int) indexPath.Row];
		}

		[Export ("headerViewForSection:")]
		public virtual UITableViewHeaderFooterView GetHeaderView (nint section)
		{
			return (int) section < sections.Count ? sections [(int) section].Header : null;
		}

		[Export ("footerViewForSection:")]
		public virtual UITableViewHeaderFooterView GetFooterView (nint section)
		{
			return (int) section < sections.Count ? sections [(int) section].Footer : null;
		}
	}

	[Register ("UITableViewHeaderFooterView", true)]
	public partial class UITableViewHeaderFooterView : UIView {
		// The section title it shows (text is not drawn here).
		internal UITableViewHeaderFooterView (string text)
		{
			Text = text;
		}

		internal string Text { get; }
	}

	[Register ("UITableViewCell", true)]
	public partial class UITableViewCell : UIView {
		UIView contentView;
		UILabel textLabel;
		UILabel detailTextLabel;
		UIImageView imageView;
		UITableViewCellStyle style;

		public UITableViewCell (UITableViewCellStyle style, string reuseIdentifier)
		{
			InitCell (style, reuseIdentifier);
		}

		protected internal UITableViewCell (IntPtr handle) : base (handle)
		{
			InitCell (UITableViewCellStyle.Default, null);
		}

		// The content view fills the cell; the text labels and image view of the cell's style are inside it.
		void InitCell (UITableViewCellStyle style, string reuseIdentifier)
		{
			this.style = style;
			ReuseIdentifier = reuseIdentifier == null ? null : new NSString (reuseIdentifier);
			if (contentView == null) {
				contentView = new UIView (Bounds);
				AddSubview (contentView);
				imageView = new UIImageView ();
				textLabel = new UILabel ();
				contentView.AddSubview (imageView);
				contentView.AddSubview (textLabel);
			}
			if (style != UITableViewCellStyle.Default && detailTextLabel == null) {
				detailTextLabel = new UILabel ();
				contentView.AddSubview (detailTextLabel);
			}
		}

		[Export ("initWithFrame:reuseIdentifier:")]
		internal IntPtr InitWithFrame (CGRect frame, NSString reuseIdentifier)
		{
			Frame = frame;
			InitCell (UITableViewCellStyle.Default, reuseIdentifier?.ToString ());
			return Handle;
		}

		[Export ("style")]
		internal int CellStyle {
			get { return (int) style; }
		}

		[Export ("hidesAccessoryWhenEditing")]
		internal bool HidesAccessoryWhenEditing { get; set; } = true;

		[Export ("reuseIdentifier")]
		public virtual NSString ReuseIdentifier { get; private set; }

		[Export ("contentView")]
		public virtual UIView ContentView {
			get { return contentView; }
		}

		[Export ("textLabel")]
		public virtual UILabel TextLabel {
			get { return textLabel; }
		}

		[Export ("detailTextLabel")]
		public virtual UILabel DetailTextLabel {
			get { return detailTextLabel; }
		}

		[Export ("imageView")]
		public virtual UIImageView ImageView {
			get { return imageView; }
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			contentView.Frame = Bounds;
		}
	}

	[Register ("UITableViewSource")]
	public partial class UITableViewSource : NSObject {
		[Export ("numberOfSectionsInTableView:")]
		public virtual nint NumberOfSections (UITableView tableView)
		{
			return 1;
		}

		[Export ("tableView:numberOfRowsInSection:")]
		public virtual nint RowsInSection (UITableView tableview, nint section)
		{
			return 0;
		}

		[Export ("tableView:heightForRowAtIndexPath:")]
		public virtual nfloat GetHeightForRow (UITableView tableView, NSIndexPath indexPath)
		{
			return tableView.RowHeight;
		}

		[Export ("tableView:cellForRowAtIndexPath:")]
		public virtual UITableViewCell GetCell (UITableView tableView, NSIndexPath indexPath)
		{
			return null;
		}

		[Export ("tableView:titleForHeaderInSection:")]
		public virtual string TitleForHeader (UITableView tableView, nint section)
		{
			return null;
		}

		[Export ("tableView:titleForFooterInSection:")]
		public virtual string TitleForFooter (UITableView tableView, nint section)
		{
			return null;
		}
	}
}
