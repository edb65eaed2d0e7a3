/*
 * Converts enum values to XML attribute strings and back. Names that differ only in the case of
 * their first letter are converted by flipping that letter, and every other name goes through a
 * table of exceptions. The static constructor builds the XML-to-enum table first and then inverts
 * it, so both directions stay in step. Line-break modes have their own paragraph-style names,
 * which are checked before the general mapping.
 */
using System;
using System.Collections.Generic;
using UIKit;
using Xamarin.Designer;
using AVFoundation;
using GLKit;

namespace MonoTouch.Design {
	public static class XmlEnumMapper {
		/// <summary>
		/// Keyed by (enum type, enum member name), giving the XML string.
		/// </summary>
		static readonly Dictionary<Tuple<Type, string>, string> EnumToXmlMap;
		/// <summary>
		/// Keyed by (enum type, XML string), giving the enum member name.
		/// </summary>
		static readonly Dictionary<Tuple<Type, string>, string> XmlToEnumMap;

		static XmlEnumMapper ()
		{
			EnumToXmlMap = new Dictionary<Tuple<Type, string>, string> ();
			XmlToEnumMap = CreateXmlToEnumMap ();
			// Inverting relies on each type's entries having distinct enum names; a second XML
			// alias for the same member would make Add throw inside the type initializer.
			foreach (var kvp in XmlToEnumMap)
				EnumToXmlMap.Add (Tuple.Create (kvp.Key.Item1, kvp.Value), kvp.Key.Item2);
		}

		static Dictionary<Tuple<Type, string>, string> CreateXmlToEnumMap ()
		{
			var map = new Dictionary<Tuple<Type, string>, string> ();
			map.Add (Tuple.Create (typeof (UITableViewCellSeparatorStyle), "default"), UITableViewCellSeparatorStyle.SingleLine.ToString ());
			map.Add (Tuple.Create (typeof (UIStatusBarStyle), "blackTranslucent"), UIStatusBarStyle.BlackTranslucent.ToString ());
			map.Add (Tuple.Create (typeof (UIStatusBarStyle), "blackOpaque"), UIStatusBarStyle.BlackOpaque.ToString ());
			map.Add (Tuple.Create (typeof (UIStatusBarStyle), "lightContent"), "LightContent");
			map.Add (Tuple.Create (typeof (UITableViewCellStyle), "IBUITableViewCellStyleDefault"), UITableViewCellStyle.Default.ToString ());
			map.Add (Tuple.Create (typeof (UITableViewCellStyle), "IBUITableViewCellStyleSubtitle"), UITableViewCellStyle.Subtitle.ToString ());
			map.Add (Tuple.Create (typeof (UITableViewCellStyle), "IBUITableViewCellStyleValue1"), UITableViewCellStyle.Value1.ToString ());
			map.Add (Tuple.Create (typeof (UITableViewCellStyle), "IBUITableViewCellStyleValue2"), UITableViewCellStyle.Value2.ToString ());
			map.Add (Tuple.Create (typeof (UIViewAutoresizing), "flexibleMinX"), UIViewAutoresizing.FlexibleLeftMargin.ToString ());
			map.Add (Tuple.Create (typeof (UIViewAutoresizing), "flexibleMaxX"), UIViewAutoresizing.FlexibleRightMargin.ToString ());
			map.Add (Tuple.Create (typeof (UIViewAutoresizing), "flexibleMinY"), UIViewAutoresizing.FlexibleTopMargin.ToString ());
			map.Add (Tuple.Create (typeof (UIViewAutoresizing), "flexibleMaxY"), UIViewAutoresizing.FlexibleBottomMargin.ToString ());
			map.Add (Tuple.Create (typeof (UIViewAutoresizing), "heightSizable"), UIViewAutoresizing.FlexibleHeight.ToString ());
			map.Add (Tuple.Create (typeof (UIViewAutoresizing), "widthSizable"), UIViewAutoresizing.FlexibleWidth.ToString ());
			map.Add (Tuple.Create (typeof (UIViewContentMode), "TopLeft"), UIViewContentMode.TopLeft.ToString ());
			map.Add (Tuple.Create (typeof (UIViewContentMode), "TopRight"), UIViewContentMode.TopRight.ToString ());
			map.Add (Tuple.Create (typeof (UIViewContentMode), "BottomLeft"), UIViewContentMode.BottomLeft.ToString ());
			map.Add (Tuple.Create (typeof (UIViewContentMode), "BottomRight"), UIViewContentMode.BottomRight.ToString ());
			map.Add (Tuple.Create (typeof (UIKeyboardType), "alphabet"), UIKeyboardType.Alphabet.ToString ());
			map.Add (Tuple.Create (typeof (UIKeyboardType), "URL"), UIKeyboardType.Url.ToString ());
			map.Add (Tuple.Create (typeof (DeviceTrait), "iOS.CocoaTouch"), "Phone");
			map.Add (Tuple.Create (typeof (DeviceTrait), "iOS.CocoaTouch.iPad"), "Pad");
			map.Add (Tuple.Create (typeof (UIControlState), "disabled"), UIControlState.Disabled.ToString ());
			map.Add (Tuple.Create (typeof (UIControlState), "highlighted"), UIControlState.Highlighted.ToString ());
			map.Add (Tuple.Create (typeof (UIControlState), "normal"), UIControlState.Normal.ToString ());
			map.Add (Tuple.Create (typeof (UIControlState), "selected"), UIControlState.Selected.ToString ());
			// Numeric XML values cannot be reached by changing case, so they are mapped here; for
			// example, "16" becomes "Format16" for GLKViewDrawableDepthFormat.
			map.Add (Tuple.Create (typeof (GLKViewDrawableDepthFormat), "16"), GLKViewDrawableDepthFormat.Format16.ToString ());
			map.Add (Tuple.Create (typeof (GLKViewDrawableDepthFormat), "24"), GLKViewDrawableDepthFormat.Format24.ToString ());
			map.Add (Tuple.Create (typeof (GLKViewDrawableMultisample), "4X"), GLKViewDrawableMultisample.Sample4x.ToString ());
			map.Add (Tuple.Create (typeof (GLKViewDrawableStencilFormat), "none"), GLKViewDrawableStencilFormat.FormatNone.ToString ());
			map.Add (Tuple.Create (typeof (GLKViewDrawableStencilFormat), "8"), GLKViewDrawableStencilFormat.Format8.ToString ());
			map.Add (Tuple.Create (typeof (AVLayerVideoGravity), "AVLayerVideoGravityResize"), AVLayerVideoGravity.Resize.ToString ());
			map.Add (Tuple.Create (typeof (AVLayerVideoGravity), "AVLayerVideoGravityResizeAspect"), AVLayerVideoGravity.ResizeAspect.ToString ());
			map.Add (Tuple.Create (typeof (AVLayerVideoGravity), "AVLayerVideoGravityResizeAspectFill"), AVLayerVideoGravity.ResizeAspectFill.ToString ());
			
			return map;
		}

		public static object XmlToEnum (Type enumType, string value)
		{
			try {
				string mapping;
				// Example: (UIViewAutoresizing, "flexibleMinX") maps to "FlexibleLeftMargin",
				// which Enum.Parse then turns into the value.
				if (XmlToEnumMap.TryGetValue (Tuple.Create (enumType, value), out mapping)) {
					return Enum.Parse (enumType, mapping);
				}
				
				// Fallback example: "numberPad" becomes "NumberPad". Enum.Parse here is
				// case-sensitive, so the capital first letter is what makes the match.
				return Enum.Parse (enumType, FromXmlCasing (value));
			} catch (Exception e) {
				// The exception is logged and then rethrown unchanged, so callers still see the
				// failure.
				Console.WriteLine (e);
				throw;
			}
		}
		
		public static UILineBreakMode LineBreakEnumFromParagraphStyle (string value)
		{
			switch (value) {
			case "wordWrapping":
				return UILineBreakMode.WordWrap;
			case "truncatingHead":
				return UILineBreakMode.HeadTruncation;
			case "truncatingMiddle":
				return UILineBreakMode.MiddleTruncation;
			case "truncatingTail":
				return UILineBreakMode.TailTruncation;
			case "clipping":
				return UILineBreakMode.Clip;
			case "charWrapping":
				return UILineBreakMode.CharacterWrap;
			default:
				// Names not in the paragraph-style list fall through to the general mapping.
				return XmlToEnum<UILineBreakMode> (value);
			}
		}

		public static string ParagraphStyleLineBreakEnumToXml (UILineBreakMode value)
		{
			switch (value) {
			case UILineBreakMode.WordWrap:
				return "wordWrapping";
			case UILineBreakMode.HeadTruncation:
				return "truncatingHead";
			case UILineBreakMode.MiddleTruncation:
				return "truncatingMiddle";
			case UILineBreakMode.TailTruncation:
				return "truncatingTail";
			case UILineBreakMode.Clip:
				return "clipping";
			case UILineBreakMode.CharacterWrap:
				return "charWrapping";
			default:
				// Modes not in the paragraph-style list fall through to the general mapping.
				return EnumToXml (value);
			}
		}
		
		public static T XmlToEnum<T> (string value)
		{
			return (T) XmlToEnum (typeof (T), value);
		}
		
		public static string EnumToXml (Enum value)
		{
			string mapping;
			// The lookup key is the value's ToString() name; for example,
			// UIViewAutoresizing.FlexibleWidth gives "widthSizable", and an unlisted value such as
			// UIKeyboardType.NumberPad falls through and gives "numberPad".
			if (EnumToXmlMap.TryGetValue (Tuple.Create (value.GetType (), value.ToString ()), out mapping)) {
				return mapping;
			}
			
			return ToXmlCasing (value.ToString ());
		}
		
		public static string ToXmlCasing (string name)
		{
			// Only the first character changes case, and an empty name throws because name[0] does
			// not exist.
			return name[0].ToString ().ToLowerInvariant () + name.Substring (1);
		}
		
		public static string FromXmlCasing (string name)
		{
			// This is the inverse of ToXmlCasing and has the same empty-string behaviour.
			return name[0].ToString ().ToUpperInvariant () + name.Substring (1);
		}
	}
}
