// Stand-in for UIKit's UIBezierPath: a rectangle path that fills or strokes through the current context.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit {
	[Register ("UIBezierPath", true)]
	public partial class UIBezierPath : NSObject {
		CGRect rect;
		nfloat [] dashes;
		nfloat dashPhase;

		public UIBezierPath ()
		{
		}

		protected UIBezierPath (IntPtr handle) : base (handle)
		{
		}

		[Export ("bezierPathWithRect:")]
		public static UIBezierPath FromRect (CGRect rect)
		{
			return new UIBezierPath { rect = rect };
		}

		[Export ("lineWidth")]
		public virtual nfloat LineWidth { get; set; } = 1;

		public void SetLineDash (nfloat [] values, nfloat phase)
		{
			dashes = values;
			dashPhase = phase;
		}

		[Export ("fill")]
		public virtual void Fill ()
		{
			var context = UIGraphics.GetCurrentContext ();
			if (context == null)
				return;
			context.FillRect (rect);
		}

		[Export ("stroke")]
		public virtual void Stroke ()
		{
			var context = UIGraphics.GetCurrentContext ();
			if (context == null)
				return;
			context.SaveState ();
			context.SetLineWidth (LineWidth);
			if (dashes != null)
				context.SetLineDash (dashPhase, dashes);
			context.StrokeRect (rect);
			context.RestoreState ();
		}
	}
}
