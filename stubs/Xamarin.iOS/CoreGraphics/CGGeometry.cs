// Stand-in for the iOS SDK: the CoreGraphics geometry structs CGPoint, CGSize and CGRect.
using System;
using System.Drawing;
using System.Globalization;

namespace CoreGraphics {
	[Serializable]
	public partial struct CGPoint : IEquatable<CGPoint> {
		public static readonly CGPoint Empty;

		nfloat x, y;

		public CGPoint (nfloat x, nfloat y)
		{
			this.x = x;
			this.y = y;
		}

		public nfloat X { get { return x; } set { x = value; } }
		public nfloat Y { get { return y; } set { y = value; } }

		public static bool operator == (CGPoint a, CGPoint b) => a.x == b.x && a.y == b.y;
		public static bool operator != (CGPoint a, CGPoint b) => !(a == b);
		public bool Equals (CGPoint other) => this == other;
		public override bool Equals (object obj) => obj is CGPoint other && this == other;
		public override int GetHashCode () => HashCode.Combine (x, y);
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "{{X={0}, Y={1}}}", (double) x, (double) y);
	}

	[Serializable]
	public partial struct CGSize : IEquatable<CGSize> {
		public static readonly CGSize Empty;

		nfloat width, height;

		public CGSize (nfloat width, nfloat height)
		{
			this.width = width;
			this.height = height;
		}

		public nfloat Width { get { return width; } set { width = value; } }
		public nfloat Height { get { return height; } set { height = value; } }

		public bool IsEmpty => width == 0 && height == 0;

		public static implicit operator CGSize (SizeF size) => new CGSize (size.Width, size.Height);

		public static bool operator == (CGSize a, CGSize b) => a.width == b.width && a.height == b.height;
		public static bool operator != (CGSize a, CGSize b) => !(a == b);
		public bool Equals (CGSize other) => this == other;
		public override bool Equals (object obj) => obj is CGSize other && this == other;
		public override int GetHashCode () => HashCode.Combine (width, height);
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "{{Width={0}, Height={1}}}", (double) width, (double) height);
	}

	[Serializable]
	public partial struct CGRect : IEquatable<CGRect> {
		nfloat x, y, width, height;

		public CGRect (nfloat x, nfloat y, nfloat width, nfloat height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public CGRect (CGPoint location, CGSize size)
			: this (location.X, location.Y, size.Width, size.Height)
		{
		}

		public nfloat X { get { return x; } set { x = value; } }
		public nfloat Y { get { return y; } set { y = value; } }
		public nfloat Width { get { return width; } set { width = value; } }
		public nfloat Height { get { return height; } set { height = value; } }

		public nfloat Left => x;
		public nfloat Right => x + width;
		public nfloat Bottom => y + height;

		public CGPoint Location => new CGPoint (x, y);
		public CGSize Size => new CGSize (width, height);

		public bool IsEmpty => width <= 0 || height <= 0;

		public void Inflate (nfloat dx, nfloat dy)
		{
			x -= dx;
			y -= dy;
			width += dx * 2;
			height += dy * 2;
		}

		public static implicit operator CGRect (RectangleF rect) => new CGRect (rect.X, rect.Y, rect.Width, rect.Height);

		public static bool operator == (CGRect a, CGRect b) => a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
		public static bool operator != (CGRect a, CGRect b) => !(a == b);
		public bool Equals (CGRect other) => this == other;
		public override bool Equals (object obj) => obj is CGRect other && this == other;
		public override int GetHashCode () => HashCode.Combine (x, y, width, height);
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "{{X={0}, Y={1}, Width={2}, Height={3}}}", (double) x, (double) y, (double) width, (double) height);
	}

	public static partial class CGRectExtensions {
		// A rectangle moved in by dx on the left and right and dy on the top and bottom; negative values grow it.
		public static CGRect Inset (this CGRect rect, nfloat dx, nfloat dy)
		{
			return new CGRect (rect.X + dx, rect.Y + dy, rect.Width - dx * 2, rect.Height - dy * 2);
		}
	}
}
