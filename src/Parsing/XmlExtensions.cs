using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// Reading helpers for the Interface Builder XML: attributes with defaults, children picked by
	/// their "key" attribute, and the geometry elements (rect, size, inset).
	/// </summary>
	public static class XmlExtensions
	{
		public static string AttributeOrDefault (this XElement element, string name)
		{
			return AttributeOrDefault (element, name, null);
		}

		public static string AttributeOrDefault (this XElement element, string name, string defaultValue)
		{
			var attr = element.Attribute (name);
			return attr != null ? attr.Value : defaultValue;
		}

		public static float AttributeOrDefault (this XElement element, string name, float defaultValue)
		{
			var attr = element.Attribute (name);
			return attr != null ? attr.Value.ToDesignerFloat () : defaultValue;
		}

		public static int AttributeOrDefault (this XElement element, string name, int defaultValue)
		{
			var attr = element.Attribute (name);
			return attr != null ? int.Parse (attr.Value, NumberStyles.Integer, CultureInfo.InvariantCulture) : defaultValue;
		}

		public static bool AttributeOrDefault (this XElement element, string name, bool defaultValue)
		{
			return BoolAttributeOrNull (element, name) ?? defaultValue;
		}

		/// <summary>
		/// The document writes booleans as YES and NO; any other text present counts as false, and
		/// a missing attribute gives null.
		/// </summary>
		public static bool? BoolAttributeOrNull (this XElement element, string name)
		{
			var attr = element.Attribute (name);
			return attr != null ? StringComparer.OrdinalIgnoreCase.Equals ("YES", attr.Value) : (bool?) null;
		}

		/// <summary>
		/// The value for a size class: the element's &lt;variation&gt; for that size class (as in
		/// key="widthClass=compact") overrides the element's own attribute. Any, or no size class,
		/// reads the element's attribute.
		/// </summary>
		public static string AttributeOrDefault (this XElement element, string name, SizeClass? sizeClass, string defaultValue)
		{
			if (sizeClass.HasValue && sizeClass.Value != SizeClass.Any) {
				var variation = SizeClass.FindVariation (element, sizeClass.Value);
				if (variation != null && variation.Attribute (name) != null)
					return variation.Attribute (name).Value;
			}
			return AttributeOrDefault (element, name, defaultValue);
		}

		public static string SafeAttributeOrDefault (this XElement element, string name, string defaultValue)
		{
			return element == null ? defaultValue : AttributeOrDefault (element, name, defaultValue);
		}

		/// <summary>
		/// The first child element whose "key" attribute equals key, or null.
		/// </summary>
		public static XElement ElementByKey (this XElement element, string key)
		{
			return element.Elements ().FirstWithAttributeValue ("key", key);
		}

		/// <summary>
		/// As ElementByKey, limited to children with the given element name when one is given.
		/// </summary>
		public static XElement ElementByKey (this XElement element, string key, string localName)
		{
			var children = localName == null ? element.Elements () : element.Elements ().Where (e => e.Name.LocalName == localName);
			return children.FirstWithAttributeValue ("key", key);
		}

		public static XElement SafeElementByKey (this XElement element, string key)
		{
			return element == null ? null : ElementByKey (element, key);
		}

		public static void RemoveByKey (this XElement element, string key)
		{
			element.Elements ().Where (e => (string) e.Attribute ("key") == key).Remove ();
		}

		public static string GetId (this XElement element)
		{
			return AttributeOrDefault (element, "id");
		}

		public static XElement FirstWithAttributeValue (this IEnumerable<XElement> elements, string attribute, string value)
		{
			return elements.FirstOrDefault (e => (string) e.Attribute (attribute) == value);
		}

		/// <summary>
		/// An attribute's value or an element's text.
		/// </summary>
		public static string GetValue (this XObject obj)
		{
			var attr = obj as XAttribute;
			if (attr != null)
				return attr.Value;
			var element = obj as XElement;
			return element != null ? element.Value : null;
		}

		/// <summary>
		/// The &lt;size key="…" width height/&gt; child, or null when there is none.
		/// </summary>
		public static SizeF? GetSize (this XElement element, string key)
		{
			return ElementByKey (element, key)?.AsSize ();
		}

		/// <summary>
		/// The &lt;rect key="…" x y width height/&gt; child, or null when there is none.
		/// </summary>
		public static RectangleF? GetRect (this XElement element, string key)
		{
			return ElementByKey (element, key)?.AsRect ();
		}

		/// <summary>
		/// A &lt;size width height/&gt; element's size; a missing attribute is 0.
		/// </summary>
		public static SizeF AsSize (this XElement size)
		{
			return new SizeF (size.AttributeOrDefault ("width", 0f), size.AttributeOrDefault ("height", 0f));
		}

		/// <summary>
		/// A &lt;rect x y width height/&gt; element's rectangle; a missing attribute is 0.
		/// </summary>
		public static RectangleF AsRect (this XElement rect)
		{
			return new RectangleF (new PointF (rect.AttributeOrDefault ("x", 0f), rect.AttributeOrDefault ("y", 0f)), rect.AsSize ());
		}

		/// <summary>
		/// The &lt;inset key="…" minX minY maxX maxY/&gt; child as a rectangle of deltas: X and Y
		/// move the origin (minX, minY), Width and Height are added to the size (maxX, maxY).
		/// </summary>
		public static RectangleF? GetInset (this XElement element, string key)
		{
			var inset = ElementByKey (element, key);
			if (inset == null)
				return null;
			return new RectangleF (inset.AttributeOrDefault ("minX", 0f), inset.AttributeOrDefault ("minY", 0f),
				inset.AttributeOrDefault ("maxX", 0f), inset.AttributeOrDefault ("maxY", 0f));
		}

		/// <summary>
		/// The element's "frame" child, else its "frameInset" child, else null.
		/// </summary>
		public static XElement GetFrameOrFrameInset (this XElement element)
		{
			return ElementByKey (element, "frame") ?? ElementByKey (element, "frameInset");
		}
	}
}
