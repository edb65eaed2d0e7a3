// Stand-in for the iOS SDK: UIStackView, whose arranged subviews are its subviews.
using System;
using Foundation;

namespace UIKit {
	[Register ("UIStackView", true)]
	public partial class UIStackView : UIView {
		public UIStackView ()
		{
		}

		protected UIStackView (IntPtr handle) : base (handle)
		{
		}

		// An arranged subview is also a subview of the stack view, as on iOS.
		[Export ("addArrangedSubview:")]
		public virtual void AddArrangedSubview (UIView view)
		{
			AddSubview (view);
		}
	}
}
