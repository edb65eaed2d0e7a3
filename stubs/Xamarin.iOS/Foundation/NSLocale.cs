// Stand-in for the iOS SDK: NSLocale, answered from .NET's CultureInfo (identifiers use '_' as in "en_US").
using System;
using System.Globalization;
using System.Linq;

namespace Foundation {
	public partial class NSLocale : NSObject {
		readonly string identifier;

		public NSLocale (string identifier)
		{
			this.identifier = identifier ?? throw new ArgumentNullException (nameof (identifier));
		}

		public static NSLocale CurrentLocale => new NSLocale (ToIdentifier (CultureInfo.CurrentCulture));

		// The system locale has no language or region of its own.
		public static NSLocale SystemLocale => new NSLocale ("");

		public static string [] AvailableLocaleIdentifiers =>
			CultureInfo.GetCultures (CultureTypes.AllCultures)
				.Where (c => !string.IsNullOrEmpty (c.Name))
				.Select (ToIdentifier)
				.Distinct ()
				.ToArray ();

		public string LocaleIdentifier => identifier;

		static string ToIdentifier (CultureInfo culture)
		{
			return culture.Name.Replace ('-', '_');
		}

		// The name of a locale identifier, e.g. "en_US" -> "English (United States)"; null for one that is not known.
		public string GetIdentifierDisplayName (string value)
		{
			if (string.IsNullOrEmpty (value))
				return null;
			try {
				var culture = CultureInfo.GetCultureInfo (value.Replace ('_', '-'), true);
				return culture.EnglishName;
			} catch (CultureNotFoundException) {
				return null;
			}
		}

		public override bool IsEqual (NSObject anObject)
		{
			return anObject is NSLocale other && other.identifier == identifier;
		}

		public override nuint GetNativeHash ()
		{
			return (nuint) (uint) StringComparer.Ordinal.GetHashCode (identifier);
		}
	}
}
