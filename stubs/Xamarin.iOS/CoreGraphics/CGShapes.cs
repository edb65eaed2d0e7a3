// Stand-in for the iOS SDK: CGPath, CGGradient and CGImage.
using System;
using ObjCRuntime;

namespace CoreGraphics {
	[Flags]
	public enum CGGradientDrawingOptions {
		DrawsBeforeStartLocation = 1,
		DrawsAfterEndLocation = 2,
	}

	// Paths draw nothing in this stand-in, so a path keeps no points.
	public partial class CGPath : INativeObject {
		readonly IntPtr handle = Runtime.NewHandle ();

		public CGPath ()
		{
		}

		public IntPtr Handle => handle;

		public void AddLines (CGPoint [] points)
		{
		}

		public void CloseSubpath ()
		{
		}
	}

	// Gradients draw nothing in this stand-in, so a gradient keeps no colours.
	public partial class CGGradient : INativeObject {
		readonly IntPtr handle = Runtime.NewHandle ();

		public CGGradient (CGColorSpace colorspace, CGColor [] colors)
		{
		}

		public IntPtr Handle => handle;
	}

	// What an image shows is kept by the UIImage it came from (UIImage finds it again from the CGImage).
	public partial class CGImage : INativeObject {
		readonly IntPtr handle = Runtime.NewHandle ();

		internal CGImage ()
		{
		}

		public IntPtr Handle => handle;
	}
}
