// Stand-in for UIKit's UIGraphics image contexts: a per-thread stack of RGBA pixel buffers of size × scale.
using System;
using System.Collections.Generic;
using CoreGraphics;

namespace UIKit {
	public static partial class UIGraphics {
		[ThreadStatic] static Stack<CGContext> contexts;

		// A scale of 0 means the main screen's scale. An empty size opens no context.
		public static void BeginImageContextWithOptions (CGSize size, bool opaque, nfloat scale)
		{
			if (scale <= 0)
				scale = UIScreen.MainScreen.Scale;
			var context = new CGContext (size, scale, opaque);
			if (context.PixelWidth <= 0 || context.PixelHeight <= 0)
				return;
			(contexts ??= new Stack<CGContext> ()).Push (context);
		}

		public static CGContext GetCurrentContext ()
		{
			return contexts != null && contexts.Count > 0 ? contexts.Peek () : null;
		}

		public static UIImage GetImageFromCurrentImageContext ()
		{
			var context = GetCurrentContext ();
			if (context == null)
				return null;
			return new UIImage (context.Size, context.PixelWidth, context.PixelHeight, (byte []) context.Pixels.Clone ());
		}

		public static void EndImageContext ()
		{
			if (contexts != null && contexts.Count > 0)
				contexts.Pop ();
		}
	}

	// Draws view hierarchies into a bitmap context: each visible view fills its frame with its background colour and
	// then paints itself (Draw), children over parents. Hidden views and views with alpha 0 are skipped with their subviews.
	internal static class ViewRenderer {
		// x, y: where the view's top-left corner lands (in the context's points); sx, sy: the scale from the view's points
		// to the context's points; alpha: the product of the ancestors' alphas; clip: the pixel rectangle to stay in.
		public static void DrawView (CGContext context, UIView view, nfloat x, nfloat y, nfloat sx, nfloat sy, nfloat alpha, PixelRect? clip)
		{
			if (view.Hidden || view.Alpha <= 0)
				return;
			alpha *= view.Alpha;
			var frame = view.Frame;
			var bounds = view.Bounds;
			var area = ToPixels (context, x, y, frame.Width * sx, frame.Height * sy);
			var background = view.BackgroundColor;
			if (background != null) {
				var fill = clip.HasValue ? area.Intersect (clip.Value) : area;
				background.GetRGBA (out var r, out var g, out var b, out var a);
				context.FillPixels (fill.Left, fill.Top, fill.Right, fill.Bottom, r, g, b, a * alpha);
			}
			if (sx == 1 && sy == 1) {
				context.SaveState ();
				context.Translate (x - bounds.X, y - bounds.Y);
				try {
					view.Draw (bounds);
				} finally {
					context.RestoreState ();
				}
			}
			if (view.ClipsToBounds)
				clip = clip.HasValue ? clip.Value.Intersect (area) : area;
			foreach (var child in view.AllSubviews.ToArray ()) {
				var childFrame = child.Frame;
				DrawView (context, child, x + (childFrame.X - bounds.X) * sx, y + (childFrame.Y - bounds.Y) * sy, sx, sy, alpha, clip);
			}
		}

		static PixelRect ToPixels (CGContext context, nfloat x, nfloat y, nfloat width, nfloat height)
		{
			var scale = context.Scale;
			return new PixelRect (CGContext.Round (x * scale), CGContext.Round (y * scale), CGContext.Round ((x + width) * scale), CGContext.Round ((y + height) * scale));
		}
	}

	internal struct PixelRect {
		public readonly int Left, Top, Right, Bottom;

		public PixelRect (int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public PixelRect Intersect (PixelRect other)
		{
			return new PixelRect (Math.Max (Left, other.Left), Math.Max (Top, other.Top), Math.Min (Right, other.Right), Math.Min (Bottom, other.Bottom));
		}
	}
}
