using System;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

namespace MonoTouch.Design
{
	public enum SizeClassValue
	{
		Any,
		Compact,
		Regular,
	}

	/// <summary>
	/// A width and height size class. Documents name one in a variation key: "default" for
	/// Any/Any, otherwise e.g. "widthClass=compact" or "heightClass=regular-widthClass=compact".
	/// </summary>
	[Serializable]
	public struct SizeClass : IEquatable<SizeClass>
	{
		public static readonly SizeClass Any = new SizeClass (SizeClassValue.Any, SizeClassValue.Any);

		public SizeClass (SizeClassValue width, SizeClassValue height)
		{
			Width = width;
			Height = height;
		}

		public SizeClassValue Width { get; private set; }
		public SizeClassValue Height { get; private set; }

		public static SizeClass FromVariationKey (string key)
		{
			var width = SizeClassValue.Any;
			var height = SizeClassValue.Any;
			if (!string.IsNullOrEmpty (key) && key != "default") {
				foreach (var part in key.Split ('-')) {
					var pair = part.Split ('=');
					if (pair.Length != 2)
						continue;
					var value = pair [1] == "compact" ? SizeClassValue.Compact : pair [1] == "regular" ? SizeClassValue.Regular : SizeClassValue.Any;
					if (pair [0] == "widthClass")
						width = value;
					else if (pair [0] == "heightClass")
						height = value;
				}
			}
			return new SizeClass (width, height);
		}

		public string ToVariationKey ()
		{
			if (this == Any)
				return "default";
			var parts = new [] {
				Height == SizeClassValue.Any ? null : "heightClass=" + Height.ToString ().ToLowerInvariant (),
				Width == SizeClassValue.Any ? null : "widthClass=" + Width.ToString ().ToLowerInvariant (),
			};
			return string.Join ("-", parts.Where (p => p != null));
		}

		/// <summary>
		/// The canvas a size class is designed on: compact 400, any 600 and regular 800 points a
		/// side; a watch canvas is the 38 mm screen for compact or any width, the 42 mm one for
		/// regular.
		/// </summary>
		public SizeF ToSizeF (bool isWatchKit)
		{
			if (isWatchKit)
				return Width == SizeClassValue.Regular ? new SizeF (156, 195) : new SizeF (136, 170);
			return new SizeF (Side (Width), Side (Height));
		}

		static float Side (SizeClassValue value)
		{
			switch (value) {
			case SizeClassValue.Compact: return 400;
			case SizeClassValue.Regular: return 800;
			default: return 600;
			}
		}

		/// <summary>
		/// The element's &lt;variation&gt; child for the size class, or null.
		/// </summary>
		internal static XElement FindVariation (XElement xml, SizeClass sizeClass)
		{
			return xml?.Elements ("variation").FirstOrDefault (v => FromVariationKey ((string) v.Attribute ("key")) == sizeClass);
		}

		public bool Equals (SizeClass other)
		{
			return Width == other.Width && Height == other.Height;
		}

		public override bool Equals (object obj)
		{
			return obj is SizeClass && Equals ((SizeClass) obj);
		}

		public override int GetHashCode ()
		{
			return ((int) Width << 4) | (int) Height;
		}

		public static bool operator == (SizeClass a, SizeClass b)
		{
			return a.Equals (b);
		}

		public static bool operator != (SizeClass a, SizeClass b)
		{
			return !a.Equals (b);
		}
	}
}
