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

		protected internal UIScrollView (IntPtr handle) : base (handle)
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

		[Export ("contentInset")]
		public virtual UIEdgeInsets ContentInset { get; set; }

		[Export ("contentSize")]
		public virtual CGSize ContentSize { get; set; }

		[Export ("contentOffset")]
		public virtual CGPoint ContentOffset { get; set; }

		[Export ("scrollEnabled")]
		public virtual bool ScrollEnabled { get; set; } = true;

		[Export ("pagingEnabled")]
		public virtual bool PagingEnabled { get; set; }

		[Export ("bounces")]
		public virtual bool Bounces { get; set; } = true;

		[Export ("bouncesZoom")]
		public virtual bool BouncesZoom { get; set; } = true;

		[Export ("alwaysBounceVertical")]
		public virtual bool AlwaysBounceVertical { get; set; }

		[Export ("alwaysBounceHorizontal")]
		public virtual bool AlwaysBounceHorizontal { get; set; }

		[Export ("directionalLockEnabled")]
		public virtual bool DirectionalLockEnabled { get; set; }

		[Export ("delaysContentTouches")]
		public virtual bool DelaysContentTouches { get; set; } = true;

		[Export ("canCancelContentTouches")]
		public virtual bool CanCancelContentTouches { get; set; } = true;

		[Export ("minimumZoomScale")]
		public virtual nfloat MinimumZoomScale { get; set; } = 1;

		[Export ("maximumZoomScale")]
		public virtual nfloat MaximumZoomScale { get; set; } = 1;

		[Export ("indicatorStyle")]
		public virtual UIScrollViewIndicatorStyle IndicatorStyle { get; set; }

		[Export ("keyboardDismissMode")]
		public virtual UIScrollViewKeyboardDismissMode KeyboardDismissMode { get; set; }
	}
}
