using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// Attribute reading shared by the model classes (document values use YES/NO and the
	/// invariant culture).
	/// </summary>
	static class ModelXml
	{
		public static string Attr (XElement xml, string name)
		{
			return xml == null ? null : (string) xml.Attribute (name);
		}

		public static bool Bool (XElement xml, string name, bool defaultValue)
		{
			var value = Attr (xml, name);
			if (value == null)
				return defaultValue;
			return value == "YES" || value == "true" || value == "True";
		}

		public static bool? NullableBool (XElement xml, string name)
		{
			var value = Attr (xml, name);
			if (value == null)
				return null;
			return value == "YES" || value == "true" || value == "True";
		}

		public static float Float (XElement xml, string name, float defaultValue)
		{
			float result;
			var value = Attr (xml, name);
			if (value != null && float.TryParse (value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
				return result;
			return defaultValue;
		}

		public static string Format (float value)
		{
			return value.ToString ("0.######", CultureInfo.InvariantCulture);
		}

		public static XElement ChildByKey (XElement xml, string key)
		{
			return xml?.Elements ().FirstOrDefault (e => (string) e.Attribute ("key") == key);
		}
	}
}
