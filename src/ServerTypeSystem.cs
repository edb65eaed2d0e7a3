/*
 * Translates between the XML vocabulary of interface documents and the CLR types, properties, enum
 * values and fonts used to build those interfaces. The static constructor fills the lookup tables
 * once: element names to types, a separate table for WatchKit element names, XML attribute names
 * to CLR property names per declaring type, and the reverse of that property table. Property
 * lookups walk a type's base-class chain, so an entry declared on UIControl or UIView also applies
 * to their subclasses. Resolved XML properties are memoised in a shared cache, and enum and
 * font-style conversions adjust values for OS version and the legacy UI setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Foundation;
using System.Linq.Expressions;
using ObjCRuntime;
using System.Drawing;
using CoreAnimation;
using MapKit;
using UIKit;

namespace MonoTouch.Design
{
	public static class ServerTypeSystem
	{
		/// <summary>
		/// Keys are text style names without any prefix, such as "Body" or "Title1", and values are
		/// the matching preferred fonts; the map is empty on iOS versions before 7.
		/// </summary>
		static readonly Dictionary<string, UIFont> UIFontStyleMap;

		/// <summary>
		/// Keyed by (declaring type, CLR property name) and filled only by inverting
		/// XmlToClrPropMap in the static constructor.
		/// </summary>
		static readonly Dictionary<Tuple<Type, string>, string> ClrToXmlPropMap;
		/// <summary>
		/// Keyed by (declaring type, XML attribute name), with the CLR property name as the value.
		/// </summary>
		static readonly Dictionary<Tuple<Type, string>, string> XmlToClrPropMap;
		static readonly Dictionary<string, Type> XmlToClrTypeMap;
		static readonly Dictionary<string, Type> XmlWatchKitToClrTypeMap;

		/// <summary>
		/// Holds each XmlPropertyToClrProperty answer by (requested type, XML name), including null
		/// answers for names with no matching property, so a repeated miss doesn't rescan.
		/// </summary>
		static Dictionary<Tuple<Type, string>, PropertyInfo> cachedResults = new Dictionary<Tuple<Type, string>, PropertyInfo>();

		static Func<string, string> bg;
		
		/// <summary>
		/// XmlToClrPropMap must be built before the loop inverts it. Dictionary.Add throws on a
		/// duplicate key, so two XML names mapped to the same CLR property of the same type would
		/// make type initialization fail.
		/// </summary>
		static ServerTypeSystem()
		{
			UIFontStyleMap = CreateUIFontStyleMap();

			ClrToXmlPropMap = new Dictionary<Tuple<Type, string>, string>();
			XmlToClrPropMap = CreateXmlToClrPropMap();
			// For example, (UILabel, "numberOfLines") -> "Lines" becomes (UILabel, "Lines") ->
			// "numberOfLines".
			foreach (var kvp in XmlToClrPropMap)
				ClrToXmlPropMap.Add(Tuple.Create(kvp.Key.Item1, kvp.Value), kvp.Key.Item2);
			
			XmlToClrTypeMap = CreateXmlToClrTypeMap();
			XmlWatchKitToClrTypeMap = CreateWatchKitXmlToClrTypeMap();
		}

		/// <summary>
		/// Builds a new sorted array on each call, so callers can modify it without changing the
		/// map.
		/// </summary>
		public static string[] UIFontStyles
		{
			get { return UIFontStyleMap.Keys.OrderBy(s => s).ToArray(); }
		}
		
		static Dictionary<string, UIFont> CreateUIFontStyleMap()
		{
			var dict = new Dictionary<string, UIFont>();

			// With this early return, FromXmlFontStyle on iOS before 7 logs an error for every
			// style and falls back to PreferredBody.
			if (ServerParser.IsIOS && !ServerParser.AtLeastiOS7)
				return dict;

			dict["Body"] = UIFont.PreferredBody;
			dict["Caption1"] = UIFont.PreferredCaption1;
			dict["Caption2"] = UIFont.PreferredCaption2;
			dict["Footnote"] = UIFont.PreferredFootnote;
			dict["Headline"] = UIFont.PreferredHeadline;
			dict["Subhead"] = UIFont.PreferredSubheadline;
			
			// Title1 to Title3 and Callout are added only on iOS 9 or later, or on a platform
			// other than iOS.
			if (!ServerParser.IsIOS || ServerParser.AtLeastiOS9) {
				dict["Title1"] = UIFont.PreferredTitle1;
				dict["Title2"] = UIFont.PreferredTitle2;
				dict["Title3"] = UIFont.PreferredTitle3;
				dict["Callout"] = UIFont.PreferredCallout;
			}

			return dict;
		}

		/// <summary>
		/// Looks up the named string constant in the given library handle. If the constant is
		/// found, it is stored under the name with "UIFontTextStyle" replaced by
		/// "UICTFontTextStyle", so "UIFontTextStyleBody" is stored under "UICTFontTextStyleBody". A
		/// missing symbol is skipped, and a key that is already present throws.
		/// </summary>
		static void TryAdd(Dictionary<string, NSString> dictionary, IntPtr uikit, string textStyle)
		{
			var constant = Dlfcn.GetStringConstant(uikit, textStyle);
			if (constant != null)
				dictionary.Add(textStyle.Replace("UIFontTextStyle", "UICTFontTextStyle"), constant);
		}

		
		/// <summary>
		/// Each WatchKit controller element kind resolves to UIViewController.
		/// </summary>
		static Dictionary<string, Type> CreateWatchKitXmlToClrTypeMap()
		{
			var dict = new Dictionary<string, Type>();
			
			dict.Add("controller", typeof(UIViewController));
			dict.Add("controllerPlaceholder", typeof(UIViewController));
			dict.Add("glanceController", typeof(UIViewController));
			dict.Add("notificationController", typeof(UIViewController));

			return dict;
		}

		/// <summary>
		/// Several element names share a type, for example "extendedEdge" and "rectEdge" both map
		/// to UIRectEdge, and "font" and "fontDescription" both map to UIFont. For that reason this
		/// map is never inverted.
		/// </summary>
		static Dictionary<string, Type> CreateXmlToClrTypeMap()
		{
			var dict = new Dictionary<string, Type>();

			dict.Add("adBannerView", typeof(iAd.ADBannerView));
			dict.Add("dataDetectorType", typeof(UIDataDetectorType));
			dict.Add("datePicker", typeof(UIDatePicker));
			dict.Add("mapView", typeof(MKMapView));
			dict.Add("pickerView", typeof(UIPickerView));
			dict.Add("pinchGestureRecognizer", typeof(UIPinchGestureRecognizer));
			dict.Add("rotationGestureRecognizer", typeof(UIRotationGestureRecognizer));
			dict.Add("screenEdgePanGestureRecognizer", typeof(UIScreenEdgePanGestureRecognizer));
			dict.Add("searchDisplayController", typeof(UISearchDisplayController));
			dict.Add("slider", typeof(UISlider));
			dict.Add("stepper", typeof(UIStepper));
			dict.Add("switch", typeof(UISwitch));
			dict.Add("toolbar", typeof(UIToolbar));
			dict.Add("webView", typeof(UIWebView));

			// Design Server Classes
			dict.Add("activityIndicatorView", typeof(UIActivityIndicatorView));
			dict.Add("attributedString", typeof(NSMutableAttributedString));
			dict.Add("avPlayerViewController", typeof(AVKit.AVPlayerViewController));
			dict.Add("autoresizingMask", typeof(UIViewAutoresizing));
			dict.Add("barButtonItem", typeof(UIBarButtonItem));
			dict.Add("blurEffect", typeof(UIBlurEffect));
			dict.Add("button", typeof(UIButton));
			dict.Add("color", typeof(UIColor));
			dict.Add("collectionReusableView", typeof(UICollectionReusableView));
			dict.Add("collectionView", typeof(UICollectionView));
			dict.Add("collectionViewCell", typeof(UICollectionViewCell));
			dict.Add("collectionViewController", typeof(UICollectionViewController));
			dict.Add("collectionViewLayout", typeof(UICollectionViewLayout));
			dict.Add("collectionViewFlowLayout", typeof(UICollectionViewFlowLayout));
			dict.Add("constraint", typeof(NSLayoutConstraint));
			dict.Add("containerView", typeof(UIView));
			dict.Add("control", typeof(UIControl));
			dict.Add("customObject", typeof(NSObject));
			dict.Add("date", typeof(NSDate));
			dict.Add("dependencies", typeof(Dependencies));
			dict.Add("deployment", typeof(Deployment));
			dict.Add("development", typeof(Development));
			dict.Add("extendedEdge", typeof(UIRectEdge));
			dict.Add("rectEdge", typeof(UIRectEdge));
			dict.Add("font", typeof(UIFont));
			dict.Add("fontDescription", typeof(UIFont));
			dict.Add("glkView", typeof(GLKit.GLKView));
			dict.Add("glkViewController", typeof(GLKit.GLKViewController));
			dict.Add("imageView", typeof(UIImageView));
			dict.Add("inset", typeof(UIEdgeInsets));
			dict.Add("edgeInsets", typeof(UIEdgeInsets));
			dict.Add("integer", typeof(int));
			dict.Add("label", typeof(UILabel));
			dict.Add("locale", typeof(NSLocale));
			dict.Add("MTKView", typeof(MetalKit.MTKView));
			dict.Add("mutableData", typeof(NSData));
			dict.Add("mutableString", typeof(string));
			dict.Add("navigationBar", typeof(UINavigationBar));
			dict.Add("navigationController", typeof(UINavigationController));
			dict.Add("navigationItem", typeof(UINavigationItem));
			dict.Add("offsetWrapper", typeof(UIOffset));
			dict.Add("pageControl", typeof(UIPageControl));
			dict.Add("panGestureRecognizer", typeof(UIPanGestureRecognizer));
			dict.Add("paragraphStyle", typeof(NSMutableParagraphStyle));
			dict.Add("plugIn", typeof(Plugin));
			dict.Add("pageViewController", typeof(UIPageViewController));
			dict.Add("progressView", typeof(UIProgressView));
			dict.Add("point", typeof(PointF));
			dict.Add("pongPressGestureRecognizer", typeof(UILongPressGestureRecognizer));
			dict.Add("real", typeof(float));
			dict.Add("rect", typeof(RectangleF));
			dict.Add("sceneKitView", typeof(SceneKit.SCNView));
			dict.Add("scrollView", typeof(UIScrollView));
			dict.Add("searchBar", typeof(UISearchBar));
			dict.Add("segmentedControl", typeof(UISegmentedControl));
			dict.Add("size", typeof(SizeF));
			dict.Add("splitViewController", typeof(UISplitViewController));
			dict.Add("splitViewDetailSimulatedSizeMetrics", typeof(SimulatedSplitViewDetailSizeMetrics));
			dict.Add("splitViewMasterSimulatedSizeMetrics", typeof(SimulatedSplitViewMasterSizeMetrics));
			dict.Add("stackView", typeof(UIStackView));
			dict.Add("state", typeof(State));
			dict.Add("string", typeof(string));
			dict.Add("swipeGestureRecognizer", typeof(UISwipeGestureRecognizer));
			dict.Add("tabBar", typeof(UITabBar));
			dict.Add("tabBarController", typeof(UITabBarController));
			dict.Add("tabBarItem", typeof(UITabBarItem));
			dict.Add("tableView", typeof(UITableView));
			dict.Add("tableViewCell", typeof(UITableViewCell));
			dict.Add("tableViewController", typeof(UITableViewController));
			dict.Add("tableViewSection", typeof(ProxiedTableViewSection));
			dict.Add("tapGestureRecognizer", typeof(UITapGestureRecognizer));
			dict.Add("textAttributes", typeof(UIStringAttributes));
			dict.Add("textField", typeof(UITextField));
			dict.Add("textTab", typeof(NSTextTab));
			dict.Add("toolbarItems", typeof(ToolbarItems));
			dict.Add("textView", typeof(UITextView));
			dict.Add("timeZone", typeof(NSTimeZone));
			dict.Add("view", typeof(UIView));
			dict.Add("viewController", typeof(UIViewController));
			dict.Add("viewControllerLayoutGuide", typeof(IUILayoutSupport));
			dict.Add("viewControllerPlaceholder", typeof(UIViewController));
			dict.Add("visualEffectView", typeof(UIVisualEffectView));
			dict.Add("window", typeof(UIWindow));

			return dict;
		}

		/// <summary>
		/// Entries are needed only where the XML and CLR names differ beyond letter case, such as
		/// "datePickerMode" and "Mode". For any other name, XmlPropertyToClrProperty already
		/// matches the XML name against property names ignoring case.
		/// </summary>
		static Dictionary<Tuple<Type, string>, string> CreateXmlToClrPropMap()
		{
			var dict = new Dictionary<Tuple<Type, string>, string>();
			
			dict.Add(Tuple.Create(typeof(UISlider), "minimumValueImage"), "MinValueImage");
			dict.Add(Tuple.Create(typeof(UISlider), "maximumValueImage"), "MaxValueImage");
			
			dict.Add(Tuple.Create(typeof(UIDatePicker), "datePickerMode"), "Mode");
			dict.Add(Tuple.Create(typeof(UIActivityIndicatorView), "style"), "ActivityIndicatorViewStyle");
			dict.Add(Tuple.Create(typeof(UIButton), "fontDescription"), "Font");
			dict.Add(Tuple.Create(typeof(UIControl), "contentHorizontalAlignment"), "HorizontalAlignment");
			dict.Add(Tuple.Create(typeof(UIControl), "contentVerticalAlignment"), "VerticalAlignment");
			dict.Add(Tuple.Create(typeof(UILabel), "adjustsFontSizeToFit"), "AdjustsFontSizeToFitWidth");
			dict.Add(Tuple.Create(typeof(UILabel), "numberOfLines"), "Lines");
			dict.Add(Tuple.Create(typeof(UILabel), "fontDescription"), "Font");
			dict.Add(Tuple.Create(typeof(UILabel), "highlightedColor"), "HighlightedTextColor");
			dict.Add(Tuple.Create(typeof(UIPageControl), "numberOfPages"), "Pages");
			dict.Add(Tuple.Create(typeof(UIProgressView), "progressViewStyle"), "Style");
			dict.Add(Tuple.Create(typeof(UISegmentedControl), "segmentControlStyle"), "ControlStyle");
			dict.Add(Tuple.Create(typeof(UISegmentedControl), "selectedSegmentIndex"), "SelectedSegment");
			dict.Add(Tuple.Create(typeof(UITableViewCell), "accessoryType"), "Accessory");
			dict.Add(Tuple.Create(typeof(UITableViewCell), "editingAccessoryType"), "EditingAccessory");
			dict.Add(Tuple.Create(typeof(UITextField), "adjustsFontSizeToFit"), "AdjustsFontSizeToFitWidth");
			dict.Add(Tuple.Create(typeof(UITextField), "fontDescription"), "Font");
			dict.Add(Tuple.Create(typeof(UIView), "autoresizesSubviews"), "AutosizesSubviews");
			dict.Add(Tuple.Create(typeof(UIView), "clipsSubviews"), "ClipsToBounds");
			
			return dict;
		}
		
		/// <summary>
		/// Uses the declaring type, so an inherited property is resolved starting from the class
		/// that defines it.
		/// </summary>
		public static string ClrPropertyToXmlProperty(PropertyInfo property)
		{
			return ClrPropertyToXmlProperty(property.DeclaringType, property.Name);
		}

		/// <summary>
		/// Checks the given type and then each base class in turn. For example, UISlider with
		/// "HorizontalAlignment" has no entry of its own, but UIControl does, so the result is
		/// "contentHorizontalAlignment". If no type in the chain has an entry, the name is
		/// converted by XmlEnumMapper.ToXmlCasing.
		/// </summary>
		public static string ClrPropertyToXmlProperty(Type type, string clrPropertyName)
		{
			while (type != null) {
				string result;
				if (ClrToXmlPropMap.TryGetValue(Tuple.Create(type, clrPropertyName), out result))
					return result;

				type = type.BaseType;
			}
			return XmlEnumMapper.ToXmlCasing(clrPropertyName);
		}

		/// <summary>
		/// Checks the cache first, then searches the type's base chain for a renamed entry, falling
		/// back to the XML name itself. The name is then matched against the requested type's
		/// public properties, ignoring case. For example, UILabel with "numberOfLines" maps to
		/// "Lines", while "textColor" has no entry and matches TextColor directly.
		/// </summary>
		public static PropertyInfo XmlPropertyToClrProperty(Type type, string xmlProperty)
		{
			string result = null;

			PropertyInfo cachedResult;
			if (cachedResults.TryGetValue(Tuple.Create(type, xmlProperty), out cachedResult))
				return cachedResult;
			
			for (var t = type; t != null; t = t.BaseType) {
				if (XmlToClrPropMap.TryGetValue(Tuple.Create(t, xmlProperty), out result)) {
					break;
				}
				result = null;
			}
			if (result == null)
				result = xmlProperty;

			// If several properties differ only in letter case, the first one returned by
			// reflection wins; if none matches, null is returned and cached.
			var property = type.GetProperties().FirstOrDefault(p => p.Name.Equals(result, StringComparison.OrdinalIgnoreCase));
			
			// The cache key uses the requested type, not the base type where a map entry was
			// found.
			cachedResults.Add(Tuple.Create(type, xmlProperty), property);			
			return property;
		}

		/// <summary>
		/// "nil" succeeds with a null type, so callers can tell an explicit nil from an unknown
		/// element, which returns false. When isWatchKit is true, only the WatchKit table is
		/// consulted, so names such as "label" are not found.
		/// </summary>
		public static bool XmlTypeToClrType(string xmlType, out Type type, bool isWatchKit)
		{
			if (xmlType == "nil") {
				type = null;
				return true;
			}
			
			if (isWatchKit)
				return XmlWatchKitToClrTypeMap.TryGetValue(xmlType, out type);
			
			return XmlToClrTypeMap.TryGetValue(xmlType, out type);
		}

		public static object XmlToEnum(Type enumType, string value)
		{
			// With the legacy UI the two status bar styles have to be swapped.
			
			var val = XmlEnumMapper.XmlToEnum(enumType, value);
			
			// Only UIStatusBarStyle values are changed, and only when the legacy UI flag is set.
			// LightContent and BlackOpaque trade places, and other styles pass through unchanged.
			if (NativeExtensions.ApplicationUsesLegacyUI && val is UIStatusBarStyle) {
				if ((UIStatusBarStyle)val == UIStatusBarStyle.LightContent)
					val = UIStatusBarStyle.BlackOpaque;
				else if ((UIStatusBarStyle)val == UIStatusBarStyle.BlackOpaque)
					val = UIStatusBarStyle.LightContent;
			}

			return val;
		}

		/// <summary>
		/// The cast fails if the mapped value is not a T.
		/// </summary>
		public static T XmlToEnum<T>(string value)
		{
			return (T)XmlToEnum(typeof(T), value);
		}

		/// <summary>
		/// No status bar swap is applied in this direction.
		/// </summary>
		public static string EnumToXml(Enum value)
		{
			return XmlEnumMapper.EnumToXml(value);
		}

		/// <summary>
		/// Replace removes every occurrence of the prefix, so "UICTFontTextStyleHeadline" becomes
		/// "Headline". An unknown style, or one not loaded for the running OS version such as
		/// Title1 before iOS 9, is logged and replaced with PreferredBody. A null argument throws
		/// when Replace is called.
		/// </summary>
		public static UIFont FromXmlFontStyle(string xmlFontStyle)
		{
			var xmlValue = xmlFontStyle.Replace("UICTFontTextStyle", "");

			UIFont result = null;
			if (!UIFontStyleMap.TryGetValue(xmlValue, out result)) {
				LoggingService.LogError("Font property 'style' has unsupported value of '{0}'. Ignoring this.", xmlFontStyle);
				result = UIFont.PreferredBody;
			}
			return result;
		}
	}
}
