// Stand-in for UIKit's UIColor: an RGBA colour (or one wrapping a CGColor), with the named system colours.
using System;
using CoreGraphics;
using Foundation;

namespace UIKit {
	[Register ("UIColor", true)]
	public partial class UIColor : NSObject {
		readonly nfloat red, green, blue, alpha;
		readonly string systemColorName;
		CGColor cgColor;

		public UIColor (nfloat red, nfloat green, nfloat blue, nfloat alpha)
		{
			// Components are clamped to 0–1 in this stub, whereas UIKit from iOS 10 keeps values
			// outside that range as extended sRGB components.
			this.red = Clamp (red);
			this.green = Clamp (green);
			this.blue = Clamp (blue);
			this.alpha = Clamp (alpha);
		}

		UIColor (nfloat red, nfloat green, nfloat blue, nfloat alpha, string systemColorName) : this (red, green, blue, alpha)
		{
			this.systemColorName = systemColorName;
		}

		UIColor (CGColor color, nfloat red, nfloat green, nfloat blue, nfloat alpha) : this (red, green, blue, alpha)
		{
			cgColor = color;
		}

		static nfloat Clamp (nfloat value)
		{
			return value < 0 ? 0 : (value > 1 ? 1 : value);
		}

		public static UIColor FromRGBA (nfloat red, nfloat green, nfloat blue, nfloat alpha)
		{
			return new UIColor (red, green, blue, alpha);
		}

		public static UIColor FromRGB (nfloat red, nfloat green, nfloat blue)
		{
			return new UIColor (red, green, blue, 1);
		}

		public static UIColor FromWhiteAlpha (nfloat white, nfloat alpha)
		{
			return new UIColor (white, white, white, alpha);
		}

		// The colour keeps its CGColor (and its colour space); drawing uses it as RGBA.
		public static UIColor FromCGColor (CGColor color)
		{
			if (color == null)
				return null;
			double r, g, b, a;
			color.GetRGBA (out r, out g, out b, out a);
			return new UIColor (color, (nfloat) r, (nfloat) g, (nfloat) b, (nfloat) a);
		}

		public void GetRGBA (out nfloat red, out nfloat green, out nfloat blue, out nfloat alpha)
		{
			red = this.red;
			green = this.green;
			blue = this.blue;
			alpha = this.alpha;
		}

		public virtual CGColor CGColor {
			get {
				if (cgColor == null)
					cgColor = new CGColor (CGColorSpace.CreateDeviceRGB (), new nfloat [] { red, green, blue, alpha });
				return cgColor;
			}
		}

		public virtual void SetColor ()
		{
			SetFill ();
			SetStroke ();
		}

		public virtual void SetFill ()
		{
			UIGraphics.GetCurrentContext ()?.SetFillColor (CGColor);
		}

		public virtual void SetStroke ()
		{
			UIGraphics.GetCurrentContext ()?.SetStrokeColor (CGColor);
		}

		// The name of a system colour (the class selector it came from); nil for other colours.
		[Export ("_systemColorName")]
		internal NSString SystemColorName ()
		{
			return systemColorName != null ? new NSString (systemColorName) : null;
		}

		public override string Description {
			// Every colour prints in the extended sRGB space here, white-based ones included,
			// whereas UIKit prints colours made from a white value in its extended grey space.
			get { return string.Format ("UIExtendedSRGBColorSpace {0:0.######} {1:0.######} {2:0.######} {3:0.######}", (double) red, (double) green, (double) blue, (double) alpha); }
		}

		#region System colours
		static UIColor Named (string name, nfloat red, nfloat green, nfloat blue, nfloat alpha)
		{
			return new UIColor (red, green, blue, alpha, name);
		}

		static UIColor SystemWhite (string name, nfloat white, nfloat alpha)
		{
			return new UIColor (white, white, white, alpha, name);
		}

		[Export ("blackColor")]
		public static UIColor Black => SystemWhite ("blackColor", 0, 1);

		[Export ("whiteColor")]
		public static UIColor White => SystemWhite ("whiteColor", 1, 1);

		[Export ("clearColor")]
		public static UIColor Clear => SystemWhite ("clearColor", 0, 0);

		[Export ("darkGrayColor")]
		public static UIColor DarkGray => SystemWhite ("darkGrayColor", (nfloat) (1 / 3.0), 1);

		[Export ("lightGrayColor")]
		public static UIColor LightGray => SystemWhite ("lightGrayColor", (nfloat) (2 / 3.0), 1);

		[Export ("darkTextColor")]
		public static UIColor DarkTextColor => SystemWhite ("darkTextColor", 0, 1);

		[Export ("lightTextColor")]
		public static UIColor LightTextColor => SystemWhite ("lightTextColor", 1, (nfloat) 0.6);

		[Export ("groupTableViewBackgroundColor")]
		public static UIColor GroupTableViewBackgroundColor => Named ("groupTableViewBackgroundColor", (nfloat) (239 / 255.0), (nfloat) (239 / 255.0), (nfloat) (244 / 255.0), 1);

		[Export ("tableCellGroupedBackgroundColor")]
		internal static UIColor TableCellGroupedBackgroundColor => SystemWhite ("tableCellGroupedBackgroundColor", 1, 1);

		[Export ("scrollViewTexturedBackgroundColor")]
		internal static UIColor ScrollViewTexturedBackgroundColor => Named ("scrollViewTexturedBackgroundColor", (nfloat) 0.43, (nfloat) 0.44, (nfloat) 0.47, 1);

		[Export ("viewFlipsideBackgroundColor")]
		internal static UIColor ViewFlipsideBackgroundColor => Named ("viewFlipsideBackgroundColor", (nfloat) 0.09, (nfloat) 0.09, (nfloat) 0.11, 1);

		// The default tint of views.
		internal static UIColor SystemTint => Named ("systemBlueColor", 0, (nfloat) (122 / 255.0), 1, 1);
		#endregion
	}
}
