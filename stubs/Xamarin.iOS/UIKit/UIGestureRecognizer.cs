// Stand-in for the iOS SDK: UIGestureRecognizer and its subclasses, which store their settings (nothing recognises touches here).
using System;
using Foundation;

namespace UIKit {
	[Register ("UIGestureRecognizer", true)]
	public partial class UIGestureRecognizer : NSObject {
		public UIGestureRecognizer ()
		{
		}

		protected internal UIGestureRecognizer (IntPtr handle) : base (handle)
		{
		}

		[Export ("enabled")]
		public virtual bool Enabled { get; set; } = true;

		[Export ("cancelsTouchesInView")]
		public virtual bool CancelsTouchesInView { get; set; } = true;

		[Export ("delaysTouchesBegan")]
		public virtual bool DelaysTouchesBegan { get; set; }

		[Export ("delaysTouchesEnded")]
		public virtual bool DelaysTouchesEnded { get; set; } = true;
	}

	[Register ("UITapGestureRecognizer", true)]
	public partial class UITapGestureRecognizer : UIGestureRecognizer {
		public UITapGestureRecognizer ()
		{
		}

		protected internal UITapGestureRecognizer (IntPtr handle) : base (handle)
		{
		}

		[Export ("numberOfTapsRequired")]
		public virtual nuint NumberOfTapsRequired { get; set; } = 1;

		[Export ("numberOfTouchesRequired")]
		public virtual nuint NumberOfTouchesRequired { get; set; } = 1;
	}

	[Register ("UILongPressGestureRecognizer", true)]
	public partial class UILongPressGestureRecognizer : UIGestureRecognizer {
		public UILongPressGestureRecognizer ()
		{
		}

		protected internal UILongPressGestureRecognizer (IntPtr handle) : base (handle)
		{
		}

		[Export ("minimumPressDuration")]
		public virtual double MinimumPressDuration { get; set; } = 0.5;

		[Export ("allowableMovement")]
		public virtual nfloat AllowableMovement { get; set; } = 10;

		[Export ("numberOfTapsRequired")]
		public virtual nuint NumberOfTapsRequired { get; set; }

		[Export ("numberOfTouchesRequired")]
		public virtual nuint NumberOfTouchesRequired { get; set; } = 1;
	}

	[Register ("UIPinchGestureRecognizer", true)]
	public partial class UIPinchGestureRecognizer : UIGestureRecognizer {
		public UIPinchGestureRecognizer ()
		{
		}

		protected internal UIPinchGestureRecognizer (IntPtr handle) : base (handle)
		{
		}

		[Export ("scale")]
		public virtual nfloat Scale { get; set; } = 1;
	}

	[Register ("UIRotationGestureRecognizer", true)]
	public partial class UIRotationGestureRecognizer : UIGestureRecognizer {
		public UIRotationGestureRecognizer ()
		{
		}

		protected internal UIRotationGestureRecognizer (IntPtr handle) : base (handle)
		{
		}

		[Export ("rotation")]
		public virtual nfloat Rotation { get; set; }
	}

	[Register ("UIPanGestureRecognizer", true)]
	public partial class UIPanGestureRecognizer : UIGestureRecognizer {
		public UIPanGestureRecognizer ()
		{
		}

		protected internal UIPanGestureRecognizer (IntPtr handle) : base (handle)
		{
		}

		[Export ("minimumNumberOfTouches")]
		public virtual nuint MinimumNumberOfTouches { get; set; } = 1;

		[Export ("maximumNumberOfTouches")]
		public virtual nuint MaximumNumberOfTouches { get; set; } = uint.MaxValue;
	}

	[Register ("UIScreenEdgePanGestureRecognizer", true)]
	public partial class UIScreenEdgePanGestureRecognizer : UIPanGestureRecognizer {
		public UIScreenEdgePanGestureRecognizer ()
		{
		}

		protected internal UIScreenEdgePanGestureRecognizer (IntPtr handle) : base (handle)
		{
		}

		[Export ("edges")]
		public virtual UIRectEdge Edges { get; set; }
	}

	[Register ("UISwipeGestureRecognizer", true)]
	public partial class UISwipeGestureRecognizer : UIGestureRecognizer {
		public UISwipeGestureRecognizer ()
		{
		}

		protected internal UISwipeGestureRecognizer (IntPtr handle) : base (handle)
		{
		}

		[Export ("direction")]
		public virtual UISwipeGestureRecognizerDirection Direction { get; set; } = UISwipeGestureRecognizerDirection.Right;

		[Export ("numberOfTouchesRequired")]
		public virtual nuint NumberOfTouchesRequired { get; set; } = 1;
	}
}
