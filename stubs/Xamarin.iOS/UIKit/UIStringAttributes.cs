// Stand-in for the iOS SDK: text attributes (UIStringAttributes, NSShadow) and paragraph styles with their tab stops.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit {
	public partial class UIStringAttributes {
		public UIFont Font { get; set; }

		public UIColor ForegroundColor { get; set; }

		public NSShadow Shadow { get; set; }
	}

	[Register ("NSShadow", true)]
	public partial class NSShadow : NSObject {
		[Export ("shadowColor")]
		public virtual UIColor ShadowColor { get; set; }

		[Export ("shadowOffset")]
		public virtual CGSize ShadowOffset { get; set; }
	}

	[Register ("NSParagraphStyle", true)]
	public partial class NSParagraphStyle : NSObject {
		// The mutable subclass is the one the documents create; both keep the values here.
		[Export ("lineBreakMode")]
		public virtual UILineBreakMode LineBreakMode { get; set; } = UILineBreakMode.WordWrap;

		[Export ("tabStops")]
		public virtual NSTextTab [] TabStops { get; set; } = new NSTextTab [0];
	}

	[Register ("NSMutableParagraphStyle", true)]
	public partial class NSMutableParagraphStyle : NSParagraphStyle {
	}

	[Register ("NSTextTab", true)]
	public partial class NSTextTab : NSObject {
		public NSTextTab (UITextAlignment alignment, nfloat location, NSDictionary options)
		{
			Alignment = alignment;
			Location = location;
			Options = options;
		}

		[Export ("alignment")]
		public virtual UITextAlignment Alignment { get; private set; }

		[Export ("location")]
		public virtual nfloat Location { get; private set; }

		[Export ("options")]
		public virtual NSDictionary Options { get; private set; }
	}
}
