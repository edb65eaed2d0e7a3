// Stand-in for the iOS SDK: CTFontManager, the process's registry of fonts added at run time.
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

namespace CoreText {
	public static partial class CTFontManager {
		static readonly List<CGFont> registered = new List<CGFont> ();

		// The fonts registered so far (UIFont answers family and font names from them).
		internal static CGFont [] RegisteredFonts {
			get {
				lock (registered)
					return registered.ToArray ();
			}
		}

		public static bool RegisterGraphicsFont (CGFont font, out NSError error)
		{
			lock (registered) {
				if (registered.Any (f => f.PostScriptName == font.PostScriptName)) {
					error = new NSError (string.Format ("The font \"{0}\" is already registered.", font.PostScriptName));
					return false;
				}
				registered.Add (font);
			}
			error = null;
			return true;
		}
	}
}
