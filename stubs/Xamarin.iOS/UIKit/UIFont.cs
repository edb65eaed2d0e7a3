// Stand-in for UIKit's UIFont: named faces of the fixed system fonts plus the fonts registered through CoreText.
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation;

namespace UIKit {
	public enum UIFontWeight {
		UltraLight,
		Thin,
		Light,
		Regular,
		Medium,
		Semibold,
		Bold,
		Heavy,
		Black,
	}

	[Register ("UIFont", true)]
	public partial class UIFont : NSObject {
		const string SystemFamily = ".SF UI Text";
		const string SystemFace = ".SFUIText";

		// The fonts installed on the device: family name and its faces (PostScript names).
		static readonly Dictionary<string, string []> systemFamilies = new Dictionary<string, string []> {
			{ SystemFamily, new [] { SystemFace, SystemFace + "-Ultralight", SystemFace + "-Thin", SystemFace + "-Light", SystemFace + "-Medium", SystemFace + "-Semibold", SystemFace + "-Bold", SystemFace + "-Heavy", SystemFace + "-Black", SystemFace + "-Italic" } },
			{ "Helvetica", new [] { "Helvetica", "Helvetica-Bold", "Helvetica-Oblique", "Helvetica-BoldOblique", "Helvetica-Light", "Helvetica-LightOblique" } },
			{ "Helvetica Neue", new [] { "HelveticaNeue", "HelveticaNeue-Bold", "HelveticaNeue-Italic", "HelveticaNeue-BoldItalic", "HelveticaNeue-Light", "HelveticaNeue-LightItalic", "HelveticaNeue-Medium", "HelveticaNeue-MediumItalic", "HelveticaNeue-Thin", "HelveticaNeue-ThinItalic", "HelveticaNeue-UltraLight", "HelveticaNeue-UltraLightItalic", "HelveticaNeue-CondensedBold", "HelveticaNeue-CondensedBlack" } },
			{ "Arial", new [] { "ArialMT", "Arial-BoldMT", "Arial-ItalicMT", "Arial-BoldItalicMT" } },
			{ "Courier", new [] { "Courier", "Courier-Bold", "Courier-Oblique", "Courier-BoldOblique" } },
			{ "Courier New", new [] { "CourierNewPSMT", "CourierNewPS-BoldMT", "CourierNewPS-ItalicMT", "CourierNewPS-BoldItalicMT" } },
			{ "Georgia", new [] { "Georgia", "Georgia-Bold", "Georgia-Italic", "Georgia-BoldItalic" } },
			{ "Menlo", new [] { "Menlo-Regular", "Menlo-Bold", "Menlo-Italic", "Menlo-BoldItalic" } },
			{ "Times New Roman", new [] { "TimesNewRomanPSMT", "TimesNewRomanPS-BoldMT", "TimesNewRomanPS-ItalicMT", "TimesNewRomanPS-BoldItalicMT" } },
			{ "Verdana", new [] { "Verdana", "Verdana-Bold", "Verdana-Italic", "Verdana-BoldItalic" } },
		};

		readonly string name;
		readonly string familyName;
		readonly nfloat pointSize;

		UIFont (string name, string familyName, nfloat pointSize)
		{
			this.name = name;
			this.familyName = familyName;
			this.pointSize = pointSize;
		}

		public virtual string Name {
			get { return name; }
		}

		public virtual string FamilyName {
			get { return familyName; }
		}

		public virtual nfloat PointSize {
			get { return pointSize; }
		}

		public override string Description {
			// Weight and style always print as normal here, even for bold or italic faces, whereas
			// UIKit's description reports their real weight and style.
			get { return string.Format ("<UIFont: 0x{0:x}> font-family: \"{1}\"; font-weight: normal; font-style: normal; font-size: {2}pt", Handle.ToInt64 (), familyName, (double) pointSize); }
		}

		#region Sizes
		public static nfloat ButtonFontSize => 18;

		public static nfloat LabelFontSize => 17;

		public static nfloat SmallSystemFontSize => 12;

		public static nfloat SystemFontSize => 14;
		#endregion

		#region System fonts
		public static UIFont SystemFontOfSize (nfloat size)
		{
			return new UIFont (SystemFace, SystemFamily, size);
		}

		public static UIFont SystemFontOfSize (nfloat size, UIFontWeight weight)
		{
			return new UIFont (SystemFaceName (weight), SystemFamily, size);
		}

		public static UIFont BoldSystemFontOfSize (nfloat size)
		{
			return new UIFont (SystemFaceName (UIFontWeight.Bold), SystemFamily, size);
		}

		public static UIFont ItalicSystemFontOfSize (nfloat size)
		{
			return new UIFont (SystemFace + "-Italic", SystemFamily, size);
		}

		static string SystemFaceName (UIFontWeight weight)
		{
			if (weight == UIFontWeight.Regular)
				return SystemFace;
			var suffix = weight == UIFontWeight.UltraLight ? "Ultralight" : weight.ToString ();
			return SystemFace + "-" + suffix;
		}

		// The text styles of Dynamic Type at the default content size.
		public static UIFont PreferredBody => SystemFontOfSize (17);
		public static UIFont PreferredCallout => SystemFontOfSize (16);
		public static UIFont PreferredCaption1 => SystemFontOfSize (12);
		public static UIFont PreferredCaption2 => SystemFontOfSize (11);
		public static UIFont PreferredFootnote => SystemFontOfSize (13);
		public static UIFont PreferredHeadline => SystemFontOfSize (17, UIFontWeight.Semibold);
		public static UIFont PreferredSubheadline => SystemFontOfSize (15);
		public static UIFont PreferredTitle1 => SystemFontOfSize (28);
		public static UIFont PreferredTitle2 => SystemFontOfSize (22);
		public static UIFont PreferredTitle3 => SystemFontOfSize (20);
		#endregion

		#region Named fonts
		// A face is found by its PostScript name, its full name or its family's name; unknown names give null.
		public static UIFont FromName (string name, nfloat size)
		{
			if (string.IsNullOrEmpty (name))
				return null;
			foreach (var face in AllFaces ()) {
				if (face.PostScriptName == name || face.FullName == name)
					return new UIFont (face.PostScriptName, face.Family, size);
			}
			foreach (var face in AllFaces ()) {
				if (face.Family == name)
					return new UIFont (face.PostScriptName, face.Family, size);
			}
			return null;
		}

		public static string [] FontNamesForFamilyName (string familyName)
		{
			return AllFaces ().Where (f => f.Family == familyName).Select (f => f.PostScriptName).Distinct ().ToArray ();
		}

		struct Face {
			public string Family, FullName, PostScriptName;
		}

		static IEnumerable<Face> AllFaces ()
		{
			// Only the families in the table above and fonts registered through CoreText are
			// searched, whereas a real device also has many more installed fonts.
			foreach (var family in systemFamilies)
				foreach (var face in family.Value)
					yield return new Face { Family = family.Key, FullName = face, PostScriptName = face };
			foreach (var font in CoreText.CTFontManager.RegisteredFonts)
				yield return new Face { Family = font.FamilyName, FullName = font.FullName, PostScriptName = font.PostScriptName };
		}
		#endregion
	}
}
