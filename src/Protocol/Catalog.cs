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
					mainCatalog = Load ("main");
				return mainCatalog;
			}
		}

		public static Catalog UtilityCatalog {
			get {
				if (utilityCatalog == null)
					utilityCatalog = Load ("utility");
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

		// Before a selection every item is offered.
		static Catalog Load (string name)
		{
			var catalog = new Catalog ();
			var data = XElement.Parse (Data).Elements ("catalog").Single (c => (string) c.Attribute ("name") == name);
			foreach (var element in data.Elements ("item")) {
				if (!IsAvailable (element))
					continue;
				catalog.items [(string) element.Attribute ("class")] = new CatalogItem {
					Name = (string) element.Attribute ("name"),
					IconDragImage = (bool?) element.Attribute ("iconDragImage") ?? false,
					Snippet = new Snippet (element.Elements ().ToArray ()),
				};
			}
			return catalog;
		}

		static bool IsAvailable (XElement item)
		{
			var xcode = (string) item.Attribute ("xcode");
			if (xcode != null && selectedXcode != null && selectedXcode < Version.Parse (xcode))
				return false;

			var devices = (string) item.Attribute ("devices");
			if (devices != null && selectedDevice.HasValue) {
				DeviceFamily family;
				return devices.Split (' ').Any (d => Enum.TryParse (d, out family) && family == selectedDevice.Value);
			}
			return true;
		}
	}
}
