// Stand-in for the iOS SDK: UIScrollView, a view that stores its content size, insets and indicator settings.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit {
	[Register ("UIScrollView", true)]
	public partial class UIScrollView : UIView {
		// As on iOS 7 and later, each shown scroll indicator is a subview of the scroll view.
		UIImageView horizontalIndicator;
		UIImageView verticalIndicator;

		public UIScrollView ()
		{
			InitScrollView ();
		}

		public UIScrollView (CGRect frame) : base (frame)
		{
			InitScrollView ();
		}

		protected UIScrollView (IntPtr handle) : base (handle)
		{
			InitScrollView ();
		}

		void InitScrollView ()
		{
			ShowsHorizontalScrollIndicator = true;
			ShowsVerticalScrollIndicator = true;
		}

		[Export ("showsHorizontalScrollIndicator")]
		public virtual bool ShowsHorizontalScrollIndicator {
			get { return horizontalIndicator != null; }
			set { SetIndicator (ref horizontalIndicator, value); }
		}

		[Export ("showsVerticalScrollIndicator")]
		public virtual bool ShowsVerticalScrollIndicator {
			get { return verticalIndicator != null; }
			set { SetIndicator (ref verticalIndicator, value); }
		}

		void SetIndicator (ref UIImageView indicator, bool shown)
		{
			if (shown && indicator == null) {
				indicator = new UIImageView ();
				AddSubview (indicator);
			} else if (!shown && indicator != null) {
				indicator.RemoveFromSuperview ();
				indicator = null;
			}
		}

		UIEdgeInsets contentInset;

		// As on iOS, a scroll view resting at its top keeps its content just below the top inset.
		[Export ("contentInset")]
		public virtual UIEdgeInsets ContentInset {
			get { return contentInset; }
			set {
				if (ContentOffset.Y == -contentInset.Top)
					ContentOffset = new CGPoint (ContentOffset.X, -value.Top);
				contentInset = value;
			}
		}

		[Export ("contentSize")]
		public virtual CGSize ContentSize { get; set; }

		// The content offset is the origin of the bounds, so the content is drawn shifted by it.
		[Export ("contentOffset")]
		public virtual CGPoint ContentOffset {
			get { return Bounds.Location; }
			set { Bounds = new CGRect (value, Bounds.Size); }
		}
	}
}
