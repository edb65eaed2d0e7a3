// Stand-in for the iOS SDK: UILabel, a view that stores its text and how it is drawn.
using System;
using Foundation;

namespace UIKit {
	[Register ("UILabel", true)]
	public partial class UILabel : UIView {
		public UILabel ()
		{
		}

		protected UILabel (IntPtr handle) : base (handle)
		{
		}

		[Export ("text")]
		public virtual string Text { get; set; }

		[Export ("font")]
		public virtual UIFont Font { get; set; }

		[Export ("textColor")]
		public virtual UIColor TextColor { get; set; }

		[Export ("shadowColor")]
		public virtual UIColor ShadowColor { get; set; }

		[Export ("textAlignment")]
		public virtual UITextAlignment TextAlignment { get; set; }

		[Export ("adjustsFontSizeToFitWidth")]
		public virtual bool AdjustsFontSizeToFitWidth { get; set; }
	}
}
