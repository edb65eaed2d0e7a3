// Stand-in for the iOS SDK: UIView properties that the storyboard parser sets by name from view attributes.
using System;
using Foundation;

namespace UIKit {
	public partial class UIView {
		[Export ("contentMode")]
		public virtual UIViewContentMode ContentMode { get; set; }

		[Export ("userInteractionEnabled")]
		public virtual bool UserInteractionEnabled { get; set; } = true;

		[Export ("multipleTouchEnabled")]
		public virtual bool MultipleTouchEnabled { get; set; }

		[Export ("exclusiveTouch")]
		public virtual bool ExclusiveTouch { get; set; }

		[Export ("clearsContextBeforeDrawing")]
		public virtual bool ClearsContextBeforeDrawing { get; set; } = true;

		[Export ("tag")]
		public virtual nint Tag { get; set; }

		[Export ("restorationIdentifier")]
		public virtual string RestorationIdentifier { get; set; }

		[Export ("layoutMargins")]
		public virtual UIEdgeInsets LayoutMargins { get; set; } = new UIEdgeInsets (8, 8, 8, 8);

		[Export ("preservesSuperviewLayoutMargins")]
		public virtual bool PreservesSuperviewLayoutMargins { get; set; }
	}
}
