using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// What the IDE posts to render Forms XAML: the page's XAML, the optional application XAML,
	/// the XAML of other classes the page builds, and the sizes to render at.
	/// </summary>
	[Serializable]
	public class XamlRenderContext
	{
		public XamlRenderContext ()
		{
			Sizes = new SizeF [0];
			ExtraXamls = new Dictionary<string, List<string>> ();
		}

		/// <summary>
		/// Pixels per point of the rendered PNGs.
		/// </summary>
		public int ContentScale { get; set; }

		/// <summary>
		/// One PNG is rendered per size, in this order.
		/// </summary>
		public IEnumerable<SizeF> Sizes { get; set; }

		/// <summary>
		/// XAML of the Application class, built before the page so its resources apply; may be empty.
		/// </summary>
		public string AppXaml { get; set; }

		public string Xaml { get; set; }

		/// <summary>
		/// Name of the assembly that holds the x:Class types; empty means any loaded assembly.
		/// </summary>
		public string XamlAssembly { get; set; }

		/// <summary>
		/// Assembly name to the XAML texts of the classes in it that the page may build.
		/// </summary>
		public Dictionary<string, List<string>> ExtraXamls { get; set; }

		/// <summary>
		/// A copy with other sizes. The sizes are read at once: the caller passes a query over
		/// this context's own sizes and then replaces the context with the copy.
		/// </summary>
		public XamlRenderContext WithSizes (IEnumerable<SizeF> sizes)
		{
			var copy = (XamlRenderContext) MemberwiseClone ();
			copy.Sizes = sizes.ToArray ();
			return copy;
		}
	}
}
