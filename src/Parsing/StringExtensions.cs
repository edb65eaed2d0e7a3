using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;

namespace MonoTouch.Design
{
	/// <summary>
	/// Text forms of numbers and geometry as the designer writes them (invariant culture, parts
	/// separated by ", "), and the name conversions between XML, CLR and display names.
	/// </summary>
	public static class StringExtensions
	{
		static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

		/// <summary>
		/// Throws on null or text that is not a number.
		/// </summary>
		public static float ToDesignerFloat (this string s)
		{
			return float.Parse (s, NumberStyles.Float, Invariant);
		}

		public static bool ToDesignerFloatIfPossible (this string s, out float value)
		{
			return float.TryParse (s, NumberStyles.Float, Invariant, out value);
		}

		public static double ToDesignerDouble (this string s)
		{
			return double.Parse (s, NumberStyles.Float, Invariant);
		}

		public static bool ToDesignerDoubleIfPossible (this string s, out double value)
		{
			return double.TryParse (s, NumberStyles.Float, Invariant, out value);
		}

		/// <summary>
		/// Reads "width, height", the text SizeF.ToDesignerString writes.
		/// </summary>
		public static SizeF ToDesignerSize (this string s)
		{
			var parts = s.Split (',');
			if (parts.Length != 2)
				throw new FormatException (string.Format ("'{0}' is not a size", s));
			return new SizeF (parts [0].Trim ().ToDesignerFloat (), parts [1].Trim ().ToDesignerFloat ());
		}

		/// <summary>
		/// Case-insensitive, so both the XML casing ("greaterThanOrEqual") and the CLR name
		/// ("GreaterThanOrEqual") are read.
		/// </summary>
		public static T ToDesignerEnum<T> (this string s)
		{
			return (T) Enum.Parse (typeof (T), s, true);
		}

		public static T XmlToEnum<T> (this string s)
		{
			return ServerTypeSystem.XmlToEnum<T> (s);
		}

		/// <summary>
		/// Splits a Pascal-case name into words: "TableViewController" gives "Table View
		/// Controller"; a run of capitals stays one word ("UIView" gives "UI View").
		/// </summary>
		public static string ToHumanString (this string s)
		{
			if (string.IsNullOrEmpty (s))
				return s;
			var sb = new StringBuilder ();
			for (int i = 0; i < s.Length; i++) {
				var c = s [i];
				if (i > 0 && char.IsUpper (c)) {
					var prev = s [i - 1];
					var nextIsLower = i + 1 < s.Length && char.IsLower (s [i + 1]);
					if (char.IsLower (prev) || char.IsDigit (prev) || (char.IsUpper (prev) && nextIsLower))
						sb.Append (' ');
				}
				sb.Append (c);
			}
			return sb.ToString ();
		}

		/// <summary>
		/// Upper-cases the first letter: "ultraLight" gives "UltraLight".
		/// </summary>
		public static string ToPascalCase (this string s)
		{
			if (string.IsNullOrEmpty (s))
				return s;
			return char.ToUpperInvariant (s [0]) + s.Substring (1);
		}

		public static string ToDesignerString (this float value)
		{
			return value.ToString (Invariant);
		}

		public static string ToDesignerString (this double value)
		{
			return value.ToString (Invariant);
		}

		public static string ToDesignerString (this PointF point)
		{
			return string.Format ("{0}, {1}", point.X.ToDesignerString (), point.Y.ToDesignerString ());
		}

		public static string ToDesignerString (this SizeF size)
		{
			return string.Format ("{0}, {1}", size.Width.ToDesignerString (), size.Height.ToDesignerString ());
		}

		public static string ToDesignerString (this RectangleF rect)
		{
			return string.Format ("{0}, {1}, {2}, {3}", rect.X.ToDesignerString (), rect.Y.ToDesignerString (),
				rect.Width.ToDesignerString (), rect.Height.ToDesignerString ());
		}

		/// <summary>
		/// The same (r, g, b) with the given alpha.
		/// </summary>
		public static Tuple<float, float, float, float> WithAlpha (this Tuple<float, float, float, float> rgba, float alpha)
		{
			return Tuple.Create (rgba.Item1, rgba.Item2, rgba.Item3, alpha);
		}

		/// <summary>
		/// The sequence without the items equal to item.
		/// </summary>
		public static IEnumerable<T> Except<T> (this IEnumerable<T> source, T item)
		{
			var comparer = EqualityComparer<T>.Default;
			return source.Where (t => !comparer.Equals (t, item));
		}
	}
}
