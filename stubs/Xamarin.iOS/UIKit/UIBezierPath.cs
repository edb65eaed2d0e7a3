// Stand-in for UIKit's UIBezierPath: a rectangle path that fills through the current context; strokes draw nothing, as in CGContext.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit {
	[Register ("UIBezierPath", true)]
	public partial class UIBezierPath : NSObject {
		CGRect rect;

		public static UIBezierPath FromRect (CGRect rect)
		{
			return new UIBezierPath { rect = rect };
		}

		public virtual nfloat LineWidth { get; set; } = 1;

		public void SetLineDash (nfloat [] values, nfloat phase)
		{
		}

		public virtual void Fill ()
		{
			var context = UIGraphics.GetCurrentContext ();
			if (context == null)
				return;
			context.FillRect (rect);
		}

		public virtual void Stroke ()
		{
		}
	}
}
