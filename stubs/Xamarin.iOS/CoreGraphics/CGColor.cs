// Stand-in for the iOS SDK: CGColorSpace and CGColor, colours as components of a colour space.
using System;
using ObjCRuntime;

namespace CoreGraphics {
	public enum CGColorSpaceModel {
		Monochrome,
		RGB,
		CMYK,
	}

	public partial class CGColorSpace : INativeObject {
		readonly IntPtr handle = Runtime.NewHandle ();

		internal CGColorSpace (CGColorSpaceModel model)
		{
			Model = model;
		}

		public IntPtr Handle => handle;

		public CGColorSpaceModel Model { get; }

		public static CGColorSpace CreateGenericRgb () => new CGColorSpace (CGColorSpaceModel.RGB);
		public static CGColorSpace CreateDeviceRGB () => new CGColorSpace (CGColorSpaceModel.RGB);
		public static CGColorSpace CreateDeviceCmyk () => new CGColorSpace (CGColorSpaceModel.CMYK);

		// How many components a colour of this space has, alpha included.
		internal int ComponentCount => Model == CGColorSpaceModel.CMYK ? 5 : 4;
	}

	public partial class CGColor : INativeObject {
		readonly IntPtr handle = Runtime.NewHandle ();
		readonly nfloat [] components;

		// The components without alpha take alpha 1.
		public CGColor (CGColorSpace colorspace, nfloat [] components)
		{
			ColorSpace = colorspace ?? throw new ArgumentNullException (nameof (colorspace));
			var count = colorspace.ComponentCount;
			if (components.Length < count - 1)
				throw new ArgumentException (string.Format ("A colour of this space needs {0} components", count - 1), nameof (components));
			this.components = new nfloat [count];
			for (int i = 0; i < count; i++)
				this.components [i] = i < components.Length ? components [i] : (nfloat) 1;
		}

		public CGColor (CGColor source, nfloat alpha)
		{
			ColorSpace = source.ColorSpace;
			components = (nfloat []) source.components.Clone ();
			components [components.Length - 1] = alpha;
		}

		public IntPtr Handle => handle;

		public CGColorSpace ColorSpace { get; }

		// The colour as red, green, blue and alpha, each 0 to 1.
		internal void GetRGBA (out double red, out double green, out double blue, out double alpha)
		{
			var c = components;
			alpha = c [c.Length - 1];
			if (ColorSpace.Model == CGColorSpaceModel.CMYK) {
				red = (1 - c [0]) * (1 - c [3]);
				green = (1 - c [1]) * (1 - c [3]);
				blue = (1 - c [2]) * (1 - c [3]);
			} else {
				red = c [0];
				green = c [1];
				blue = c [2];
			}
		}
	}
}
