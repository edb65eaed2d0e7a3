/*
 * Holds a parser base that refuses any XML it cannot map, static checks of the running OS name and
 * version, and three views that draw placeholder glyphs for bar spacing items. The base view
 * strokes a dashed horizontal line across its middle, inset from both edges. The fixed-space view
 * adds a solid block at each end and the flexible-space view adds an outward arrowhead at each
 * end; both call the base Draw first, so the dashed line lies beneath their marks.
 */
using System;

namespace MonoTouch.Design {

	public abstract class ServerParser : Parser {

		protected ServerParser () : base ()
		{

		}

		/// <summary>
		/// Each version check is true on that version or later, e.g. AtLeastiOS82 is true on 8.2
		/// and 9.0 and false on 8.1.
		/// </summary>
		public static bool AtLeastiOS7 {
			get { return UIKit.UIDevice.CurrentDevice.CheckSystemVersion (7,0); }
		}

		public static bool AtLeastiOS8 {
			get { return UIKit.UIDevice.CurrentDevice.CheckSystemVersion (8,0); }
		}

		public static bool AtLeastiOS82 {
			get { return UIKit.UIDevice.CurrentDevice.CheckSystemVersion (8,2); }
		}

		public static bool AtLeastiOS83 {
			get { return UIKit.UIDevice.CurrentDevice.CheckSystemVersion (8,3); }
		}

		public static bool AtLeastiOS9 {
			get { return UIKit.UIDevice.CurrentDevice.CheckSystemVersion (9,0); }
		}

		public static bool AtLeastiOS10 {
			get { return UIKit.UIDevice.CurrentDevice.CheckSystemVersion (10,0); }
		}

		/// <summary>
		/// Either system name string counts as iOS.
		/// </summary>
		public static bool IsIOS {
			get { return UIKit.UIDevice.CurrentDevice.SystemName == "iPhone OS" || UIKit.UIDevice.CurrentDevice.SystemName == "iOS"; }
		}

		public static bool IsTVOS {
			get { return UIKit.UIDevice.CurrentDevice.SystemName == "tvOS"; }
		}

		public static bool IsWatchOS {
			get { return UIKit.UIDevice.CurrentDevice.SystemName == "Watch OS"; }
		}

		/// <summary>
		/// Every branch throws NotSupportedException: an element is reported by its local name,
		/// then an attribute by its name, and anything else by its full text on a new line.
		/// </summary>
		protected override void ParseUnknownElement (ParseContext context)
		{
			if (context.AsXElement != null) {
				throw new NotSupportedException (string.Format ("Could not parse element '{0}'", context.AsXElement.Name.LocalName));
			} else if (context.AsXAttribute != null) {
				throw new NotSupportedException (string.Format ("Could not parse attribute '{0}'", context.AsXAttribute.Name.LocalName));
			} else {
				throw new NotSupportedException (string.Format ("Could not parse: {0}{1}", Environment.NewLine, context.XObject));
			}
		}

	}

	public class ProxiedBarSpaceView : UIKit.UIView {

		protected readonly int Border = 2;
		protected readonly int DashLength = 5;
		protected readonly int LineWidth = 4;

		public ProxiedBarSpaceView () : base ()
		{
			BackgroundColor = UIKit.UIColor.Clear;
		}

		protected CoreGraphics.CGColor LineColor {
			get { return UIKit.UIColor.DarkGray.CGColor; }
		}

		/// <summary>
		/// Both borders are truncated to int; with Bounds running from 0 to 100 they are 2 and 98.
		/// </summary>
		public int LeftBorder {
			get { return (int)(Bounds.Left + (nfloat)Border); }
		}

		public int RightBorder {
			get { return (int)(Bounds.Right - (nfloat)Border); }
		}

		/// <summary>
		/// Integer half of the height, so a height of 45 gives 22.
		/// </summary>
		protected int MiddleVertical {
			get { return (int)(Bounds.Height / 2); }
		}

		public override void Draw (CoreGraphics.CGRect rect)
		{
			base.Draw (rect);
			using (var context = UIKit.UIGraphics.GetCurrentContext ()) {
				context.SaveState ();
				context.SetStrokeColor (LineColor);
				// Dash and gap are both 5 points long.
				context.SetLineDash (0, new nfloat [] { DashLength, DashLength });
				context.SetLineWidth (LineWidth);

				context.BeginPath ();
				// The line stops a further LineWidth short of each border, so a 100-wide view gets
				// a line from 6 to 94, leaving the 2-to-6 and 94-to-98 gaps that the subclasses'
				// end marks fill.
				context.MoveTo (LeftBorder + LineWidth, MiddleVertical);
				context.AddLineToPoint (RightBorder - LineWidth, MiddleVertical);
				context.StrokePath ();
				context.RestoreState ();			}
		}

	}

	public class FixedSpaceView : ProxiedBarSpaceView {

		public FixedSpaceView () : base ()
		{
		}

		/// <summary>
		/// With LineWidth 4 a block is 4 wide and, as drawn, 16 tall, centred on the middle line.
		/// </summary>
		private int BlockHeight {
			get { return (BlockWidth * 2); }
		}

		private int BlockWidth {
			get { return LineWidth; }
		}

		public override void Draw (CoreGraphics.CGRect rect)
		{
			base.Draw (rect);
			using (var context = UIKit.UIGraphics.GetCurrentContext ()) {
				context.SaveState ();
				context.SetFillColor (LineColor);
				context.SetLineWidth (LineWidth);

				context.SaveState ();
				// left block
				context.FillRect (new System.Drawing.RectangleF (LeftBorder, MiddleVertical - BlockHeight, BlockWidth, BlockHeight * 2));
				context.RestoreState ();

				context.SaveState ();
				// right block
				context.FillRect (new System.Drawing.RectangleF (RightBorder - BlockWidth, MiddleVertical - BlockHeight, BlockWidth, BlockHeight * 2));
				context.RestoreState ();
				context.RestoreState ();				
			}
		}
	}

	public class FlexibleSpaceView : ProxiedBarSpaceView {

		public FlexibleSpaceView () : base ()
		{
		}

		/// <summary>
		/// With the default LineWidth this is 8, so each arrowhead is 8 long and 16 tall.
		/// </summary>
		private int ArrowSize {
			get { return (LineWidth * 2); }
		}

		public override void Draw (CoreGraphics.CGRect rect)
		{
			base.Draw (rect);
			using (var context = UIKit.UIGraphics.GetCurrentContext ()) {
				context.SaveState ();
				context.SetFillColor (LineColor);
				context.SetLineWidth (LineWidth);

				context.SaveState ();
				// left arrow
				context.BeginPath ();
				// Triangle with its tip on the left border and its base ArrowSize inward, so it
				// points outward.
				context.MoveTo (LeftBorder, MiddleVertical);
				context.AddLineToPoint (LeftBorder + ArrowSize, MiddleVertical - ArrowSize);
				context.AddLineToPoint (LeftBorder + ArrowSize, MiddleVertical + ArrowSize);
				context.AddLineToPoint (LeftBorder, MiddleVertical);
				context.FillPath ();
				context.RestoreState ();

				context.SaveState ();
				// right arrow
				context.BeginPath ();
				context.MoveTo (RightBorder, MiddleVertical);
				context.AddLineToPoint (RightBorder - ArrowSize, MiddleVertical - ArrowSize);
				context.AddLineToPoint (RightBorder - ArrowSize, MiddleVertical + ArrowSize);
				context.AddLineToPoint (RightBorder, MiddleVertical);
				context.FillPath ();
				context.RestoreState ();
				context.RestoreState ();				
			}
		}
	}

}
