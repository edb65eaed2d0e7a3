using System;
using System.Collections.Generic;

namespace MonoTouch.Design
{
	/// <summary>
	/// Answer to a XAML render: the PNGs, one per requested size, or the error, or one of the
	/// flags that tell why the toolkit could not build the page.
	/// </summary>
	[Serializable]
	public class RenderData
	{
		public RenderData ()
		{
		}

		public RenderData (List<byte[]> images)
		{
			Images = images;
		}

		public RenderData (Xamarin.Designer.ProxiedException error)
		{
			Exception = error;
		}

		/// <summary>
		/// PNG bytes, in the order of the requested sizes.
		/// </summary>
		public List<byte[]> Images { get; set; }

		public Xamarin.Designer.ProxiedException Exception { get; set; }

		/// <summary>
		/// The XAML's x:Class names a type that no loaded assembly holds.
		/// </summary>
		public bool BaseClassNotFound { get; set; }

		/// <summary>
		/// The app's Forms toolkit lacks a member the renderer reaches by reflection.
		/// </summary>
		public bool XamarinFormsTooOld { get; set; }

		/// <summary>
		/// The x:Class type has no parameterless constructor to build it with.
		/// </summary>
		public bool XamarinFormsNoDefaultConstructor { get; set; }
	}
}
