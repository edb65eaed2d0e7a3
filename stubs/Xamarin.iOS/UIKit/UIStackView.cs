// Stand-in for the iOS SDK: UIStackView, which keeps its arranged subviews and the stacking settings.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace UIKit {
	[Register ("UIStackView", true)]
	public partial class UIStackView : UIView {
		readonly List<UIView> arrangedSubviews = new List<UIView> ();

		public UIStackView ()
		{
		}

		public UIStackView (CGRect frame) : base (frame)
		{
		}

		public UIStackView (UIView [] views)
		{
			foreach (var view in views)
				AddArrangedSubview (view);
		}

		protected internal UIStackView (IntPtr handle) : base (handle)
		{
		}

		[Export ("arrangedSubviews")]
		public virtual UIView [] ArrangedSubviews {
			get { return arrangedSubviews.ToArray (); }
		}

		// An arranged subview is also a subview of the stack view, as on iOS.
		[Export ("addArrangedSubview:")]
		public virtual void AddArrangedSubview (UIView view)
		{
			arrangedSubviews.Remove (view);
			arrangedSubviews.Add (view);
			AddSubview (view);
		}

		[Export ("removeArrangedSubview:")]
		public virtual void RemoveArrangedSubview (UIView view)
		{
			arrangedSubviews.Remove (view);
		}

		[Export ("axis")]
		public virtual UILayoutConstraintAxis Axis { get; set; }

		[Export ("alignment")]
		public virtual UIStackViewAlignment Alignment { get; set; }

		[Export ("distribution")]
		public virtual UIStackViewDistribution Distribution { get; set; }

		[Export ("spacing")]
		public virtual nfloat Spacing { get; set; }

		[Export ("baselineRelativeArrangement")]
		public virtual bool BaselineRelativeArrangement { get; set; }

		[Export ("layoutMarginsRelativeArrangement")]
		public virtual bool LayoutMarginsRelativeArrangement { get; set; }
	}
}
