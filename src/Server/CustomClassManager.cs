/*
 * Works out which user types can appear as custom classes in the designer and records a
 * description of each, keyed by its Objective-C name. Add passes a type to GetCustomClassInfo,
 * which applies a series of filters and returns null at the first one that fails. GetCatalogItem
 * builds a toolbox item by copying the snippet of the nearest ancestor found in a catalog and
 * setting its customClass to the new name. GetCustomProperties builds the list of editable
 * properties, using TrySetupForType and the format table. Lookups by Objective-C name go through
 * TryGetCustomClassInfo.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Drawing;
using System.Diagnostics;
using System.Reflection;
using System.ComponentModel;
using MonoTouch.Design;
using MonoTouch.Design.IntegratedBuilder;
using System.Linq;

namespace MonoTouch.Design.Server
{
	public class CustomClassManager
	{
		/// <summary>
		/// Maps a property type to a format and an optional hint. Enums are reduced to their
		/// underlying type before the lookup, so an int-backed enum gets "number". A property whose
		/// type is not listed is left out.
		/// </summary>
		static readonly Dictionary<Type, Tuple<string, string>> typeToFormatAndHint = new Dictionary<Type, Tuple<string, string>>()
		{
			{ typeof (bool), Tuple.Create<string, string> ("boolean", null) },
			{ typeof (int), Tuple.Create<string, string> ("number", null) },
			{ typeof (short), Tuple.Create<string, string> ("number", null) },
			{ typeof (long), Tuple.Create<string, string> ("number", null) },
			{ typeof (float), Tuple.Create<string, string> ("number", "float") },
			{ typeof (double), Tuple.Create<string, string> ("number", "float") },
			{ typeof (string), Tuple.Create<string, string> ("string", null) },
			{ typeof (SizeF), Tuple.Create<string, string> ("size", null) },
			{ typeof (UIKit.UIColor), Tuple.Create<string, string> ("color", null) },
			{ typeof (UIKit.UIImage), Tuple.Create<string, string> ("image", null) },
			{ typeof (System.nint), Tuple.Create<string, string> ("number", null) },
			{ typeof (System.nfloat), Tuple.Create<string, string> ("number", "float") },
		};

		[DebuggerBrowsable (DebuggerBrowsableState.Never)]
		SerializableDictionary<CustomClassInfo> classes;

		/// <summary>
		/// Initializes a new instance of the <see cref="MonoTouch.Design.Server.CustomClassManager"/> class.
		/// </summary>
		public CustomClassManager ()
		{
			Classes = new SerializableDictionary<CustomClassInfo> ();
		}

		/// <summary>
		/// Gets the classes.
		/// </summary>
		/// <value>The classes.</value>
		public SerializableDictionary<CustomClassInfo> Classes {
			get {
				return classes;
			}
			set {
				classes = value;
			}
		}

		/// <summary>
		/// Adds the specified class.
		/// </summary>
		/// <returns>The info of the added class, or <c>null</c> if the type is not a custom class.</returns>
		/// <param name="type">Type.</param>
		public CustomClassInfo Add (Type type)
		{
			// Null when the type fails any filter, and in that case nothing is stored.
			var customClassInfo = GetCustomClassInfo (type);

			if (customClassInfo != null) {
				try {
					// Runs the static constructor now, so a failure is recorded on the info rather
					// than thrown. A TypeInitializationException is unwrapped so the real cause is
					// kept, and the class is still stored.
					System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor (customClassInfo.Type.TypeHandle);
				} catch (Exception ex) {
					customClassInfo.StaticCtorException = ex is TypeInitializationException ? ex.InnerException : ex;
				}

				Classes [customClassInfo.ObjCTypeName] = customClassInfo;
			}
			return customClassInfo;
		}

		public CustomClassInfo TryGetCustomClassInfo (string objcName)
		{
			CustomClassInfo info;
			// A blank or whitespace name returns null without a lookup.
			return string.IsNullOrWhiteSpace (objcName) || !Classes.TryGetValue (objcName, out info) ? null : info;
		}

		public Type ToType (string objcName)
		{
			var info = TryGetCustomClassInfo (objcName);
			return info != null ? info.Type : null;
		}

		static CustomClassInfo GetCustomClassInfo (Type type)
		{
			// The type must be a concrete, non-generic class with a constructor that takes an
			// IntPtr.
			if (!type.IsClass || type.IsAbstract || type.IsGenericType || type.GetConstructor(new Type[]{typeof(IntPtr)}) == null || type.IsDeclaredInMonoTouch ())
				return null;

			var dtva = (DesignTimeVisibleAttribute) Attribute.GetCustomAttribute (type, typeof (DesignTimeVisibleAttribute), false);
			// A DesignTimeVisible attribute decides when present; without one, the type must
			// implement IComponent. Lookups here pass false, so only attributes declared on the
			// type itself count.
			if ((dtva == null && !typeof (IComponent).IsAssignableFrom (type)) || (dtva != null && !dtva.Visible))
				return null;
			
			var ra = (Foundation.RegisterAttribute) Attribute.GetCustomAttribute (type, typeof (Foundation.RegisterAttribute), false);
			if (ra == null || ra.SkipRegistration)
				return null;
			
			// The Register name is preferred; when it is null the full .NET name, such as
			// "MyApp.Views.FancyButton", is used.
			var objCTypeName = ra.Name ?? type.FullName;
	
			var catalogItem = GetCatalogItem (type, objCTypeName);
			if (catalogItem == null)
				return null;
			
			var catAttr = (CategoryAttribute) Attribute.GetCustomAttribute (type, typeof (CategoryAttribute), false);
			
			return new CustomClassInfo {
				Type = type,
				ObjCTypeName = objCTypeName,
				CustomProperties = GetCustomProperties (type),
				CatalogItem = catalogItem,
				ToolboxCategory = catAttr != null ? catAttr.Category : null
			};
		}

		static CatalogItem GetCatalogItem (Type type, string objCTypeName)
		{
			var item = new CatalogItem ();

			var dna = (DisplayNameAttribute) Attribute.GetCustomAttribute (type, typeof (DisplayNameAttribute), false);
			
			// Views, view controllers and collection view layouts keep the item's default class.
			// Other NSObject subclasses are marked "NSObject" with a drag image, and any other
			// type is rejected.
			if (typeof (UIKit.UIView).IsAssignableFrom (type) || typeof (UIKit.UIViewController).IsAssignableFrom (type) || typeof (UIKit.UICollectionViewLayout).IsAssignableFrom (type)) {
			} else if (typeof (Foundation.NSObject).IsAssignableFrom (type)) {
				item.Class = "NSObject";
				item.IconDragImage = true;
			} else {
				return null;
			}
                
			item.Name = dna != null? dna.DisplayName : type.Name.ToHumanString ();

			CatalogItem parentItem = null;
			var tmpType = type;
			// Walks up from the type itself through its base types, checking the main catalog and
			// then the utility catalog by simple name, and stops at the first match. For example,
			// FancyButton : UIButton falls through to UIButton's entry.
			do {
				parentItem = Catalog.MainCatalog.GetItemForClass (tmpType.Name) ?? Catalog.UtilityCatalog.GetItemForClass (tmpType.Name);
				tmpType = tmpType.BaseType;
			} while (parentItem == null && tmpType != null);
		
			if (parentItem == null)
				return null;

			var snippet = parentItem.Snippet;
			if (snippet == null)
				return null;

			var elements = snippet.CreateFragmentElements ();

			if (elements == null || elements.Length < 1)
				return null;
			
			// Only the first fragment element is given the custom class, but the new snippet holds
			// the whole array.
			var rootElement = GetRootClassElement (elements [0]);

			rootElement.SetAttributeValue ("customClass", objCTypeName);

			item.Snippet = new Snippet (elements);
			return item;
		}

		static CustomPropertyInfo[] GetCustomProperties (Type type)
		{
			var props = new Dictionary<string, CustomPropertyInfo> ();

			foreach (var property in type.GetProperties ()) {
				// Read-only and write-only properties are skipped. A property must also be
				// Browsable(true) and carry Export, and both attributes may be inherited.
				if (!property.CanRead || !property.CanWrite)
					continue;

				var ba = property.GetCustomAttribute <BrowsableAttribute> (true);
				if (ba == null || !ba.Browsable)
					continue;
				
				var ea = property.GetCustomAttribute <Foundation.ExportAttribute>(true);
                if (ea == null)
                    continue;

				var info = new CustomPropertyInfo {
					Name = ea.Selector ?? property.Name,
					DisplayName = property.GetCustomAttributes <DisplayNameAttribute> ().Select (dn => dn.DisplayName).FirstOrDefault () ?? property.Name.ToHumanString ()
				};

				if (!TrySetupForType (info, property.PropertyType))
					continue;

				// Keyed by name, so a later property with the same selector replaces an earlier
				// one.
				props [info.Name] = info;
			}
			return props.Values.ToArray ();
		}

		static XElement GetRootClassElement (XElement element)
		{
			// For a scene, returns the view controller element found among its descendants, with
			// its "view" child removed. Any other element is returned unchanged.
			if (element.Name.LocalName == "scene") {
				// Look for the View Controller
				element = element.Descendants ().FirstWithAttributeValue ("sceneMemberID", "viewController");
				// Remove the view within it
				var viewElement = element.Elements ().FirstWithAttributeValue ("key", "view");
				if (viewElement != null)
					viewElement.Remove ();
			}
			return element;
		}

		static bool TrySetupForType (CustomPropertyInfo info, Type propertyType)
		{
			if (propertyType.IsEnum) {
				var names = Enum.GetNames (propertyType);
				var values = Enum.GetValues (propertyType);
				propertyType = Enum.GetUnderlyingType (propertyType);

				// Holds one extra leading "Default Value" entry with an empty value, so an enum
				// with 3 members gives 4 entries.
				info.Values = new PropertyNameValue [names.Length + 1];
	
				info.Values [0] = new PropertyNameValue {
					Name = "Default Value",
					Value = ""
				};
				
				for (int i = 0; i < names.Length; i++) {
					// Each value is the member's underlying number as text, so a member equal to 2
					// gives "2".
					info.Values [i + 1] = new PropertyNameValue {
						Name = names [i],
						Value = Convert.ChangeType (values.GetValue (i), propertyType).ToString()
					};
				}
			}
			Tuple<string, string> tuple;
			// On false, the caller discards the info, including any enum values already set.
			if (!typeToFormatAndHint.TryGetValue (propertyType, out tuple))
				return false;

			info.Format = tuple.Item1;
			info.FormatHint = tuple.Item2;
			return true;
		}
	}
}
