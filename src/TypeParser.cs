/*
 * Turns designer XML attributes and elements into UIKit values such as booleans, images, colors,
 * fonts, bit masks, offsets and text attributes. Each ParseContext overload unwraps the context to
 * an XAttribute or XElement and hands it to a matching overload. ParseTextAttributes reuses
 * ParseFont, ParseColor and ParseOffset on keyed child elements. Flag enums are built by OR-ing in
 * one flag for each attribute whose value is YES. An unrecognized color logs an error and gives
 * clear, and a bad font size falls back to the system size.
 */
using System;
using System.Linq;
using UIKit;
using Xamarin.Designer;
using System.Xml.Linq;
using CoreGraphics;

namespace MonoTouch.Design
{
	static class TypeParser
	{
		public static bool ParseBool (ParseContext ctx)
		{
			return ParseBool (ctx.AsXAttribute);
		}

		public static bool ParseBool (XAttribute attr)
		{
			// Only a case-insensitive "YES" counts as true. A null attribute or any other text,
			// such as "true", gives false, so callers can pass the result of Attribute(...)
			// straight in.
			return attr != null && StringComparer.OrdinalIgnoreCase.Equals ("YES", attr.Value);
		}


		public static UIImage ParseImage (ParseContext ctx)
		{
			var attr = ctx.AsXAttribute;
			// The attribute text is the key into the session controller's image resources, so the
			// context's controller must be a Server.SessionController or the cast throws.
			return ((Server.SessionController) ctx.Controller).ImageResources .GetImage (attr.Value);
		}
		
		public static UIDataDetectorType ParseDataDetector (ParseContext ctx)
		{
			var elem = ctx.AsXElement;
			// Starts with no detectors and ORs in one flag per YES attribute. For example,
			// phoneNumber="YES" with link="YES" gives PhoneNumber | Link, and absent attributes
			// add nothing.
			var type = default (UIDataDetectorType);
			if (ParseBool (elem.Attribute ("phoneNumber")))
				type |= UIDataDetectorType.PhoneNumber;
			if (ParseBool (elem.Attribute ("link")))
				type |= UIDataDetectorType.Link;
			if (ParseBool (elem.Attribute ("address")))
				type |= UIDataDetectorType.Address;
			if (ParseBool (elem.Attribute ("calendarEvent")))
				type |= UIDataDetectorType.CalendarEvent;
			if (ParseBool (elem.Attribute ("shipmentTrackingNumber")))
				type |= UIDataDetectorType.ShipmentTrackingNumber;
			if (ParseBool (elem.Attribute ("flightNumber")))
				type |= UIDataDetectorType.FlightNumber;
			if (ParseBool (elem.Attribute ("lookupSuggestion")))
				type |= UIDataDetectorType.LookupSuggestion;
			return type;
		}

		public static string ParseString (ParseContext ctx)
		{
			return ctx.XObject.GetValue ();
		}

		public static int ParseInt (ParseContext ctx)
		{
			var obj = ctx.XObject;
			
			// An attribute is parsed from its own text, while an element must be named integer and
			// keep the number in its value attribute. int.Parse throws on text that is not a
			// number, and on null when value is absent.
			if (obj is XAttribute)
				return int.Parse (((XAttribute) obj).Value);
			
			if (obj is XElement && ctx.LocalName == "integer") {
				return int.Parse (((XElement) obj).AttributeOrDefault ("value", (string) null));
			}
			
			throw new NotSupportedException (obj.ToString ());
		}

		public static UIColor ParseColor (ParseContext ctx)
		{
			return ParseColor (ctx.AsXElement);
		}

		public static UIColor ParseColor (XElement elem)
		{
			// Alpha defaults to 1, so an element without alpha gives an opaque color.
			var alpha = elem.AttributeOrDefault ("alpha", 1.0f);
			var colorSpace = elem.AttributeOrDefault ("colorSpace", (string) null);
			// For a custom color space, the real space name is read from customColorSpace.
			if (colorSpace == "custom")
				colorSpace = elem.AttributeOrDefault ("customColorSpace", (string) null);
			
			CGColorSpace cgspace = null;
			nfloat[] comps = null;
			
			switch (colorSpace) {
			case "genericCMYKColorSpace":
			case "deviceCMYK":
				cgspace = CGColorSpace.CreateDeviceCmyk ();
				// The components go in the order cyan, magenta, yellow, black, alpha, and each
				// missing one defaults to 0.
				comps = new nfloat[] { elem.AttributeOrDefault ("cyan", 0f), elem.AttributeOrDefault ("magenta", 0f), elem.AttributeOrDefault ("yellow", 0f), elem.AttributeOrDefault ("black", 0f), alpha };
				break;
			case "calibratedWhite":
				return UIColor.FromWhiteAlpha (elem.AttributeOrDefault ("white", 0f), alpha);
			case "deviceRGB":
				cgspace = CGColorSpace.CreateDeviceRGB ();
				comps = new nfloat[] { elem.AttributeOrDefault ("red", 0f), elem.AttributeOrDefault ("green", 0f), elem.AttributeOrDefault ("blue", 0f), alpha };
				break;
			case "sRGB":
			case "calibratedRGB":
				return UIColor.FromRGBA (elem.AttributeOrDefault ("red", 0f), elem.AttributeOrDefault ("green", 0f), elem.AttributeOrDefault ("blue", 0f), alpha);
				
			case "catalog":
				// Catalog colors come out black whatever color they name.
				return UIColor.Black;
				
			// With no colorSpace attribute, a cocoaTouchSystemColor name is tried. Without one,
			// control falls to the error path below.
			case null:
				// maybe it's cocoaTouchSystemColor
				var systemColorName = elem.AttributeOrDefault ("cocoaTouchSystemColor", (string) null);
				
				if (systemColorName != null) {
					return systemColorName.GetSystemColor ();
				}
				
				break;
			}
			
			// Only the CMYK and deviceRGB cases set cgspace. Getting here without it means the
			// color was not recognized, so the error is logged and clear is returned.
			if (cgspace != null)
				return UIColor.FromCGColor (new CGColor (cgspace, comps));
			LoggingService.LogError (string.Format ("Could not parse UIColor specified with the following data: '{0}'", elem.ToString ()));
			return UIColor.Clear;
		}
		
		public static UIFontWeight ParseFontWeight (XElement elem)
		{
			string weightString = elem.AttributeOrDefault ("weight", (string) null);
			// A missing or empty weight, or one that matches no UIFontWeight member after
			// Pascal-casing, gives Regular.
			if (string.IsNullOrEmpty (weightString))
				return UIFontWeight.Regular;
			weightString = weightString.ToPascalCase ();
			UIFontWeight foundValue;
			if (!Enum.TryParse (weightString, out foundValue))
				return UIFontWeight.Regular;
			return foundValue;
		}
		
		public static UIFont ParseFont (ParseContext ctx)
		{
			return ParseFont (ctx.AsXElement);
		}
		
		public static UIFont ParseFont (XElement elem)
		{
			UIFont font;
			nfloat size;
			// A text style takes precedence over size and type. Under legacy UI the result is
			// null, meaning no font.
			if (elem.Attribute ("style") != null) {
				if (NativeExtensions.ApplicationUsesLegacyUI)
					return null;
				var style = (string)elem.Attribute ("style");
				switch (style) {
				// Headline1 and Headline2 are mapped to Headline and Subhead before the style
				// lookup.
				case "UICTFontTextStyleHeadline1":
					style = "UICTFontTextStyleHeadline";
					break;
				case "UICTFontTextStyleHeadline2":
					style = "UICTFontTextStyleSubhead";
					break;
				}
				return ServerTypeSystem.FromXmlFontStyle (style);
			}
			
			var pointSizeAttr = elem.AttributeOrDefault ("pointSize", (string) null);
			var sizeAttr = elem.AttributeOrDefault ("size", (string) null);
			// pointSize wins over size. The size attribute may be a keyword or a number, and a
			// value that fails to parse logs an error and uses the system size.
			if (! string.IsNullOrEmpty (pointSizeAttr)) {
				size = (nfloat) pointSizeAttr.ToDesignerFloat ();
			} else if (!string.IsNullOrEmpty (sizeAttr)) {
				switch (sizeAttr) {
				case "button":
					size = UIFont.ButtonFontSize;
					break;
				case "label":
					size = UIFont.LabelFontSize;
					break;
				case "smallSystem":
					size = UIFont.SmallSystemFontSize;
					break;
				case "system":
					size = UIFont.SystemFontSize;
					break;
				default:
					try {
						size = (nfloat)sizeAttr.ToDesignerFloat ();
					} catch {
						size = UIFont.SystemFontSize;
						LoggingService.LogError ("Font property 'size' has unsupported value of '{0}'. Ignoring this.", sizeAttr);
					}
					break;
				}
			} else {
				LoggingService.LogError ("'{0}' did not specify a 'pointSize' or 'size' attribute. Using system default font size.", elem.Name.LocalName);
				size = UIFont.SystemFontSize;
			}
			
			var fontWeight = UIFontWeight.Regular;
			// Weight is read only on iOS 8.2 or later, tvOS or watchOS. Elsewhere it stays
			// Regular.
			if (ServerParser.AtLeastiOS82 || ServerParser.IsTVOS || ServerParser.IsWatchOS)
				fontWeight = ParseFontWeight (elem);

			switch (elem.AttributeOrDefault ("type", (string) null)) {
			case "system":
				// Regular weight uses the overload that takes only a size.
				if (fontWeight == UIFontWeight.Regular)
					font = UIFont.SystemFontOfSize (size);
				else
					font = UIFont.SystemFontOfSize (size, fontWeight);
				break;
			case "boldSystem":
				font = UIFont.BoldSystemFontOfSize (size);
				break;
			case "italicSystem":
				font = UIFont.ItalicSystemFontOfSize (size);
				break;
			default:
				var nameAttr = elem.AttributeOrDefault ("name", (string) null);
				if (nameAttr != null) {
					font = UIFont.FromName (nameAttr, size);
					// If a named font cannot be created, the system font of the same size is used.
					// An element with no name and no known type throws.
					if (font == null || font.Handle == IntPtr.Zero) {
						font = UIFont.SystemFontOfSize (size);
					}
				} else {
					throw new NotImplementedException (elem.ToString ());
				}
				break;
			}
			
			return font;
		}

		public static UIViewAutoresizing ParseAutoresizingMask (ParseContext ctx)
		{
			var elem = ctx.AsXElement;
			var mask = default (UIViewAutoresizing);
			// The key attribute is left out because it is not a flag. Every other attribute name
			// is mapped to a flag, so flexibleMaxX="YES" sets that flag, while "NO" still maps the
			// name but adds nothing.
			var attrs = elem.Attributes ().Where (attr => attr.Name.LocalName != "key");
			foreach (var attr in attrs) {
				var flag = ServerTypeSystem.XmlToEnum<UIViewAutoresizing> (attr.Name.LocalName);
				if (ParseBool (attr))
					mask |= flag;
			}
			return mask;
		}

		public static UIRectEdge ParseRectEdge (ParseContext ctx)
		{
			var elem = ctx.AsXElement;
			var mask = default (UIRectEdge);
			// Same scheme as the autoresizing mask, with edge flags.
			var attrs = elem.Attributes ().Where (attr => attr.Name.LocalName != "key");
			foreach (var attr in attrs) {
				var flag = ServerTypeSystem.XmlToEnum<UIRectEdge> (attr.Name.LocalName);
				if (ParseBool (attr))
					mask |= flag;
			}
			return mask;
		}
		
		public static UIOffset ParseOffset (ParseContext ctx)
		{
			return ParseOffset (ctx.AsXElement);
		}
		
		public static UIOffset ParseOffset (XElement e)
		{
			// A missing component defaults to 0.
			return new UIOffset (e.AttributeOrDefault ("horizontal", 0f), e.AttributeOrDefault ("vertical", 0f));
		}
		
		public static UIStringAttributes ParseTextAttributes (ParseContext ctx)
		{
			return ParseTextAttributes (ctx.AsXElement);
		}
		
		public static UIStringAttributes ParseTextAttributes (XElement e)
		{
			var retval = new UIStringAttributes ();
			// Each keyed child is optional, and any that is absent leaves its property unset.
			if (e.ElementByKey ("fontDescription") != null) {
				retval.Font = ParseFont (e.ElementByKey ("fontDescription"));
			}
			
			if (e.ElementByKey ("textColor") != null) {
				retval.ForegroundColor = ParseColor (e.ElementByKey ("textColor"));
			}
			
			if (e.ElementByKey ("textShadowColor") != null) {
				// The shadow is created lazily and shared, so a shadow color and a shadow offset
				// both end up on the same NSShadow.
				if (retval.Shadow == null)
					retval.Shadow = new NSShadow ();
				retval.Shadow.ShadowColor = ParseColor (e.ElementByKey ("textShadowColor"));
			}
			
			if (e.ElementByKey ("textShadowOffset") != null) {
				if (retval.Shadow == null)
					retval.Shadow = new NSShadow ();
				var offset = ParseOffset (e.ElementByKey ("textShadowOffset"));
				// Horizontal becomes the width and vertical becomes the height of the shadow
				// offset.
				retval.Shadow.ShadowOffset = new CGSize (offset.Horizontal, offset.Vertical);
			}
			
			return retval;
		}
	}
}
