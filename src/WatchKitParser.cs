#if SERVERBUILD
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Foundation;
using UIKit;
using CoreGraphics;
using System.Linq.Expressions;

namespace MonoTouch.Design
{
	public class WatchKitParser : ServerParser
	{
		public WatchKitParser ()
		{
		}

		public override object Parse (ParseContext context)
		{
			var stopwatch = System.Diagnostics.Stopwatch.StartNew ();
			var result = base.Parse (context);
			InstantiateAndMatchNativeObjects (context);
			UIKitParser.ApplyVariations (context.ModelObject);
			UIKitParser.Render (context);
			stopwatch.Stop ();
			LoggingService.LogInfo ("Server parse took {0}ms", stopwatch.ElapsedMilliseconds);
			return result;
		}

		void InstantiateAndMatchNativeObjects (ParseContext context)
		{
			var storyboard = context.ModelObject as Storyboard;
			if (storyboard != null) {
				InstantiateAndMatchNativeObjects (storyboard, context);
				return;
			}

			var scene = context.ModelObject as Scene;
			if (scene != null) {
				InstantiateAndMatchNativeObjects (scene, context);
				return;
			}

			var interfaceController = context.ModelObject as ProxiedWKInterfaceController;
			if (interfaceController != null) {

				InstantiateAndMatchNativeObjects (interfaceController, context);
				return;
			}

			var interfaceView = context.ModelObject as ProxiedWKInterfaceView;
			if (interfaceView != null) {

				InstantiateAndMatchNativeObjects (interfaceView, context);
				return;
			}
		}

		void InstantiateAndMatchNativeObjects (Storyboard storyboard, ParseContext context)
		{
			foreach (var scene in storyboard.Scenes) {
				InstantiateAndMatchNativeObjects (scene, context);
			}
		}

		void InstantiateAndMatchNativeObjects (Scene scene, ParseContext context)
		{
			if (scene.ViewController != null)
				InstantiateAndMatchNativeObjects ((ProxiedWKInterfaceController)scene.ViewController, context);
		}

		void InstantiateAndMatchNativeObjects (ProxiedWKInterfaceView model, ParseContext context)
		{
			var wkContext = WKParseContext.Create (context, model);
			var rootPlist = GenerateRootPlist (wkContext, model);
			var hierarchy = SPViewHierarchy.FromPlist (rootPlist, WKControllerType.Default);
			MatchNativeObjects (wkContext, hierarchy);
			var controller = hierarchy ["ROOT_CONTROLLER"] as UIViewController;
			if (controller != null)
				controller.View.LayoutIfNeeded ();
		}

		void InstantiateAndMatchNativeObjects (ProxiedWKInterfaceController model, ParseContext context)
		{
			var wkContext = WKParseContext.Create (context, model);
			var rootPlist = GenerateRootPlist (wkContext, model);
			var hierarchy = SPViewHierarchy.FromPlist (rootPlist, model.ControllerType);
			MatchNativeObjects (wkContext, hierarchy);
			model.ProxiedObject = hierarchy ["ROOT_CONTROLLER"];
			var scroller = hierarchy ["ROOT_VIEW"] as UIScrollView;
			if (scroller != null) {
				scroller.Opaque = true;
				scroller.BackgroundColor = UIColor.Black;
				model.NativeScrollView = scroller;
				var statusBar = hierarchy ["STATUS_BAR"] as UIView;
				if (statusBar != null) {
					var statusFrame = statusBar.Frame;
					var inset = scroller.ContentInset;
					inset.Top += statusFrame.Height;
					scroller.ContentInset = inset;
					statusFrame.Y -= statusFrame.Height;
					statusBar.Frame = statusFrame;
					scroller.AddSubview (statusBar);
				}
			}
		}

		static Dictionary<Type, List<MethodInfo>> CachedPlistPopulaters = new Dictionary<Type, List<MethodInfo>> ();

		public static NSDictionary GenerateRootPlist (WKParseContext context, ProxiedUiKitObject model)
		{
			RecursivePopulatePlist (model, context);
			NSDictionary innerPlist;
			if (model is ProxiedWKInterfaceController) {
				innerPlist = context.ItemPlist;
			} else {
				innerPlist = NSDictionary.FromObjectsAndKeys (
					new NSObject [] {
						NSArray.FromNSObjects (context.ItemPlist),
						NSNumber.FromBoolean (false)
					},
					new NSObject [] {
						new NSString ("items"),
						new NSString ("showBackButton")
					});
			}
			var key = new NSString ("controller");
			var plist = new NSMutableDictionary (
				            NSDictionary.FromObjectsAndKeys (
					            new NSObject [] {
							NSDictionary.FromObjectAndKey (innerPlist, key),
							key
						},
					            new NSObject [] {
							new NSString ("controllers"),
							new NSString ("root")
						}));

			if (model is ProxiedWKUserNotificationInterfaceController) {
				var sashColor = model.Element.SafeElementByKey ("notificationCategory").SafeElementByKey ("sashColor");
				if (sashColor != null)
					plist ["color"] = TypeParser.ParseColor (sashColor);

				var titleColor = model.Element.SafeElementByKey ("notificationCategory").SafeElementByKey ("titleColor");
				if (titleColor != null)
					plist ["titleColor"] = TypeParser.ParseColor (titleColor);

				if (model.Element.SafeElementByKey ("notificationCategory").SafeAttributeOrDefault ("wantsSashBlur", null) == "YES")
					plist ["SPNotificationWantsSashBlur"] = NSNumber.FromBoolean (true);

				plist ["appName"] = (NSString)"Watch App";
			}
			return plist;
		}

		public static NSDictionary GenerateChildPlist (WKParseContext parentContext, ProxiedUiKitObject child)
		{
			var context = WKParseContext.Create (parentContext, child);
			RecursivePopulatePlist (child, context);
			return context.ItemPlist;
		}

		static void RecursivePopulatePlist (ProxiedUiKitObject child, WKParseContext context)
		{
			List<MethodInfo> populaters;
			var args = new object [] { child, context };
			lock (CachedPlistPopulaters) {
				if (!CachedPlistPopulaters.TryGetValue (child.GetType (), out populaters)) {
					var types = args.Select (s => s.GetType ()).ToArray ();
					populaters = Expressions.GetMethods (types, () => PopulatePlist (child, context), InvokeMode.All);
					CachedPlistPopulaters [child.GetType ()] = populaters;
				}
			}

			for (int i = 0; i < populaters.Count; i++) {
				var method = populaters [i];
				method.Invoke (null, args);
			}
		}

		static void MatchNativeObjects (WKParseContext context, NSDictionary resultDictionary)
		{
			foreach (var kvp in resultDictionary) {
				var valueRef = kvp.Key as NSValue;
				if (valueRef == null)
					continue;
				var key = valueRef.NonretainedObjectValue;
				if (key == null)
					continue;
				ProxiedUiKitObject proxy;
				if (context.NativeViewMap.TryGetValue (key.Handle, out proxy)) {
					proxy.ProxiedObject = kvp.Value;

					// Add cell proxied object
					var tableRow = proxy.Parent as ProxiedWKInterfaceTableRow;
					if (tableRow != null)
						tableRow.ProxiedObject = ((UIView)proxy.ProxiedObject).FindSuperview ("PUICTableViewCell");
				}
			}
		}

		static void PopulatePlist (ProxiedUiKitObject model, WKParseContext context)
		{
			CopyAttributesToNSDictionary (context.ItemPlist, model.Element);
	
			model.IfHasProperty ("backgroundColor", elem => {
				var color = TypeParser.ParseColor (elem);
				context.ItemPlist ["color"] = color;
			});
			model.IfHasProperty ("textColor", elem => {
				var color = TypeParser.ParseColor (elem);
				context.ItemPlist ["color"] = color;
			});
			model.IfHasProperty ("title", attr => {
				context.ItemPlist ["title"] = new NSString (attr.Value);
			});
			model.IfHasProperty ("titleColor", elem => {
				var color = TypeParser.ParseColor (elem);
				context.ItemPlist ["titleColor"] = color;
			});
			model.IfHasProperty ("margins", elem => {
				var value = new NSMutableDictionary ();
				CopyAttributesToNSDictionary (value, elem);
				context.ItemPlist ["margins"] = value;
			});
			model.IfHasProperty ("backgroundImage", attr => {
				var image = context.GetImage (attr.Value);
				if (image != null) {
					context.ItemPlist ["image"] = image;
				}
			});
			model.IfHasProperty ("font", elem => {
				var style = elem.AttributeOrDefault ("style", null);
				if (style == "UICTFontTextStyleSubhead") {
					context.ItemPlist ["fontSize"] = new NSString ("subheadline");
					return;
				} else if (style != null) {
					context.ItemPlist ["fontSize"] = (NSString)style.Substring ("UICTFontTextStyle".Length).ToLowerInvariant ();
					return;
				}

				var pointSize = elem.AttributeOrDefault ("pointSize", 16f);
				context.ItemPlist ["fontSize"] = NSNumber.FromFloat (pointSize);
				var weight = elem.AttributeOrDefault ("weight", null);
				int fontWeight = 0;
				switch (weight) {
				case "black": fontWeight = 50; break;
				case "heavy": fontWeight = 40; break;
				case "semibold": fontWeight = 20; break;
				case "medium": fontWeight = 10; break;
				case "light": fontWeight = -10; break;
				case "thin": fontWeight = -20; break;
				case "ultraLight": fontWeight = -30; break;
				}
				if (fontWeight != 0) {
					context.ItemPlist ["fontWeight"] = NSNumber.FromInt32 (fontWeight);
				}

				var type = elem.AttributeOrDefault ("type", null);
				switch (type) {
				case "system": 
					break;
				case "italicSystem":
					context.ItemPlist ["font"] = new NSString (".systemItalic");
					break;
				case "boldSystem":
					context.ItemPlist ["fontWeight"] = NSNumber.FromInt32 (30);
					break;
				}
			});
		}

		static void PopulatePlist (ProxiedWKInterfaceController model, WKParseContext context)
		{
			var dict = context.ItemPlist;
			var rowArray = new NSMutableArray ();
			dict ["showBackButton"] = NSNumber.FromBoolean (false);
			dict ["items"] = rowArray;
			model.IfHasProperty ("contentMode", attr => {
				UIViewContentMode mode = attr.Value.XmlToEnum<UIViewContentMode> ();
				dict ["contentMode"] = NSNumber.FromInt32 ((int)mode);
			});
			foreach (var view in model.InstalledSubviews) {
				var childDict = GenerateChildPlist (context, view);
				rowArray.Add (childDict);
			}
		}

		static void PopulatePlist (ProxiedWKInterfaceButton model, WKParseContext context)
		{
			var dict = context.ItemPlist;
			if (model.Group != null) {
				var childDict = GenerateChildPlist (context, model.Group);
				dict ["content"] = childDict;
			}
		}

		static void PopulatePlist (ProxiedWKInterfaceDate model, WKParseContext context)
		{
			var dict = context.ItemPlist;
			var format = model.Element.Attribute ("format");
			if (format != null) {
				dict ["format"] = new NSString (format.Value);
			} else {
				var dateStyle = model.Element.ElementByKey ("dateStyle");
				if (dateStyle != null) {
					var style = ToNSDateFormatterStyle (dateStyle);
					if (style != NSDateFormatterStyle.None)
						dict ["date"] = (NSNumber)(int)style;
				}

				dateStyle = model.Element.ElementByKey ("timeStyle");
				if (dateStyle != null) {
					var style = ToNSDateFormatterStyle (dateStyle);
					if (style != NSDateFormatterStyle.None)
						dict ["time"] = (NSNumber)(int)style;
				}
			}
			dict ["type"] = (NSString)"date";
			dict ["fontScale"] = (NSNumber)1;
		}

		static void PopulatePlist (ProxiedWKInterfaceTimer model, WKParseContext context)
		{
			var dict = context.ItemPlist;
			dict ["forcedTimeInterval"] = (NSNumber)int.Parse (model.Element.AttributeOrDefault ("previewedSeconds", "3599"));

			model.IfHasProperty ("format", attr => {
				NSNumber number = null;
				switch (attr.Value) {
				case "abbreviated": 
					number = 1;
					break;
				case "short":
					number = 2;
					break;
				case "full":
					number = 3;
					break;
				case "spellOut":
					number = 4;
					break;
				default:
					LoggingService.LogError ("Could not parse 'format' on WKInterfaceTimer. Unexpected value '" + attr.Value + "'");
					break;
				}
				if (number != null) {
					context.ItemPlist [attr.Name.LocalName] = number;
				}
			});

			var unitsElem = model.Element.ElementByKey ("units");
			if (unitsElem != null) {
				const int NSCalendarUnitYear			= (1 << 2);
				const int NSCalendarUnitMonth			= (1 << 3);
				const int NSCalendarUnitDay				= (1 << 4);
				const int NSCalendarUnitHour			= (1 << 5);
				const int NSCalendarUnitMinute			= (1 << 6);
				const int NSCalendarUnitSecond			= (1 << 7);
				const int NSCalendarUnitWeekOfMonth		= (1 << 12);

				int units = 0;
				if ("YES" == unitsElem.AttributeOrDefault ("year", null)) {
					units |= NSCalendarUnitYear;
				}
				if ("YES" == unitsElem.AttributeOrDefault ("month", null)) {
					units |= NSCalendarUnitMonth;
				}
				if ("YES" == unitsElem.AttributeOrDefault ("day", null)) {
					units |= NSCalendarUnitDay;
				}
				if ("YES" == unitsElem.AttributeOrDefault ("hour", null)) {
					units |= NSCalendarUnitHour;
				}
				if ("YES" == unitsElem.AttributeOrDefault ("minute", null)) {
					units |= NSCalendarUnitMinute;
				}
				if ("YES" == unitsElem.AttributeOrDefault ("second", null)) {
					units |= NSCalendarUnitSecond;
				}
				if ("YES" == unitsElem.AttributeOrDefault ("weekOfMonth", null)) {
					units |= NSCalendarUnitWeekOfMonth;
				}
				dict ["units"] = (NSNumber)units;
			}
		}

		static NSDateFormatterStyle ToNSDateFormatterStyle (XElement element)
		{
			if (element == null)
				return NSDateFormatterStyle.None;
			
			if (element.AttributeOrDefault ("full", false))
				return NSDateFormatterStyle.Full;
			if (element.AttributeOrDefault ("long", false))
				return NSDateFormatterStyle.Long;
			if (element.AttributeOrDefault ("medium", false))
				return NSDateFormatterStyle.Medium;
			if (element.AttributeOrDefault ("short", false))
				return NSDateFormatterStyle.Short;
			return NSDateFormatterStyle.None;
		}

		static void PopulatePlist (ProxiedWKInterfaceLabel model, WKParseContext context)
		{
			model.IfHasProperty ("text", attr => {
				context.ItemPlist ["text"] = new NSString (attr.Value);
			});
		}

		static void PopulatePlist (ProxiedWKGlanceController model, WKParseContext context)
		{
			var data = context.ItemPlist;
			var newValue = new NSString ("group");
			data.Replace ("topTemplateType", "upperTemplate", newValue);
			data.Replace ("bottomTemplateType", "lowerTemplate", newValue);
		}

		static void PopulatePlist (ProxiedWKInterfacePicker model, WKParseContext context)
		{
			context.ItemPlist ["type"] = new NSString ("image");
			context.NativeViewMap [context.ItemPlist.Handle] = model;
		}

		static void PopulatePlist (ProxiedWKInterfaceActivityRing model, WKParseContext context)
		{
			context.ItemPlist ["type"] = new NSString ("activity");
			context.NativeViewMap [context.ItemPlist.Handle] = model;
		}

		static void PopulatePlist (ProxiedWKInterfaceImage model, WKParseContext context)
		{
			var dict = context.ItemPlist;
			dict ["type"] = (NSString)"image";

			model.IfHasProperty ("contentMode", attr => {
				UIViewContentMode mode = attr.Value.XmlToEnum<UIViewContentMode> ();
				dict ["contentMode"] = NSNumber.FromInt32 ((int)mode);
			});
			model.IfHasProperty ("tintColor", elem => {
				dict ["tintColor"] = TypeParser.ParseColor (elem);
			});
			model.IfHasProperty ("image", attr => {
				dict ["image"] = new NSString (attr.Value);
				dict.TryConvertImage ("image", context.GetImage);
			});

			dict.TrySetValue ("duration", NSNumber.FromInt32 (0));

			var image = dict ["image"] as UIImage;
			if (image == null) {
				dict.TrySetValue ("width", NSNumber.FromInt32 (80));
				dict.TrySetValue ("height", NSNumber.FromInt32 (40));
			}
		}

		static void PopulatePlist (ProxiedWKInterfaceSeparator model, WKParseContext context)
		{
			var dict = context.ItemPlist;
			model.IfHasProperty ("color", elem => {
				dict ["color"] = TypeParser.ParseColor (elem);
			});
		}

		static void PopulatePlist (ProxiedWKInterfaceSlider model, WKParseContext context)
		{
			var dict = context.ItemPlist;

			foreach (var image in new [] {"maximumImage", "minimumImage"}) {
				model.IfHasProperty (image, attr => {
					dict [image] = new NSString (attr.Value);
					dict.TryConvertImage (image, context.GetImage);
				});
			}

			model.IfHasProperty ("color", elem => {
				dict ["color"] = TypeParser.ParseColor (elem);
			});
		}

		static void PopulatePlist (ProxiedWKInterfaceSwitch model, WKParseContext context)
		{
			var dict = context.ItemPlist;

			model.IfHasProperty ("tintColor", elem => {
				dict ["color"] = TypeParser.ParseColor (elem);
			});
		}

		static void PopulatePlist (ProxiedWKInterfaceView model, WKParseContext context)
		{
			var dict = context.ItemPlist;
			dict ["type"] = new NSString (model.Element.Name.LocalName);
		}

		static void PopulatePlist (ProxiedWKInterfaceTable model, WKParseContext context)
		{
			var rowsArray = new NSMutableDictionary ();
			var key = "a";
			foreach (var view in model.InstalledSubviews) {
				rowsArray [key] = GenerateChildPlist (context, view);
				key += "a";
			}
			if (rowsArray.Count > 0) {
				context.ItemPlist ["rows"] = rowsArray;
			}
		}

		static void PopulatePlist (ProxiedWKInterfaceTableRow model, WKParseContext context)
		{
			RecursivePopulatePlist (model.Group, context);
			context.ItemPlist ["type"] = new NSString ("group");
			context.NativeViewMap [context.ItemPlist.Handle] = model.Group;
		}

		static void PopulatePlist (ProxiedWKInterfaceGroup model, WKParseContext context)
		{
			var dict = context.ItemPlist;
			var itemsArray = new NSMutableArray ();
			foreach (var view in model.InstalledSubviews) {
				var childDict = GenerateChildPlist (context, view);
				itemsArray.Add (childDict);
			}
			if (itemsArray.Count > 0) {
				dict ["items"] = itemsArray;
			} else {
				dict.TrySetValue ("width", NSNumber.FromInt32 (1));
				dict.TrySetValue ("height", NSNumber.FromInt32 (40));
			}
		}

		static void CopyAttributesToNSDictionary (NSMutableDictionary dict, XElement elem)
		{
			foreach (var attr in elem.Attributes ()) {
				var key = attr.Name.LocalName;
				if (key == "id" || key == "key")
					continue;

				NSObject plistValue = null;

				if ("YES".Equals (attr.Value)) {
					plistValue = NSNumber.FromBoolean (true);
				} else if ("NO".Equals (attr.Value)) {
					plistValue = NSNumber.FromBoolean (false);
				} else {
					int intValue;
					double doubleValue;
					if (int.TryParse (attr.Value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intValue)) {
						plistValue = NSNumber.FromInt32 (intValue);
					} else if (attr.Value.ToDesignerDoubleIfPossible (out doubleValue)) {
						plistValue = NSNumber.FromDouble (doubleValue);
					} else {
						plistValue = new NSString (attr.Value);
					}	
				}

				dict [key] = plistValue;
			}
		}
	}
}
#endif
