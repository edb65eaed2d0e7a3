/*
 * Model classes for the UIKit elements of a storyboard document: bars and bar items, navigation
 * and tab bar controllers, tables, collection views, segmented controls, pickers and gesture
 * recognizers. Each class reads its own attributes from the XML element, either in
 * OnElementChanged or lazily from Element in a getter. Several keep a nullable override field,
 * filled by a setter or by KeepElementValues, after which the getter stops consulting the element.
 * Keyed children are found with ChildByKey, and the others by type among Children or Subviews.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UIKit;

namespace MonoTouch.Design
{
	/// <summary>
	/// A bar: navigation bar, toolbar or tab bar.
	/// </summary>
	[Serializable]
	public class ProxiedBar : ProxiedView
	{
		/// <summary>
		/// The bar of a navigation or tab bar controller, which lays it out itself.
		/// </summary>
		public bool IsOwnedByController {
			// The NavigationBar, Toolbar and TabBar setters of the controllers below set Parent to
			// the controller, so a bar assigned through them counts as owned.
			get { return Parent is ProxiedViewController; }
		}

		public override bool CanConstrain {
			// A bar owned by a controller is never constrainable; any other bar follows the base
			// rule.
			get { return !IsOwnedByController && base.CanConstrain; }
		}
	}

	[Serializable]
	public class ProxiedNavigationBar : ProxiedBar
	{
	}

	[Serializable]
	public class ProxiedToolbar : ProxiedBar
	{
	}

	[Serializable]
	public class ProxiedTabBar : ProxiedBar
	{
	}

	/// <summary>
	/// A bar item (tab bar item); its custom view is its subview.
	/// </summary>
	[Serializable]
	public class ProxiedBarItem : ProxiedView
	{
		public override bool CanConstrain {
			get { return false; }
		}
	}

	[Serializable]
	public class ProxiedBarButtonItem : ProxiedBarItem
	{
		/// <summary>
		/// Null when the element has no width attribute, which keeps "no width" apart from an
		/// explicit width="0".
		/// </summary>
		public float? Width { get; private set; }

		/// <summary>
		/// A bar button item's frame in the document is only its width.
		/// </summary>
		protected override System.Drawing.RectangleF ReadFrame ()
		{
			var frame = base.ReadFrame ();
			// Only an empty frame is replaced, so a real frame from the document wins. For
			// example, width="30" with no frame yields the rectangle (0, 0, 30, 0).
			if (frame.IsEmpty && Width.HasValue)
				return new System.Drawing.RectangleF (0, 0, Width.Value, 0);
			return frame;
		}

		protected override void OnElementChanged ()
		{
			base.OnElementChanged ();
			// Presence is checked first, because the fallback value 0 would otherwise make a
			// missing width look like width="0".
			Width = Element.Attribute ("width") == null ? (float?) null : Element.AttributeOrDefault ("width", 0f);
		}
	}

	[Serializable]
	public class ProxiedNavigationItem : ProxiedView
	{
		public IEnumerable<ProxiedBarButtonItem> LeftBarButtonItems {
			// A single item is matched by its key leftBarButtonItem, and items inside a list by
			// the container name leftBarButtonItems. Each read builds a new array.
			get { return Children.OfType<ProxiedBarButtonItem> ().Where (i => i.Key == "leftBarButtonItem" || i.ContainerName == "leftBarButtonItems").ToArray (); }
		}

		public IEnumerable<ProxiedBarButtonItem> RightBarButtonItems {
			// Mirrors LeftBarButtonItems, using the key rightBarButtonItem and the container
			// rightBarButtonItems.
			get { return Children.OfType<ProxiedBarButtonItem> ().Where (i => i.Key == "rightBarButtonItem" || i.ContainerName == "rightBarButtonItems").ToArray (); }
		}

		public ProxiedView TitleView {
			get { return ChildByKey<ProxiedView> ("titleView"); }
		}

		/// <summary>
		/// The bar button items are the item's subviews.
		/// </summary>
		protected override bool IsSubview (ProxiedView child)
		{
			// The singly keyed left and right items are added as subviews; items listed under a
			// container are left to the base rule.
			return base.IsSubview (child) || child.Key == "leftBarButtonItem" || child.Key == "rightBarButtonItem";
		}

		public override bool CanConstrain {
			get { return false; }
		}
	}

	[Serializable]
	public class ProxiedNavigationController : ProxiedViewController
	{
		ProxiedNavigationBar navigationBar;
		ProxiedToolbar toolbar;
		/// <summary>
		/// While this is null, NavigationBarHidden reads the element. The setter or
		/// KeepElementValues fills it, and from then on it wins over the document.
		/// </summary>
		bool? navigationBarHidden;

		public ProxiedNavigationBar NavigationBar {
			get { return navigationBar ?? ChildByKey<ProxiedNavigationBar> ("navigationBar"); }
			set {
				navigationBar = value;
				if (value != null)
					value.Parent = this;
			}
		}

		public ProxiedToolbar Toolbar {
			get { return toolbar ?? ChildByKey<ProxiedToolbar> ("toolbar"); }
			set {
				toolbar = value;
				if (value != null)
					value.Parent = this;
			}
		}

		public bool NavigationBarHidden {
			// A missing attribute means the navigation bar is shown.
			get { return navigationBarHidden ?? Element.AttributeOrDefault ("navigationBarHidden", false); }
			set { navigationBarHidden = value; }
		}

		/// <summary>
		/// Hidden by default. OnElementChanged re-reads the attribute with the same default, so a
		/// document without toolbarHidden keeps the toolbar hidden.
		/// </summary>
		public bool ToolbarHidden { get; private set; } = true;

		protected override void OnElementChanged ()
		{
			base.OnElementChanged ();
			ToolbarHidden = Element.AttributeOrDefault ("toolbarHidden", true);
		}

		protected override void KeepElementValues ()
		{
			base.KeepElementValues ();
			// Reading the property before the assignment captures the element's value, or an
			// earlier override, so later reads no longer depend on Element. ToolbarHidden is
			// already stored and needs no copy.
			navigationBarHidden = NavigationBarHidden;
		}
	}

	[Serializable]
	public class ProxiedTabBarController : ProxiedViewController
	{
		ProxiedView tabBar;

		public ProxiedView TabBar {
			get { return tabBar ?? ChildByKey<ProxiedView> ("tabBar"); }
			set {
				tabBar = value;
				if (value != null)
					value.Parent = this;
			}
		}
	}

	[Serializable]
	public class ProxiedPageViewController : ProxiedViewController
	{
	}

	[Serializable]
	public class ProxiedSearchBar : ProxiedView
	{
	}

	[Serializable]
	public class ProxiedTextView : ProxiedView
	{
	}

	/// <summary>
	/// A table view; its subviews are its prototype cells or its static sections.
	/// </summary>
	[Serializable]
	public class ProxiedTableView : ProxiedView
	{
		public bool IsPrototype { get; private set; }

		public ProxiedView TableHeaderView {
			get { return ChildByKey<ProxiedView> ("tableHeaderView"); }
		}

		public ProxiedView TableFooterView {
			get { return ChildByKey<ProxiedView> ("tableFooterView"); }
		}

		protected override void OnElementChanged ()
		{
			base.OnElementChanged ();
			// A table counts as a prototype table unless its dataMode is "static" or it has a
			// sections child. Either one makes it static.
			IsPrototype = Element.AttributeOrDefault ("dataMode") != "static" && Element?.Element ("sections") == null;
		}
	}

	/// <summary>
	/// A static table section; its subviews are its cells.
	/// </summary>
	[Serializable]
	public class ProxiedTableViewSection : ProxiedView
	{
		/// <summary>
		/// The native header and footer views are not serialized and come back null after
		/// deserialization, while the titles are kept.
		/// </summary>
		[NonSerialized]
		UIView proxiedHeaderView;
		[NonSerialized]
		UIView proxiedFooterView;
		string headerTitle;
		string footerTitle;

		public string HeaderTitle {
			get { return headerTitle; }
			set { headerTitle = value; }
		}

		public string FooterTitle {
			get { return footerTitle; }
			set { footerTitle = value; }
		}

		public UIView ProxiedHeaderView {
			get { return proxiedHeaderView; }
			set { proxiedHeaderView = value; }
		}

		public UIView ProxiedFooterView {
			get { return proxiedFooterView; }
			set { proxiedFooterView = value; }
		}

		public override bool CanConstrain {
			get { return false; }
		}

		protected override void OnElementChanged ()
		{
			base.OnElementChanged ();
			// Runs on every element change and overwrites any titles set through the properties.
			headerTitle = Element.AttributeOrDefault ("headerTitle");
			footerTitle = Element.AttributeOrDefault ("footerTitle");
		}
	}

	[Serializable]
	public class ProxiedTableViewCell : ProxiedView
	{
		/// <summary>
		/// The cell's row height, -1 for the table's default.
		/// </summary>
		public float RowHeight { get; private set; } = -1;

		public override bool CanConstrain {
			get { return false; }
		}

		protected override void OnElementChanged ()
		{
			base.OnElementChanged ();
			// Falls back to -1 when the attribute is absent, which means the table's default
			// height.
			RowHeight = Element.AttributeOrDefault ("rowHeight", -1f);
		}
	}

	/// <summary>
	/// A collection view; its subviews are its cells.
	/// </summary>
	[Serializable]
	public class ProxiedCollectionView : ProxiedView
	{
		public ProxiedCollectionViewCell [] Cells {
			// Only subviews of the cell type are counted, not keyed children such as the section
			// header or footer. A new array is built on each read.
			get { return Subviews.OfType<ProxiedCollectionViewCell> ().ToArray (); }
		}

		public ProxiedCollectionReusableView HeaderView {
			get { return ChildByKey<ProxiedCollectionReusableView> ("sectionHeaderView"); }
		}

		public ProxiedCollectionReusableView FooterView {
			get { return ChildByKey<ProxiedCollectionReusableView> ("sectionFooterView"); }
		}

		public ProxiedView BackgroundView {
			get { return ChildByKey<ProxiedView> ("backgroundView"); }
		}
	}

	[Serializable]
	public class ProxiedCollectionViewCell : ProxiedView
	{
		public override bool CanConstrain {
			get { return false; }
		}
	}

	[Serializable]
	public class ProxiedCollectionReusableView : ProxiedView
	{
		public override bool CanConstrain {
			get { return false; }
		}
	}

	/// <summary>
	/// A segmented control; its subviews are its segments.
	/// </summary>
	[Serializable]
	public class ProxiedSegmentedControl : ProxiedView
	{
	}

	/// <summary>
	/// A &lt;segment title="…" image="…"/&gt; of a segmented control.
	/// </summary>
	[Serializable]
	public class Segment : ProxiedView
	{
		public string Title { get; private set; }
		public string Image { get; private set; }

		public override bool CanConstrain {
			get { return false; }
		}

		protected override void OnElementChanged ()
		{
			base.OnElementChanged ();
			Title = Element.AttributeOrDefault ("title");
			Image = Element.AttributeOrDefault ("image");
		}
	}

	[Serializable]
	public class ProxiedActivityIndicatorView : ProxiedView
	{
	}

	[Serializable]
	public class ProxiedButton : ProxiedView
	{
	}

	[Serializable]
	public class ProxiedDatePicker : ProxiedView
	{
		bool? dontUseCurrentDate;

		/// <summary>
		/// The picker shows the document's date (useCurrentDate="NO") rather than the current one.
		/// </summary>
		public bool DontUseCurrentDate {
			// Only the exact value "NO" selects the document's date; a missing value or any other
			// value means the current date.
			get { return dontUseCurrentDate ?? Element.AttributeOrDefault ("useCurrentDate") == "NO"; }
			set { dontUseCurrentDate = value; }
		}

		protected override void KeepElementValues ()
		{
			base.KeepElementValues ();
			// Freezes the current answer into the override field, so later reads ignore the
			// element.
			dontUseCurrentDate = DontUseCurrentDate;
		}
	}

	[Serializable]
	public class ProxiedStackView : ProxiedView
	{
	}

	[Serializable]
	public class ProxiedTapGestureRecognizer : ProxiedUiKitObject
	{
	}

	[Serializable]
	public class ProxiedLongPressGestureRecognizer : ProxiedUiKitObject
	{
	}
}
