// Stand-in for UIKit's UIGraphics image contexts: a per-thread stack of RGBA pixel buffers of size × scale.
using System;
using System.Collections.Generic;
using CoreGraphics;

namespace UIKit {
	public static partial class UIGraphics {
		[ThreadStatic] static Stack<ImageContext> contexts;

		static Stack<ImageContext> Contexts {
			get { return contexts ?? (contexts = new Stack<ImageContext> ()); }
		}

		internal static ImageContext CurrentImageContext {
			get { return contexts != null && contexts.Count > 0 ? contexts.Peek () : null; }
		}

		// A scale of 0 means the main screen's scale. An empty size opens no context.
		public static void BeginImageContextWithOptions (CGSize size, bool opaque, nfloat scale)
		{
			if (scale <= 0)
				scale = UIScreen.MainScreen.Scale;
			var context = new ImageContext (size, scale, opaque);
			if (context.PixelWidth <= 0 || context.PixelHeight <= 0)
				return;
			Contexts.Push (context);
		}

		public static CGContext GetCurrentContext ()
		{
			return CurrentImageContext?.Context;
		}

		public static UIImage GetImageFromCurrentImageContext ()
		{
			var context = CurrentImageContext;
			if (context == null)
				return null;
			return new UIImage (context.Size, context.Scale, context.PixelWidth, context.PixelHeight, (byte []) context.Pixels.Clone ());
		}

		public static void EndImageContext ()
		{
			if (contexts != null && contexts.Count > 0)
				contexts.Pop ();
		}
	}

	// An open image context: the bitmap context (straight RGBA, rows top to bottom) and the size it was opened with.
	internal sealed class ImageContext {
		public readonly CGSize Size;
		public readonly CGContext Context;

		public ImageContext (CGSize size, nfloat scale, bool opaque)
		{
			Size = size;
			Context = new CGContext (size.Width, size.Height, scale);
			// An opaque context starts black; another one starts transparent.
			if (opaque) {
				var pixels = Context.Pixels;
				for (int i = 3; i < pixels.Length; i += 4)
					pixels [i] = 255;
			}
		}

		public nfloat Scale => Context.Scale;
		public int PixelWidth => Context.PixelWidth;
		public int PixelHeight => Context.PixelHeight;
		public byte [] Pixels => Context.Pixels;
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
			if (background != null)
				Fill (context, area, background, alpha, clip);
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
			var left = (int) Math.Round ((double) (x * scale));
			var top = (int) Math.Round ((double) (y * scale));
			var right = (int) Math.Round ((double) ((x + width) * scale));
			var bottom = (int) Math.Round ((double) ((y + height) * scale));
			return new PixelRect (left, top, right, bottom);
		}

		// Source-over blending of a colour (with an extra alpha factor) into a pixel rectangle.
		static void Fill (CGContext context, PixelRect area, UIColor color, nfloat alpha, PixelRect? clip)
		{
			var pixels = context.Pixels;
			var width = context.PixelWidth;
			area = area.Intersect (new PixelRect (0, 0, width, context.PixelHeight));
			if (clip.HasValue)
				area = area.Intersect (clip.Value);
			if (area.IsEmpty)
				return;
			byte r, g, b, a;
			color.GetBytes (out r, out g, out b, out a);
			var sa = a / 255.0 * (double) alpha;
			if (sa <= 0)
				return;
			for (int py = area.Top; py < area.Bottom; py++) {
				int i = (py * width + area.Left) * 4;
				for (int px = area.Left; px < area.Right; px++, i += 4) {
					var da = pixels [i + 3] / 255.0;
					var oa = sa + da * (1 - sa);
					if (oa <= 0)
						continue;
					pixels [i] = Blend (r, pixels [i], sa, da, oa);
					pixels [i + 1] = Blend (g, pixels [i + 1], sa, da, oa);
					pixels [i + 2] = Blend (b, pixels [i + 2], sa, da, oa);
					pixels [i + 3] = (byte) Math.Round (oa * 255);
				}
			}
		}

		static byte Blend (byte src, byte dst, double sa, double da, double oa)
		{
			return (byte) Math.Round ((src * sa + dst * da * (1 - sa)) / oa);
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

		public bool IsEmpty => Right <= Left || Bottom <= Top;

		public PixelRect Intersect (PixelRect other)
		{
			return new PixelRect (Math.Max (Left, other.Left), Math.Max (Top, other.Top), Math.Min (Right, other.Right), Math.Min (Bottom, other.Bottom));
		}
	}
}
