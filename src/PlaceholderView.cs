using System;
using System.Drawing;

using Foundation;
using ObjCRuntime;
using CoreGraphics;

#if WATCH
using UIKit;
#else
#if __UNIFIED__
using UIKit;
#else
using MonoTouch.UIKit;
#endif
#endif

namespace MonoTouch.Design
{
	[Register("PlaceholderView", true)]
	public class PlaceholderView : UIView, IPlaceholder
	{
		Type actualType;
		Object actualObject;

		public PlaceholderView (string text, PlaceholderStyle style, Type actualType = null, Object actualObject = null)
			: this (text, null, style, actualType, actualObject)
		{
		}

		public PlaceholderView (string text, string subtext, PlaceholderStyle style, Type actualType = null, Object actualObject = null)
			: base(UIScreen.MainScreen.Bounds)
		{
			if (actualObject is PlaceholderView || actualType == typeof(PlaceholderView))
				throw new ArgumentException ("Cannot create PlaceholderView for a PlaceholderView");
			this.Style = style;

			AutoresizingMask = UIViewAutoresizing.FlexibleDimensions;
			AutosizesSubviews = false;

			ClipsToBounds = true;

			TextLabel = new UILabel () { Text = text };
			AddSubview (TextLabel);

			if (!String.IsNullOrEmpty (subtext)) {
				SubtextLabel = new UILabel () { Text = subtext };
				AddSubview (SubtextLabel);
			}

			this.actualType = actualType;
			this.actualObject = actualObject;
		}

		public PlaceholderStyle Style { get; set; }

		public Type ActualType {
			get { return actualType; }
		}

		public Object ActualObject {
			get { return actualObject; }
		}

		public bool FadeBackground { get; set; }

		UILabel SubtextLabel { get; set; }

		UILabel TextLabel { get; set; }

		public override void Draw (CGRect rect)
		{
			CGRect bounds = Bounds;

			CGContext context = UIGraphics.GetCurrentContext ();

			if (context == null) {
				return;
			}

			if (Style.HasFlag (PlaceholderStyle.Inset)) {
				var backgroundColor = Style.HasFlag (PlaceholderStyle.Error) ? SharedStyles.ViewControllerErrorPlaceholderBackground.ToCGColor () : SharedStyles.ViewControllerPlaceholderBackground.ToCGColor ();
				context.SetFillColor (backgroundColor);
				context.FillRect (bounds);

				if (NativeExtensions.ApplicationUsesLegacyUI) {
					var black = new CGColor (CGColorSpace.CreateGenericRgb (), new nfloat[] { 0, 0, 0 });
					context.SetStrokeColor (black);
					context.SetLineWidth (10);
					bounds.Inflate (10, 10);
					context.SetShadow (new SizeF (6, 6), 10, null);
					context.StrokeRect (bounds);
					context.SetShadow (new SizeF (-6, -6), 10, null);
					context.StrokeRect (bounds);
				}
			} else if (Style.HasFlag (PlaceholderStyle.Error)) {
				DrawPlaceholderBackground (context, bounds, SharedStyles.ViewErrorPlaceholderBackground, FadeBackground);
			} else {
				DrawPlaceholderBackground (context, bounds, FadeBackground);
			}
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();

			var inset = Style.HasFlag (PlaceholderStyle.Inset);

			// Font and label vertical positioning
			nfloat fontSize = inset ? 28 : 14;
			UIColor fontColor = inset ? SharedStyles.ViewControllerPlaceholderText.ToUIColor () : SharedStyles.ViewPlaceholderText.ToUIColor ();
			SetLabel (TextLabel, UIFont.BoldSystemFontOfSize (fontSize), fontColor);

			CGRect labelFrame = TextLabel.Frame;
			labelFrame = new CGRect (0, (int)((Frame.Height - labelFrame.Height) / 2), Frame.Width, labelFrame.Height);

			if (Style.HasFlag (PlaceholderStyle.CenterViewController)) {
				nfloat viewControllerYOffset = CalculateYOffset (this);
				nfloat placeholderYOffset = (UIApplication.SharedApplication.KeyWindow.Frame.Height) / 2 - viewControllerYOffset;

				labelFrame = new CGRect (labelFrame.X, (int)(placeholderYOffset - labelFrame.Height / 2), labelFrame.Width, labelFrame.Height);
			} else {
				nfloat centerOffset = 0;

				if (Style.HasFlag (PlaceholderStyle.CenterView)) {
					centerOffset = Frame.Height / 2;
				} else if (Style.HasFlag (PlaceholderStyle.CenterSuperview)) {
					centerOffset = (Superview.Frame.Height) / 2 - Frame.Y;
				}

				labelFrame = new CGRect (labelFrame.X, (int)(centerOffset - labelFrame.Height / 2), labelFrame.Width, labelFrame.Height);
			}

			TextLabel.Frame = labelFrame;

			// Subtext font and subtext/label vertical positioning
			if (SubtextLabel != null) {
				fontSize = 14;
				fontColor = inset ? SharedStyles.ViewControllerPlaceholderText.ToUIColor () : SharedStyles.ViewPlaceholderText.ToUIColor ();
				SetLabel (SubtextLabel, UIFont.ItalicSystemFontOfSize (fontSize), fontColor);

				SubtextLabel.Frame = new CGRect (
					0,
					TextLabel.Frame.Bottom + 5,
					Frame.Width,
					SubtextLabel.Frame.Height);
			}
		}

		static nfloat CalculateYOffset (UIView view)
		{
			nfloat offset = 0;

			do {
				offset += view.Frame.Y;
				view = view.Superview;
			} while (view != null);

			return offset;
		}

		static void SetLabel (UILabel label, UIFont font, UIColor color)
		{
			nfloat height = new Foundation.NSString (label.Text).GetStringSize (font).Height;
			label.Frame = new CGRect (0, 0, 0, height);
			label.Font = font;
			label.TextAlignment = UITextAlignment.Center;
			label.AdjustsFontSizeToFitWidth = true;
			label.TextColor = color;
			label.Opaque = false;
			label.BackgroundColor = UIColor.Clear;
		}

		public override string ToString ()
		{
			return String.Format ("[PlaceholderView: Style={0}, ActualType={1}: \"{2}\", \"{3}\"]",
				Style, ActualType, TextLabel.Text, SubtextLabel != null ? SubtextLabel.Text : "");
		}

		public static void DrawPlaceholderBackground (CGContext ctx, CGRect bounds, bool fadeBackground = false)
		{
			DrawPlaceholderBackground (ctx, bounds, SharedStyles.ViewPlaceholderBackground, fadeBackground);
		}

		public static void DrawPlaceholderBackground (CGContext ctx, CGRect bounds, Tuple<float, float, float, float> background, bool fadeBackground = false)
		{
			if (fadeBackground)
				background = background.WithAlpha(0.25f);

			// the background
			var backgroundColor = background.ToCGColor ();
			ctx.SetFillColor (backgroundColor);
			ctx.FillRect (bounds);

			// the rectangle and inset
			ctx.SetStrokeColor (SharedStyles.ViewPlaceholderOuterBorder.ToCGColor ());
			ctx.StrokeRectWithWidth (bounds, 1);
			ctx.SetStrokeColor (SharedStyles.ViewPlaceholderInnerBorder.ToCGColor ());
			ctx.StrokeRectWithWidth (bounds.Inset (1, 1), 1);
		}
	}
}
