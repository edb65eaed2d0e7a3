// Stand-in for the iOS SDK: UISegmentedControl, whose segments are subviews, each holding the view that shows its title or image.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace UIKit {
	[Register ("UISegmentedControl", true)]
	public partial class UISegmentedControl : UIControl {
		public UISegmentedControl ()
		{
		}

		protected UISegmentedControl (IntPtr handle) : base (handle)
		{
		}

		// One segment: a subview of the control that holds the label or image view showing its content.
		[Register ("UISegment", true)]
		class UISegment : UIView {
			public UIView InfoView;
			public nfloat Width;
			public CGSize ContentOffset;

			public UISegment (UIView infoView)
			{
				InfoView = infoView;
				AddSubview (infoView);
			}
		}

		readonly List<UISegment> segments = new List<UISegment> ();

		[Export ("selectedSegmentIndex")]
		public virtual nint SelectedSegment { get; set; } = -1;

		void Insert (UIView infoView, nint pos)
		{
			var index = (int) Math.Max (0, Math.Min ((long) pos, segments.Count));
			var segment = new UISegment (infoView);
			segments.Insert (index, segment);
			AddSubview (segment);
			LayoutSegments ();
		}

		[Export ("insertSegmentWithTitle:atIndex:animated:")]
		public virtual void InsertSegment (string title, nint pos, bool animated)
		{
			Insert (new UILabel { Text = title, TextAlignment = UITextAlignment.Center }, pos);
		}

		[Export ("insertSegmentWithImage:atIndex:animated:")]
		public virtual void InsertSegment (UIImage image, nint pos, bool animated)
		{
			Insert (new UIImageView (image), pos);
		}

		[Export ("setWidth:forSegmentAtIndex:")]
		public virtual void SetWidth (nfloat width, nint segment)
		{
			segments [(int) segment].Width = width;
			LayoutSegments ();
		}

		[Export ("setContentOffset:forSegmentAtIndex:")]
		public virtual void SetContentOffset (CGSize offset, nint segment)
		{
			segments [(int) segment].ContentOffset = offset;
			LayoutSegments ();
		}

		[Export ("infoViewForSegment:")]
		internal UIView InfoViewForSegment (int index)
		{
			return index >= 0 && index < segments.Count ? segments [index].InfoView : null;
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			LayoutSegments ();
		}

		// Segments with a set width keep it; the others share what is left of the control's width equally.
		// Each info view fills its segment, moved by the segment's content offset.
		void LayoutSegments ()
		{
			if (segments.Count == 0)
				return;
			var bounds = Bounds;
			nfloat fixedWidth = 0;
			int autoCount = 0;
			foreach (var segment in segments) {
				if (segment.Width > 0)
					fixedWidth += segment.Width;
				else
					autoCount++;
			}
			nfloat autoWidth = autoCount == 0 ? (nfloat) 0 : (nfloat) Math.Max (0, (double) (bounds.Width - fixedWidth) / autoCount);
			nfloat x = 0;
			foreach (var segment in segments) {
				var width = segment.Width > 0 ? segment.Width : autoWidth;
				segment.Frame = new CGRect (x, 0, width, bounds.Height);
				segment.InfoView.Frame = new CGRect (segment.ContentOffset.Width, segment.ContentOffset.Height, width, bounds.Height);
				x += width;
			}
		}
	}
}
