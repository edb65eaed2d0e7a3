// Stand-in for the iOS SDK: UILabel, a view that stores its text and how it is drawn.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit {
	[Register ("UILabel", true)]
	public partial class UILabel : UIView {
		public UILabel ()
		{
		}

		public UILabel (CGRect frame) : base (frame)
		{
		}

		protected internal UILabel (IntPtr handle) : base (handle)
		{
		}

		[Export ("text")]
		public virtual string Text { get; set; }

		[Export ("attributedText")]
		public virtual NSAttributedString AttributedText { get; set; }

		[Export ("font")]
		public virtual UIFont Font { get; set; }

		[Export ("textColor")]
		public virtual UIColor TextColor { get; set; }

		[Export ("highlightedTextColor")]
		public virtual UIColor HighlightedTextColor { get; set; }

		[Export ("shadowColor")]
		public virtual UIColor ShadowColor { get; set; }

		[Export ("shadowOffset")]
		public virtual CGSize ShadowOffset { get; set; }

		[Export ("textAlignment")]
		public virtual UITextAlignment TextAlignment { get; set; }

		[Export ("lineBreakMode")]
		public virtual UILineBreakMode LineBreakMode { get; set; } = UILineBreakMode.TailTruncation;

		[Export ("baselineAdjustment")]
		public virtual UIBaselineAdjustment BaselineAdjustment { get; set; }

		[Export ("numberOfLines")]
		public virtual nint Lines { get; set; } = 1;

		[Export ("adjustsFontSizeToFitWidth")]
		public virtual bool AdjustsFontSizeToFitWidth { get; set; }

		[Export ("minimumFontSize")]
		public virtual nfloat MinimumFontSize { get; set; }

		[Export ("minimumScaleFactor")]
		public virtual nfloat MinimumScaleFactor { get; set; }

		[Export ("preferredMaxLayoutWidth")]
		public virtual nfloat PreferredMaxLayoutWidth { get; set; }

		[Export ("enabled")]
		public virtual bool Enabled { get; set; } = true;

		[Export ("highlighted")]
		public virtual bool Highlighted { get; set; }
	}
}
