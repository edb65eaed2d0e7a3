// Stand-in for the iOS SDK: CGPath, CGGradient and CGImage.
using System;
using System.Collections.Generic;
using ObjCRuntime;

namespace CoreGraphics {
	[Flags]
	public enum CGGradientDrawingOptions {
		None = 0,
		DrawsBeforeStartLocation = 1,
		DrawsAfterEndLocation = 2,
	}

	public partial class CGPath : INativeObject {
		readonly IntPtr handle = Runtime.NewHandle ();
		// The figures of the path, each a list of points; a closed figure ends where it began.
		internal readonly List<List<CGPoint>> figures = new List<List<CGPoint>> ();

		public CGPath ()
		{
		}

		public IntPtr Handle => handle;

		// Starts a new figure at the first point and draws lines through the others.
		public void AddLines (CGPoint [] points)
		{
			if (points.Length > 0)
				figures.Add (new List<CGPoint> (points));
		}

		public void CloseSubpath ()
		{
			if (figures.Count == 0)
				return;
			var figure = figures [figures.Count - 1];
			figure.Add (figure [0]);
		}
	}

	public partial class CGGradient : INativeObject {
		readonly IntPtr handle = Runtime.NewHandle ();

		public CGGradient (CGColorSpace colorspace, CGColor [] colors)
		{
			ColorSpace = colorspace;
			Colors = colors;
		}

		public IntPtr Handle => handle;

		internal CGColorSpace ColorSpace { get; }

		internal CGColor [] Colors { get; }
	}

	// A bitmap: rows of RGBA bytes, not premultiplied.
	public partial class CGImage : INativeObject {
		readonly IntPtr handle = Runtime.NewHandle ();

		internal CGImage (int width, int height, byte [] rgba)
		{
			PixelWidth = width;
			PixelHeight = height;
			Pixels = rgba;
		}

		public IntPtr Handle => handle;

		internal int PixelWidth { get; }
		internal int PixelHeight { get; }
		internal byte [] Pixels { get; }
	}
}
