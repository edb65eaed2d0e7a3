// Stand-in for UIKit's UIImage: a size with either RGBA pixels (from an image context) or PNG bytes (from data or a file).
using System;
using System.IO;
using System.Runtime.InteropServices;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit {
	[Register ("UIImage", true)]
	public partial class UIImage : NSObject {
		// Images share what they show through their CGImage, so new UIImage (image.CGImage) shows the same.
		sealed class Contents {
			public CGSize Size;
			public int PixelWidth, PixelHeight;
			public byte [] Pixels;   // RGBA rows, or null
			public byte [] Png;      // the PNG the image was read from, or null
		}

		static readonly System.Runtime.CompilerServices.ConditionalWeakTable<CGImage, Contents> cgImageContents = new System.Runtime.CompilerServices.ConditionalWeakTable<CGImage, Contents> ();

		Contents contents;
		CGImage cgImage;

		internal UIImage (CGSize size, int pixelWidth, int pixelHeight, byte [] pixels)
		{
			contents = new Contents { Size = size, PixelWidth = pixelWidth, PixelHeight = pixelHeight, Pixels = pixels };
		}

		UIImage (Contents contents)
		{
			this.contents = contents;
		}

		public UIImage (CGImage cgImage)
		{
			this.cgImage = cgImage;
			if (cgImage == null || !cgImageContents.TryGetValue (cgImage, out contents))
				contents = new Contents ();
		}

		public virtual CGSize Size {
			get { return contents.Size; }
		}

		public virtual CGImage CGImage {
			get {
				if (cgImage == null) {
					cgImage = new CGImage ();
					cgImageContents.AddOrUpdate (cgImage, contents);
				}
				return cgImage;
			}
		}

		#region Loading
		// Only PNG data is understood: the size comes from its IHDR header. Anything else gives null.
		public static UIImage LoadFromData (NSData data)
		{
			if (data == null)
				return null;
			var length = (int) data.Length;
			var bytes = new byte [length];
			if (length > 0)
				Marshal.Copy (data.Bytes, bytes, 0, length);
			return FromPng (bytes);
		}

		static UIImage FromPng (byte [] bytes)
		{
			int width, height;
			if (!Png.ReadSize (bytes, out width, out height))
				return null;
			return new UIImage (new Contents { Size = new CGSize (width, height), PixelWidth = width, PixelHeight = height, Png = bytes });
		}

		// Swizzle-aware class loaders: an IMP swapped in for the selector answers instead of the file system.
		public static UIImage FromBundle (string name)
		{
			return LoadThrough ("imageNamed:", name, () => ReadFile (FindInBundle (name)));
		}

		public static UIImage FromFile (string filename)
		{
			return LoadThrough ("imageWithContentsOfFile:", filename, () => ReadFile (filename));
		}

		static UIImage LoadThrough (string selector, string name, Func<UIImage> builtin)
		{
			var nsName = new NSString (name ?? string.Empty);
			var handle = MethodTable.Call1 (new Class (typeof (UIImage)), selector, nsName.Handle, () => {
				var image = builtin ();
				return image == null ? IntPtr.Zero : image.Handle;
			});
			return Runtime.GetNSObject (handle) as UIImage;
		}

		// The application bundle is the program's directory; a name without an extension also finds its ".png" file.
		static string FindInBundle (string name)
		{
			if (string.IsNullOrEmpty (name))
				return null;
			var path = Path.Combine (AppContext.BaseDirectory, name);
			if (File.Exists (path))
				return path;
			if (Path.GetExtension (name) == string.Empty && File.Exists (path + ".png"))
				return path + ".png";
			return null;
		}

		static UIImage ReadFile (string path)
		{
			if (string.IsNullOrEmpty (path) || !File.Exists (path))
				return null;
			return FromPng (File.ReadAllBytes (path));
		}
		#endregion

		#region Output
		// A PNG of the image's pixels (a read PNG is given back as it was).
		public NSData AsPNG ()
		{
			if (contents.Pixels == null && contents.Png != null)
				return NSData.FromArray (contents.Png);
			var pixels = contents.Pixels ?? new byte [contents.PixelWidth * contents.PixelHeight * 4];
			return NSData.FromArray (Png.Encode (contents.PixelWidth, contents.PixelHeight, pixels));
		}

		// An image of the new size (at scale 1), resampled from this one's pixels.
		public UIImage Scale (CGSize newSize)
		{
			var width = (int) Math.Ceiling ((double) newSize.Width);
			var height = (int) Math.Ceiling ((double) newSize.Height);
			if (width <= 0 || height <= 0)
				return null;
			if (contents.Pixels == null && contents.Png != null && width == contents.PixelWidth && height == contents.PixelHeight)
				return new UIImage (new Contents { Size = newSize, PixelWidth = width, PixelHeight = height, Png = contents.Png });
			var pixels = new byte [width * height * 4];
			var source = contents.Pixels;
			if (source != null && contents.PixelWidth > 0 && contents.PixelHeight > 0) {
				for (int y = 0; y < height; y++) {
					var sy = Math.Min (contents.PixelHeight - 1, y * contents.PixelHeight / height);
					for (int x = 0; x < width; x++) {
						var sx = Math.Min (contents.PixelWidth - 1, x * contents.PixelWidth / width);
						Buffer.BlockCopy (source, (sy * contents.PixelWidth + sx) * 4, pixels, (y * width + x) * 4, 4);
					}
				}
			}
			return new UIImage (newSize, width, height, pixels);
		}
		#endregion
	}
}
