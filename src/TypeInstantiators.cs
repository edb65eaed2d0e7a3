/*
 * Factory methods that turn storyboard XML elements, carried in a ParseContext, into live UIKit
 * and Foundation objects for the designer. Each method reads attributes from context.AsXElement,
 * falls back to a default when one is missing, and returns the new object. Container controllers
 * and table views get PlaceholderView content so they show a label before any children are
 * connected. Nested elements such as frames and collection view layouts are parsed recursively
 * through context.Parser.ParseCore with a child ParseContext. Constraints look their items up in
 * context.Cache, so the items they reference must already be cached when CreateConstraint runs.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Foundation;
using UIKit;
using System.Drawing;
using System.Linq;
using CoreLocation;
using CoreGraphics;
using MapKit;
using CoreData;
using ObjCRuntime;

namespace MonoTouch.Design
{

	static class TypeInstantiators
	{
		/// <summary>
		/// Holds a strong managed reference to every delegate created by CreatePageViewController;
		/// the shown code only ever adds to it.
		/// </summary>
		static List<PageViewControllerDelegate> Delegates = new List<PageViewControllerDelegate>();

		public class PageViewControllerDelegate 
			: UIPageViewControllerDelegate
		{
			/// <summary>
			/// Reports the controller's current spine location whatever the orientation, so the
			/// spine stays where it was configured.
			/// </summary>
			public override UIPageViewControllerSpineLocation GetSpineLocation (UIPageViewController pageViewController, UIInterfaceOrientation orientation)
			{
				return pageViewController.SpineLocation;
			}
		}
		/// <summary>
		/// A blur effect is used only when a blurEffect child exists and has a non-empty style;
		/// otherwise the view has no effect.
		/// </summary>
		public static UIVisualEffectView CreateVisualEffectView  (ParseContext context) 
		{
			var blurEffect = context.AsXElement.Element ("blurEffect");
			if (blurEffect != null) {

				var style = blurEffect.AttributeOrDefault ("style", (String)null);
				if (!string.IsNullOrEmpty (style)) {

					var effect = UIBlurEffect.FromStyle (XmlEnumMapper.XmlToEnum<UIBlurEffectStyle> (style));
					return new UIVisualEffectView (effect);
				}
			}

			return new UIVisualEffectView ();
		}
		public static UINavigationController CreateNavigationController (ParseContext context) 
		{
			return new UINavigationController (new UIViewController {
				View = new PlaceholderView (
					"Navigation Controller",
					"Ctrl+drag from here to set root view controller.",
					PlaceholderStyle.ViewController)
			});
		}
		/// <summary>
		/// Each of the three attributes is optional: a missing transition style or navigation
		/// orientation uses the enum's zero value, and a missing spine location uses Min.
		/// </summary>
		public static UIPageViewController CreatePageViewController (ParseContext context) 
		{
			UIPageViewControllerTransitionStyle transitionStyle = default(UIPageViewControllerTransitionStyle);
			if (context.AsXElement.Attribute ("transitionStyle") != null) {
				transitionStyle = ServerTypeSystem.XmlToEnum<UIPageViewControllerTransitionStyle> (context.AsXElement.AttributeOrDefault ("transitionStyle", (String)null));
			}

			UIPageViewControllerNavigationOrientation navigationOrientation = default(UIPageViewControllerNavigationOrientation);
			if (context.AsXElement.Attribute ("navigationOrientation") != null) {
				navigationOrientation = ServerTypeSystem.XmlToEnum<UIPageViewControllerNavigationOrientation> (context.AsXElement.AttributeOrDefault ("navigationOrientation", (String)null));
			}

			var spineLocation = UIPageViewControllerSpineLocation.Min;
			if (context.AsXElement.Attribute ("spineLocation") != null) {
				spineLocation = ServerTypeSystem.XmlToEnum<UIPageViewControllerSpineLocation> (context.AsXElement.AttributeOrDefault ("spineLocation", (String)null));
			}

			var pageViewController = new UIPageViewController (transitionStyle, navigationOrientation, spineLocation);

			// The count comes from the spine the constructed controller reports: Mid shows two
			// pages side by side and gets two placeholders, any other spine gets one.
			var pageViewControllerCount = pageViewController.SpineLocation == UIPageViewControllerSpineLocation.Mid ? 2 : 1;
			var pageViewControllers = new UIViewController[pageViewControllerCount];
			for (int i = 0; i < pageViewControllers.Length; i++) {
		
				pageViewControllers [i] = new UIViewController {
					View = new PlaceholderView (
						"Page View Controller",
						PlaceholderStyle.ViewController)
				};
			}

			// The number of controllers passed must match what the spine location expects, which
			// is why the array was sized from SpineLocation.
			pageViewController.SetViewControllers (pageViewControllers, UIPageViewControllerNavigationDirection.Forward, false, null);



			// The delegate is assigned and also added to the static Delegates list, which keeps
			// its own reference to it.
			var pageControllerDel = new PageViewControllerDelegate ();
			pageViewController.Delegate = pageControllerDel;
			Delegates.Add (pageControllerDel);



			// Reading View makes the controller load its view before it is returned; GC.KeepAlive
			// only consumes the value.
			GC.KeepAlive (pageViewController.View);
				
			return pageViewController;
		}

		public static UISplitViewController CreateSplitViewController (ParseContext context) 
		{
			// Master and detail both start as identical placeholder controllers.
			var splitViewController = new UISplitViewController {
				ViewControllers = new UIViewController[] {
					new PlaceholderViewController (
						"Split View Controller",
						"Ctrl+drag from here to set master/detail.",
						PlaceholderStyle.ViewController),
					new PlaceholderViewController (
						"Split View Controller",
						"Ctrl+drag from here to set master/detail.",
						PlaceholderStyle.ViewController)
				}
			};

			// PreferredDisplayMode is only available from iOS 8 on, so it is set only when the
			// parser reports at least that version.
			if (ServerParser.AtLeastiOS8) {
				splitViewController.PreferredDisplayMode = UISplitViewControllerDisplayMode.PrimaryHidden;
			}

			return splitViewController;
		}

		public static UITabBarController CreateTabBarController (ParseContext context) 
		{
			var placeHolderView =  new PlaceholderView (
				"Tab Bar Controller",
				"Ctrl+drag from here to add a tab.",
				PlaceholderStyle.ViewController);
			var tabBarController = new UITabBarController ();
			// Inserting the placeholder below the TabBar keeps the tab bar drawn on top of it.
			tabBarController.View.InsertSubviewBelow (
				placeHolderView, tabBarController.TabBar);

			return tabBarController;
		}
		public static UICollectionViewController CreateCollectionViewController  (ParseContext context) 
		{
			// The layout is read from the collectionViewLayout inside the "view" child; if either
			// element is missing, a default flow layout is used.
			var viewElement = context.AsXElement.ElementByKey ("view");

			var collectionViewLayout = viewElement == null ? null : viewElement.ElementByKey ("collectionViewLayout");
			UICollectionViewLayout layout = collectionViewLayout == null ? new UICollectionViewFlowLayout () : (UICollectionViewLayout)context.Parser.ParseCore (new ParseContext (context, collectionViewLayout));

			return new UICollectionViewController (layout);
		}

		public static UICollectionView CreateCollectionView  (ParseContext context) 
		{
			var frameElement = context.AsXElement.ElementByKey ("frame");
			var collectionViewLayout = context.AsXElement.ElementByKey ("collectionViewLayout");

			// A missing frame gives RectangleF.Empty, and a missing layout gives a default flow
			// layout; both are otherwise parsed recursively with a child context.
			RectangleF frame = frameElement == null ? RectangleF.Empty : (RectangleF)context.Parser.ParseCore (new ParseContext (context, frameElement));
			UICollectionViewLayout layout = collectionViewLayout == null ? new UICollectionViewFlowLayout () : (UICollectionViewLayout)context.Parser.ParseCore (new ParseContext (context, collectionViewLayout));

			var collectionView = new UICollectionView (frame, layout) {
				DataSource = new DesignCollectionViewSource (context)
			};
			// The flow-layout delegate is attached only when the layout is a
			// UICollectionViewFlowLayout or a subclass of it; other layouts get no delegate.
			if (layout is UICollectionViewFlowLayout) {
				collectionView.WeakDelegate = new DesignCollectionViewDelegateFlowLayout (context);
			}

			return collectionView;
		}

		public static UICollectionViewFlowLayout CreateCollectionViewFlowLayout  (ParseContext context) 
		{
			var layout = new UICollectionViewFlowLayout ();
			// Each missing size falls back to a zero SizeF.
			layout.HeaderReferenceSize = context.AsXElement.GetSize ("headerReferenceSize") ?? new SizeF ();
			layout.FooterReferenceSize = context.AsXElement.GetSize ("footerReferenceSize") ?? new SizeF ();
			layout.ItemSize = context.AsXElement.GetSize ("itemSize") ?? new SizeF ();

			// A missing sectionInset is replaced by an empty element, so each edge below falls
			// back to 0.
			var sectionInset = context.AsXElement.ElementByKey ("sectionInset") ?? new XElement ("inset");

			// UIEdgeInsets takes top, left, bottom, right, so minY, minX, maxY, maxX map to those
			// edges; for example minY=8 and maxX=4 give insets (8, 0, 0, 4).
			layout.SectionInset = new UIEdgeInsets (
				sectionInset.AttributeOrDefault ("minY", 0f),
				sectionInset.AttributeOrDefault ("minX", 0f),
				sectionInset.AttributeOrDefault ("maxY", 0f),
				sectionInset.AttributeOrDefault ("maxX", 0f)
			);

			layout.MinimumInteritemSpacing = context.AsXElement.AttributeOrDefault ("minimumInteritemSpacing", 0f);
			layout.MinimumLineSpacing = context.AsXElement.AttributeOrDefault ("minimumLineSpacing", 0f);
			layout.ScrollDirection = ServerTypeSystem.XmlToEnum <UICollectionViewScrollDirection> (context.AsXElement
				.AttributeOrDefault ("scrollDirection", "vertical"));
			return layout;
		}
		public static UIBarButtonItem CreateBarButtonItem (ParseContext context) 
		{
			var systemItem = context.AsXElement.Attribute ("systemItem");
			// With a systemItem, flexible and fixed spaces get a designer custom view and every
			// other kind keeps CustomView null; without one, a plain item is returned.
			if (systemItem != null) {
				UIView customView = null;

				var type = ServerTypeSystem.XmlToEnum <UIBarButtonSystemItem> (systemItem.Value);
				if (type == UIBarButtonSystemItem.FlexibleSpace) {
					customView = new FlexibleSpaceView ();
				}

				if (type == UIBarButtonSystemItem.FixedSpace) {
					customView = new FixedSpaceView ();
				}

				return new UIBarButtonItem (type) {
					CustomView = customView
				};
			}
		
			return new UIBarButtonItem ();
		}
		public static UITableViewCell CreateTableViewCell (ParseContext context) 
		{
			var element = context.AsXElement;

			var styleAttribute = element.Attribute ("style");
			// The style is nullable so a missing attribute can be told apart from any parsed enum
			// value.
			var style = styleAttribute == null ? null as UITableViewCellStyle? : ServerTypeSystem.XmlToEnum<UITableViewCellStyle> (styleAttribute.Value);

			if (style != null) {
				// With a style, the style constructor is used; without one, the native helper
				// creates the cell with an empty frame. Both paths pass the reuseIdentifier, or
				// null if it is absent.
				return new UITableViewCell (style.Value, element.AttributeOrDefault ("reuseIdentifier", (String)null));
			}

			return NativeExtensions.UITableViewCellWithFrameReuseIdentifier (RectangleF.Empty, element.AttributeOrDefault ("reuseIdentifier", (String)null));
		}

		public static UITableView CreateTableView  (ParseContext context) 
		{
			var element = context.AsXElement;

			UITableView tableView;

			var styleAttribute = element.Attribute ("style");
			// Without a style attribute the default constructor is used; otherwise the parsed
			// style is applied with an empty frame.
			if (styleAttribute == null) {
				tableView = new UITableView ();
			} else {
				tableView = new UITableView (RectangleF.Empty, ServerTypeSystem.XmlToEnum <UITableViewStyle> (styleAttribute.Value));
			}
			var dataModeAttribute = element.Attribute ("dataMode");
			// The footer placeholder's subtitle follows dataMode: "prototypes" and "static" each
			// get their own text, and any other or missing value gets no subtitle.
			if (dataModeAttribute != null && dataModeAttribute.Value == "prototypes") {
				tableView.TableFooterView = new PlaceholderView (
					"Table View",
					"Prototype Content",
					PlaceholderStyle.TableView);
			} else if (dataModeAttribute != null && dataModeAttribute.Value == "static") {
				tableView.TableFooterView = new PlaceholderView (
					"Table View",
					"Static Content",
					PlaceholderStyle.TableView);
			} else {
				tableView.TableFooterView = new PlaceholderView (
					"Table View",
					PlaceholderStyle.TableView);
			}
			return tableView;
		}

		public static UIActivityIndicatorView CreateActivityView (ParseContext context) 
		{
			// HidesWhenStopped is off so the indicator stays visible even though it is never
			// started.
			return new UIActivityIndicatorView {
				HidesWhenStopped = false,
				Hidden = false
			};
		}

		public static UITextField CreateTextField (ParseContext context) 
		{
			return new UITextField {
				AutocapitalizationType = UITextAutocapitalizationType.None,
				AdjustsFontSizeToFitWidth = true
			};
		}

		public static UILabel CreateLabel (ParseContext context) 
		{
			return new UILabel {
				BackgroundColor = UIColor.Clear
			};
		}

		public static UIImageView CreateImageView  (ParseContext context) 
		{
			return new DesignerImageView ();
		}

		public static UIScrollView CreateScrollView (ParseContext context) 
		{
			return new DesignerScrollView ();
		}

		public static UISlider CreateSlider  (ParseContext context) 
		{
			var element = context.AsXElement;

			// Each of value, minValue and maxValue is applied only when present; otherwise the
			// slider keeps its own default.
			var slider = new UISlider ();

			var valueAttribute = element.AttributeOrDefault ("value", (String)null);
			var minValueAttribute = element.AttributeOrDefault ("minValue", (String)null);
			var maxValueAttribute = element.AttributeOrDefault ("maxValue", (String)null);

			// The range is set before the value because UISlider clamps Value into the current
			// range; for example, with maxValue=10 and value=5, setting the value first against
			// the default maximum of 1 would clamp it to 1.
			if (maxValueAttribute != null) {
				slider.MaxValue = maxValueAttribute.ToDesignerFloat ();
			}

			if (minValueAttribute != null) {
				slider.MinValue = minValueAttribute.ToDesignerFloat ();
			}


			if (valueAttribute != null) {
				slider.Value = valueAttribute.ToDesignerFloat ();
			}

			return slider;
		}
		public static UIButton CreateButton (ParseContext context) 
		{
			var element = context.AsXElement;

			var buttonType = element.Attribute ("buttonType");
			// A buttonType attribute selects the matching system button type; without one, a plain
			// UIButton is returned.
			if (buttonType != null) {
				return UIButton.FromType (ServerTypeSystem.XmlToEnum <UIButtonType> (buttonType.Value));
			}

			return new UIButton ();
		}
		public static UITabBarItem CreateTabBarItem (ParseContext context) 
		{
			var element = context.AsXElement;

			var systemItem = element.Attribute ("systemItem");
			if (systemItem != null) {
				// System tab items are created with tag 0; without a systemItem, a plain item is
				// returned.
				return new UITabBarItem (ServerTypeSystem.XmlToEnum <UITabBarSystemItem> (systemItem.Value), 0);
			}

			return new UITabBarItem ();
		}
		public static NSTextTab CreateTextTab  (ParseContext context) 
		{
			// The alignment is passed to the mapper as read, even when the attribute is missing,
			// while location defaults to 0; the tab gets an empty options dictionary.
			var textAlignment = XmlEnumMapper.XmlToEnum <UITextAlignment> (context.AsXElement
				.AttributeOrDefault ("alignment", (String)null));

			var location = context.AsXElement
				.AttributeOrDefault ("location", 0f);

			return new NSTextTab (textAlignment, location, new NSDictionary ());
		}

		/// <summary>
		/// Sample data so the picker shows rows in the designer: one component whose rows are the
		/// five fixed strings, with each row's title taken by index.
		/// </summary>
		class DefaultPickerViewModel : UIPickerViewModel 
		{
			static readonly string[] defaultValues = new[] { "Cambridge", "Boston", "Dublin", "San Francisco", "Belfort" };

			public override nint GetComponentCount (UIPickerView picker)
			{
				return 1;
			}

			public override nint GetRowsInComponent (UIPickerView picker, nint component)
			{
				return defaultValues.Length;
			}

			public override string GetTitle (UIPickerView picker, nint row, nint component)
			{
				return defaultValues [(long)row];
			}
		}

		public static UIPickerView CreatePickerView  (ParseContext context) 
		{
			var pickerView = new UIPickerView {
				Model = new DefaultPickerViewModel (),
				ShowSelectionIndicator = context.AsXElement.Attribute ("showsSelectionIndicator") != null
			};

			// Row 2 of component 0 is the middle of the five sample rows, selected without
			// animation.
			pickerView.Select (2, 0, false);
			return pickerView;
		}
		public static UIPageControl CreatePageControl  (ParseContext context) 
		{
			var element = context.AsXElement;
			// A missing currentPage gives 0, and a missing numberOfPages gives 3.
			return new UIPageControl {
				CurrentPage = element.AttributeOrDefault ("currentPage", 0),
				Pages = element.AttributeOrDefault ("numberOfPages", 3)
			};
		}

		public static UIView CreateView (ParseContext context)
		{
			// Only elements named "containerView" get a placeholder; every other view element
			// becomes a plain UIView.
			if (context.LocalName == "containerView") {
				return new PlaceholderView ("Container View", PlaceholderStyle.CenterView);
			}
			// default view
			return new UIView ();
		}

		public static UIEdgeInsets CreateEdgeInset (ParseContext context)
		{
			// The attributes map to edges in the same top, left, bottom, right order as a flow
			// layout's section inset, each defaulting to 0.
			return new UIEdgeInsets (
				context.AsXElement.AttributeOrDefault ("minY", 0f),
				context.AsXElement.AttributeOrDefault ("minX", 0f),
				context.AsXElement.AttributeOrDefault ("maxY", 0f),
				context.AsXElement.AttributeOrDefault ("maxX", 0f));
		}

		public static NSData CreateMutableData (ParseContext context) 
		{
			return CreateMutableData (context.AsXElement);
		}
		/// <summary>
		/// Builds NSData from the element's text content; CreateTimeZone also uses this overload
		/// with a child element.
		/// </summary>
		static NSData CreateMutableData (XElement element) 
		{
			return NSData.FromString (element.Value);
		}

		public static NSDate CreateDate (ParseContext context)
		{
			var e = context.AsXElement;
			// The attribute is required: if it is missing, at is null and reading at.Value throws.
			var at = e.Attribute ("timeIntervalSinceReferenceDate");
			// Parsing with the invariant culture makes the decimal point independent of the device
			// locale.
			double value = double.Parse (at.Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
			return NSDate.FromTimeIntervalSinceReferenceDate (value);
		}
		public static NSLocale CreateLocale (ParseContext context) 
		{
			var element = context.AsXElement;
			// The localeIdentifier attribute is required, since its Value is read without a null
			// check.
			var locId = element.Attribute ("localeIdentifier");

			return new NSLocale (locId.Value);
		}

		public static NSTimeZone CreateTimeZone (ParseContext context) 
		{
			var element = context.AsXElement;
			// The first child element supplies the time zone data; First() throws if the element
			// has no children, and a missing name attribute fails on .Value.
			var xData = element.Elements ().First ();
			var nameAttrib = element.Attribute ("name");
			var nsData = CreateMutableData (xData);

			return new NSTimeZone (nameAttrib.Value, nsData);
		}



		public static IUILayoutSupport CreateLayoutGuide (ParseContext context) 
		{
			// The owning controller is found in one of two ways: from a Scene's view controller,
			// or from a ProxiedViewController that holds the LayoutGuides parent. Any other parent
			// throws NotSupportedException.
			UIViewController parentViewController;
			if (context.ParentModel is Scene) {
				var scene = (Scene)context.ParentModel;
				parentViewController = (UIViewController)((ProxiedUiKitObject)scene.ViewController).ProxiedObject;
			} else if (context.ParentModel is LayoutGuides && context.ParentModel.Parent is ProxiedViewController) {
				parentViewController = (UIViewController)((ProxiedViewController)context.ParentModel.Parent).ProxiedObject;
			} else {
				throw new NotSupportedException ();
			}

			// The type attribute, or null if absent, selects which layout guide the controller
			// creates.
			return parentViewController.CreateLayoutGuide (context.AsXElement.AttributeOrDefault ("type", (String)null));
		}

		public static NSLayoutConstraint CreateConstraint (ParseContext context) 
		{
			var element = context.AsXElement;
			// Storyboard may be null, in which case the size class is null too; the constant below
			// is looked up with this size class.
			var sizeClass = context.Storyboard?.CurrentSizeClass;

			string firstItemId = element.AttributeOrDefault ("firstItem", (String)null);

			string secondItemId = element.AttributeOrDefault ("secondItem", "");

			float constant = element.AttributeOrDefault ("constant", sizeClass, "0").ToDesignerFloat ();
			// Missing values fall back to multiplier 1, NoAttribute for both attributes, an Equal
			// relation and priority 1000.
			float multiplier = element.AttributeOrDefault ("multiplier", "1").ToDesignerFloat ();

			NSLayoutAttribute attribute = element.AttributeOrDefault ("firstAttribute", "NoAttribute").ToDesignerEnum<NSLayoutAttribute> ();
			NSLayoutAttribute toAttribute = element.AttributeOrDefault ("secondAttribute", "NoAttribute").ToDesignerEnum<NSLayoutAttribute> ();

			NSLayoutRelation relation = element.AttributeOrDefault ("relation", "Equal").ToDesignerEnum<NSLayoutRelation> ();

			float priority = element.AttributeOrDefault ("priority", "1000").ToDesignerFloat ();

			// A constraint without firstItem applies to the element two levels up, such as a view
			// whose constraints child holds this element, so that element's id is used.
			if (firstItemId == null) {
				if (element.Parent != null && element.Parent.Parent != null) {
					firstItemId = (string)element.Parent.Parent.Attribute ("id");
				}
			}

			object firstItem;
			// Both items are looked up in the cache of already-created objects; any id that is not
			// found leaves its item null.
			context.Cache.TryGetValue (firstItemId, out firstItem);
			object secondItem;
			context.Cache.TryGetValue (secondItemId, out secondItem);

			// Null is returned when the first item was not found or either item is a layout guide,
			// so callers must handle a missing constraint.
			if (firstItem == null || firstItem is IUILayoutSupport || secondItem is IUILayoutSupport) {
				return null;
			}

			// A null secondItem gives a constraint on the first item alone, such as a fixed width
			// set by the constant.
			var constraint = NSLayoutConstraint.Create ((INativeObject)firstItem, attribute, relation, (INativeObject)secondItem, toAttribute, multiplier, constant);
			constraint.Priority = priority;

			return constraint;
		}
	}
}
