// Stand-in for the iOS SDK: UIKit's string drawing additions to NSString; text is measured with average glyph widths and not painted.
using System;
using CoreGraphics;
using UIKit;

namespace Foundation {
	public partial class NSString {
		// Average advance of a glyph and height of a line, as fractions of the point size.
		const double GlyphWidth = 0.55;
		const double LineHeight = 1.2;

		public CGSize StringSize (UIFont font)
		{
			return Measure (font, double.MaxValue);
		}

		public CGSize StringSize (UIFont font, CGSize constrainedToSize)
		{
			var size = Measure (font, constrainedToSize.Width);
			return new CGSize (size.Width, (nfloat) Math.Min (size.Height, constrainedToSize.Height));
		}

		public CGSize DrawString (CGPoint point, UIFont font)
		{
			return StringSize (font);
		}

		public CGSize DrawString (CGPoint point, UIStringAttributes attributes)
		{
			return StringSize (attributes.Font ?? UIFont.SystemFontOfSize (12));
		}

		// Each line of the text is as wide as its glyphs, wrapped at maxWidth; sizes round up to whole points.
		CGSize Measure (UIFont font, double maxWidth)
		{
			double size = font.PointSize;
			double glyph = size * GlyphWidth;
			double width = 0;
			int lines = 0;
			foreach (var line in ToString ().Split ('\n')) {
				var w = line.Length * glyph;
				var wrapped = maxWidth > 0 && w > maxWidth ? (int) Math.Ceiling (w / maxWidth) : 1;
				lines += wrapped;
				width = Math.Max (width, Math.Min (w, maxWidth));
			}
			return new CGSize ((nfloat) Math.Ceiling (width), (nfloat) Math.Ceiling (lines * size * LineHeight));
		}
	}
}
