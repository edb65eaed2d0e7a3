using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using MonoTouch.Design.IntegratedBuilder;

namespace MonoTouch.Design
{
	/// <summary>
	/// The object library: the main catalog holds the views and view controllers, the utility
	/// catalog the objects that have no view. Each item is found by the class it places; which
	/// items exist depends on the Xcode version and the device family chosen with
	/// <see cref="SelectXcodeVersion"/>.
	/// </summary>
	public partial class Catalog
	{
		static Version selectedXcode;
		static DeviceFamily? selectedDevice;
		static Catalog mainCatalog;
		static Catalog utilityCatalog;

		readonly Dictionary<string, CatalogItem> items = new Dictionary<string, CatalogItem> ();

		/// <summary>
		/// Chooses the catalogs' items for documents of <paramref name="device"/> edited with
		/// Xcode <paramref name="xcode"/>: an item is left out when it is newer than that Xcode or
		/// does not exist on that device family.
		/// </summary>
		public static void SelectXcodeVersion (Version xcode, DeviceFamily device)
		{
			selectedXcode = xcode;
			selectedDevice = device;
			mainCatalog = null;
			utilityCatalog = null;
		}

		public static Catalog MainCatalog {
			get {
				if (mainCatalog == null)
					mainCatalog = Load (MainItems, true);
				return mainCatalog;
			}
		}

		public static Catalog UtilityCatalog {
			get {
				if (utilityCatalog == null)
					utilityCatalog = Load (UtilityItems, false);
				return utilityCatalog;
			}
		}

		/// <summary>
		/// The item that places <paramref name="className"/>, or null when the catalog has none.
		/// </summary>
		public CatalogItem GetItemForClass (string className)
		{
			CatalogItem item;
			return items.TryGetValue (className, out item) ? item : null;
		}

		static Catalog Load (string data, bool views)
		{
			var catalog = new Catalog ();
			foreach (var line in data.Split ('\n')) {
				var fields = line.Split (' ');
				if (fields.Skip (2).All (IsAvailable))
					catalog.items [fields [0]] = new CatalogItem { Snippet = new Snippet (new [] { CreateElement (fields [1], views) }) };
			}
			return catalog;
		}

		// A view gets a frame; a view controller comes in a scene of its own.
		static XElement CreateElement (string name, bool view)
		{
			var element = new XElement (name, new XAttribute ("id", name + "-1"));
			if (name.EndsWith ("Controller")) {
				element.SetAttributeValue ("sceneMemberID", "viewController");
				return new XElement ("scene", new XAttribute ("sceneID", name + "-0"), new XElement ("objects", element));
			}
			if (view)
				element.Add (XElement.Parse ("<rect key=\"frame\" x=\"0.0\" y=\"0.0\" width=\"240\" height=\"128\"/>"));
			return element;
		}

		// Before a selection every item is offered.
		static bool IsAvailable (string condition)
		{
			var value = condition.Substring (condition.IndexOf ('=') + 1);
			if (condition.StartsWith ("xcode="))
				return selectedXcode == null || selectedXcode >= Version.Parse (value);
			return !selectedDevice.HasValue || value.Split (',').Any (d => Enum.Parse<DeviceFamily> (d) == selectedDevice.Value);
		}
	}
}
