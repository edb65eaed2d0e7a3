using System;
using System.Linq;
using System.Xml.Linq;

namespace MonoTouch.Design.IntegratedBuilder
{
	/// <summary>
	/// An item of the object library: its name, the class it places, and the XML snippet that
	/// places it in a document.
	/// </summary>
	[Serializable]
	public class CatalogItem
	{
		/// <summary>
		/// The class shown for the item, or null when it is the class of the snippet's root.
		/// </summary>
		public string Class { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// Whether the item is dragged as its icon (an object with no view) rather than as a
		/// picture of its view.
		/// </summary>
		public bool IconDragImage { get; set; }

		public Snippet Snippet { get; set; }
	}

	/// <summary>
	/// The XML elements an object library item adds to a document: a view, or a whole scene for a
	/// view controller. They are kept as text, so each use gets its own copy.
	/// </summary>
	[Serializable]
	public class Snippet
	{
		string [] fragments;

		public Snippet (XElement [] elements)
		{
			fragments = elements.Select (e => e.ToString (SaveOptions.DisableFormatting)).ToArray ();
		}

		/// <summary>
		/// Creates new copies of the snippet's elements.
		/// </summary>
		public XElement [] CreateFragmentElements ()
		{
			return fragments.Select (f => XElement.Parse (f)).ToArray ();
		}
	}
}
