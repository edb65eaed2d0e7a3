// Stand-in for the iOS SDK: text attributes (UIStringAttributes, NSShadow) and paragraph styles with their tab stops.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit {
	public partial class UIStringAttributes {
		public UIStringAttributes ()
		{
		}

		public UIFont Font { get; set; }

		public UIColor ForegroundColor { get; set; }

		public UIColor BackgroundColor { get; set; }

		public NSShadow Shadow { get; set; }

		public NSParagraphStyle ParagraphStyle { get; set; }
	}

	[Register ("NSShadow", true)]
	public partial class NSShadow : NSObject {
		public NSShadow ()
		{
		}

		protected internal NSShadow (IntPtr handle) : base (handle)
		{
		}

		[Export ("shadowColor")]
		public virtual UIColor ShadowColor { get; set; }

		[Export ("shadowOffset")]
		public virtual CGSize ShadowOffset { get; set; }

		[Export ("shadowBlurRadius")]
		public virtual nfloat ShadowBlurRadius { get; set; }
	}

	[Register ("NSParagraphStyle", true)]
	public partial class NSParagraphStyle : NSObject {
		public NSParagraphStyle ()
		{
		}

		protected internal NSParagraphStyle (IntPtr handle) : base (handle)
		{
		}

		// The mutable subclass is the one the documents create; both keep the values here.
		[Export ("lineBreakMode")]
		public virtual UILineBreakMode LineBreakMode { get; set; } = UILineBreakMode.WordWrap;

		[Export ("tabStops")]
		public virtual NSTextTab [] TabStops { get; set; } = new NSTextTab [0];

		[Export ("alignment")]
		public virtual UITextAlignment Alignment { get; set; } = UITextAlignment.Natural;

		[Export ("baseWritingDirection")]
		public virtual NSWritingDirection BaseWritingDirection { get; set; } = NSWritingDirection.Natural;

		[Export ("lineSpacing")]
		public virtual nfloat LineSpacing { get; set; }

		[Export ("paragraphSpacing")]
		public virtual nfloat ParagraphSpacing { get; set; }

		[Export ("paragraphSpacingBefore")]
		public virtual nfloat ParagraphSpacingBefore { get; set; }

		[Export ("headIndent")]
		public virtual nfloat HeadIndent { get; set; }

		[Export ("tailIndent")]
		public virtual nfloat TailIndent { get; set; }

		[Export ("firstLineHeadIndent")]
		public virtual nfloat FirstLineHeadIndent { get; set; }

		[Export ("minimumLineHeight")]
		public virtual nfloat MinimumLineHeight { get; set; }

		[Export ("maximumLineHeight")]
		public virtual nfloat MaximumLineHeight { get; set; }

		[Export ("lineHeightMultiple")]
		public virtual nfloat LineHeightMultiple { get; set; }

		[Export ("defaultTabInterval")]
		public virtual nfloat DefaultTabInterval { get; set; }

		[Export ("hyphenationFactor")]
		public virtual float HyphenationFactor { get; set; }

		[Export ("tighteningFactorForTruncation")]
		public virtual float TighteningFactorForTruncation { get; set; }

		[Export ("allowsDefaultTighteningForTruncation")]
		public virtual bool AllowsDefaultTighteningForTruncation { get; set; }
	}

	[Register ("NSMutableParagraphStyle", true)]
	public partial class NSMutableParagraphStyle : NSParagraphStyle {
		public NSMutableParagraphStyle ()
		{
		}

		protected internal NSMutableParagraphStyle (IntPtr handle) : base (handle)
		{
		}
	}

	[Register ("NSTextTab", true)]
	public partial class NSTextTab : NSObject {
		public NSTextTab (UITextAlignment alignment, nfloat location, NSDictionary options)
		{
			Alignment = alignment;
			Location = location;
			Options = options;
		}

		protected internal NSTextTab (IntPtr handle) : base (handle)
		{
		}

		[Export ("alignment")]
		public virtual UITextAlignment Alignment { get; private set; }

		[Export ("location")]
		public virtual nfloat Location { get; private set; }

		[Export ("options")]
		public virtual NSDictionary Options { get; private set; }
	}
}
