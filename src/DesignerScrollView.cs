/*
 * A UIScrollView subclass that reports itself as a UIScrollView and draws itself as a placeholder
 * with the label "Scroll View" centred in its bounds. The background is drawn by PlaceholderView's
 * shared helper.
 */
using System;

using Foundation;
using UIKit;
using CoreGraphics;
using System.Drawing;

namespace MonoTouch.Design
{
	[Register("DesignerScrollView")]
	public class DesignerScrollView : UIScrollView, IPlaceholder
	{
		public DesignerScrollView()
			: base()
		{
			base.Opaque = false;
		}

		public Type ActualType {
			get { return typeof(UIScrollView); }
		}

		public Object ActualObject {
			get { return this; }
		}

		/// <summary>
		/// The override reads and writes only this field, so assignments never reach the base
		/// property. The constructor sets the base value to false directly.
		/// </summary>
		bool opaque;
		public override bool Opaque {
			get { return opaque; }
			set { opaque = value; }
		}

		public override void Draw (CGRect rect)
		{
			// On iOS 7 and later, each enabled scroll indicator is counted as a subview the user
			// did not add. With both indicators enabled, 3 subviews means the user added one and 2
			// means none.
			int offset = ServerParser.AtLeastiOS7
				? (ShowsHorizontalScrollIndicator ? 1 : 0)
				  + (ShowsVerticalScrollIndicator ? 1 : 0)
				: 0;
			bool userAddedSubview = Subviews.Length > offset;
			RectangleF bounds = Bounds.ToRectangleF();

			CGContext ctx = UIGraphics.GetCurrentContext();
			if (ctx != null) {
				ctx.SaveState();
				PlaceholderView.DrawPlaceholderBackground(ctx, (CGRect)bounds, userAddedSubview);
				ctx.RestoreState();
			}

			var message = new NSString("Scroll View");
			var messageFont = UIFont.BoldSystemFontOfSize(14);
			var messageSize = message.GetStringSize(messageFont);
			UIColor.White.SetColor();
			// The text's top-left corner is the bounds centre minus half the text size, which
			// centres the text.
			message.DrawStringExtension (new CGPoint (RectEx.Center(bounds).X - messageSize.Width / 2,
			                    RectEx.Center(bounds).Y - messageSize.Height / 2),
			                    messageFont);
		}
	}
}
