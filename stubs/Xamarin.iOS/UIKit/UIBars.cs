// Stand-in for the iOS SDK: toolbars, navigation bars, tab bars and their items. A bar shows each item through a view
// that is one of its last subviews, laid out from the left as on iOS.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace UIKit {
	// The view that shows a bar item that has no custom view: its title or image (text and images are not drawn here).
	[Register ("UIBarItemView", true)]
	class UIBarItemView : UIView {
		readonly UIBarItem item;

		public UIBarItemView (UIBarItem item)
		{
			this.item = item;
		}

		// Room for the title in the 17-point system font, or for the image, with 8 points either side.
		public nfloat PreferredWidth {
			get {
				double width = 0;
				if (item.Image != null)
					width = Math.Max (width, (double) item.Image.Size.Width);
				if (!string.IsNullOrEmpty (item.Title))
					width = Math.Max (width, (double) new NSString (item.Title).StringSize (UIFont.SystemFontOfSize (17)).Width);
				return (nfloat) (width + 16);
			}
		}
	}

	[Register ("UIBarItem", true)]
	public partial class UIBarItem : NSObject {
		string title;
		UIImage image;

		[Export ("title")]
		public virtual string Title {
			get { return title; }
			set {
				title = value;
				ItemChanged ();
			}
		}

		[Export ("image")]
		public virtual UIImage Image {
			get { return image; }
			set {
				image = value;
				ItemChanged ();
			}
		}

		// The bar this item is shown in, if any.
		internal UIView Bar { get; set; }

		internal UIBarItemView ItemView { get; set; }

		// The view that shows the item in its bar.
		[Export ("view")]
		internal virtual UIView View => ItemView ?? (ItemView = new UIBarItemView (this));

		void ItemChanged ()
		{
			Bar?.SetNeedsLayout ();
		}
	}

	[Register ("UIBarButtonItem", true)]
	public partial class UIBarButtonItem : UIBarItem {
		UIView customView;

		public UIBarButtonItem ()
		{
		}

		public UIBarButtonItem (UIBarButtonSystemItem systemItem)
		{
		}

		[Export ("width")]
		public virtual nfloat Width { get; set; }

		[Export ("customView")]
		public virtual UIView CustomView {
			get { return customView; }
			set {
				customView = value;
				Bar?.SetNeedsLayout ();
			}
		}

		// The view that shows the item: its custom view, or else a view of its own.
		internal override UIView View => customView ?? base.View;

		internal nfloat PreferredWidth {
			get {
				if (Width > 0)
					return Width;
				if (customView != null)
					return customView.Frame.Width;
				return ((UIBarItemView) View).PreferredWidth;
			}
		}
	}

	[Register ("UITabBarItem", true)]
	public partial class UITabBarItem : UIBarItem {
		public UITabBarItem ()
		{
		}

		public UITabBarItem (UITabBarSystemItem systemItem, nint tag)
		{
		}
	}

	[Register ("UINavigationItem", true)]
	public partial class UINavigationItem : NSObject {
		UIView titleView;
		UIBarItemView titleLabelView;
		// The title, as the item that the title label shows.
		readonly UIBarItem titleItem = new UIBarItem ();
		UIBarButtonItem [] leftItems = new UIBarButtonItem [0];
		UIBarButtonItem [] rightItems = new UIBarButtonItem [0];

		// The navigation bar that shows this item, if any.
		internal UINavigationBar NavigationBar { get; set; }

		void Changed ()
		{
			NavigationBar?.ItemsChanged ();
		}

		public virtual string Title {
			get { return titleItem.Title; }
			set {
				titleItem.Title = value;
				Changed ();
			}
		}

		[Export ("titleView")]
		public virtual UIView TitleView {
			get { return titleView; }
			set {
				titleView = value;
				Changed ();
			}
		}

		// The view that shows the title: the title view, or else a title label of its own.
		[Export ("_titleView")]
		internal UIView ShownTitleView {
			get {
				if (titleView != null)
					return titleView;
				if (titleLabelView == null)
					titleLabelView = new UIBarItemView (titleItem);
				return titleLabelView;
			}
		}

		[Export ("leftBarButtonItems")]
		public virtual UIBarButtonItem [] LeftBarButtonItems {
			get { return leftItems; }
			set { SetLeftBarButtonItems (value, false); }
		}

		[Export ("rightBarButtonItems")]
		public virtual UIBarButtonItem [] RightBarButtonItems {
			get { return rightItems; }
			set { SetRightBarButtonItems (value, false); }
		}

		[Export ("setLeftBarButtonItems:animated:")]
		public virtual void SetLeftBarButtonItems (UIBarButtonItem [] items, bool animated)
		{
			leftItems = items ?? new UIBarButtonItem [0];
			Changed ();
		}

		[Export ("setRightBarButtonItems:animated:")]
		public virtual void SetRightBarButtonItems (UIBarButtonItem [] items, bool animated)
		{
			rightItems = items ?? new UIBarButtonItem [0];
			Changed ();
		}
	}

	[Register ("UIToolbar", true)]
	public partial class UIToolbar : UIView {
		UIBarButtonItem [] items;
		readonly List<UIView> itemViews = new List<UIView> ();

		public UIToolbar ()
		{
		}

		protected UIToolbar (IntPtr handle) : base (handle)
		{
		}

		[Export ("items")]
		public virtual UIBarButtonItem [] Items {
			get { return items; }
			set { SetItems (value, false); }
		}

		[Export ("setItems:animated:")]
		public virtual void SetItems (UIBarButtonItem [] items, bool animated)
		{
			MoveItems (this, this.items, items);
			this.items = items;
			ShowItemViews (this, itemViews, items);
			LayoutItems ();
		}

		// Makes bar the bar of items, in place of the items it showed so far.
		internal static void MoveItems (UIView bar, UIBarItem [] shown, UIBarItem [] items)
		{
			if (shown != null)
				foreach (var item in shown)
					if (item.Bar == bar)
						item.Bar = null;
			if (items != null)
				foreach (var item in items)
					item.Bar = bar;
		}

		// The item views follow the bar's other subviews, in the order of the items.
		internal static void ShowItemViews (UIView bar, List<UIView> shown, UIBarItem [] items)
		{
			var views = new List<UIView> ();
			if (items != null)
				foreach (var item in items)
					views.Add (item.View);
			ShowBarItemViews (bar, shown, views);
		}

		// Makes views (in order) the last subviews of bar, in place of the item views shown so far; nothing moves
		// when they are shown already.
		internal static void ShowBarItemViews (UIView bar, List<UIView> shown, List<UIView> views)
		{
			var subviews = bar.Subviews;
			bool current = subviews.Length >= views.Count;
			for (int i = 0; current && i < views.Count; i++)
				current = subviews [subviews.Length - views.Count + i] == views [i];
			if (current && shown.Count == views.Count)
				return;
			foreach (var view in shown)
				if (view.Superview == bar)
					view.RemoveFromSuperview ();
			shown.Clear ();
			shown.AddRange (views);
			foreach (var view in views)
				bar.AddSubview (view);
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			ShowItemViews (this, itemViews, items);
			LayoutItems ();
		}

		// Items go left to right, 4 points apart, each as tall as the bar.
		void LayoutItems ()
		{
			if (items == null)
				return;
			nfloat x = 0;
			foreach (var item in items) {
				var width = item.PreferredWidth;
				item.View.Frame = new CGRect (x + 4, 0, width, Bounds.Height);
				x += 4 + width;
			}
		}

		[Export ("_frameOfBarButtonItem:")]
		internal CGRect FrameOfBarButtonItem (UIBarButtonItem item)
		{
			return item.View.Frame;
		}
	}

	[Register ("UINavigationBar", true)]
	public partial class UINavigationBar : UIView {
		readonly List<UINavigationItem> items = new List<UINavigationItem> ();
		readonly List<UIView> itemViews = new List<UIView> ();

		public UINavigationBar ()
		{
		}

		protected UINavigationBar (IntPtr handle) : base (handle)
		{
		}

		[Export ("titleTextAttributes")]
		public virtual UIStringAttributes TitleTextAttributes { get; set; }

		[Export ("topItem")]
		public virtual UINavigationItem TopItem {
			get { return items.Count > 0 ? items [items.Count - 1] : null; }
		}

		[Export ("setItems:animated:")]
		public virtual void SetItems (UINavigationItem [] items, bool animated)
		{
			foreach (var item in this.items)
				if (item.NavigationBar == this)
					item.NavigationBar = null;
			this.items.Clear ();
			if (items != null) {
				this.items.AddRange (items);
				foreach (var item in items)
					item.NavigationBar = this;
			}
			ItemsChanged ();
		}

		internal void ItemsChanged ()
		{
			ShowItemViews ();
			LayoutItems ();
		}

		// The top item's left items, title view and right items are the bar's last subviews.
		void ShowItemViews ()
		{
			var views = new List<UIView> ();
			var top = TopItem;
			if (top != null) {
				foreach (var item in top.LeftBarButtonItems)
					views.Add (item.View);
				views.Add (top.ShownTitleView);
				foreach (var item in top.RightBarButtonItems)
					views.Add (item.View);
			}
			UIToolbar.ShowBarItemViews (this, itemViews, views);
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			ItemsChanged ();
		}

		// Left items from the left edge and right items from the right edge, 8 points in and apart; the title
		// view centred in the bar, keeping its width when it is a custom title view.
		void LayoutItems ()
		{
			var top = TopItem;
			if (top == null)
				return;
			var bounds = Bounds;
			nfloat x = 8;
			foreach (var item in top.LeftBarButtonItems) {
				var width = item.PreferredWidth;
				item.View.Frame = new CGRect (x, 0, width, bounds.Height);
				x += width + 8;
			}
			nfloat right = bounds.Width - 8;
			var rightItems = top.RightBarButtonItems;
			for (int i = rightItems.Length - 1; i >= 0; i--) {
				var width = rightItems [i].PreferredWidth;
				right -= width;
				rightItems [i].View.Frame = new CGRect (right, 0, width, bounds.Height);
				right -= 8;
			}
			var titleView = top.ShownTitleView;
			var titleWidth = top.TitleView != null ? titleView.Frame.Width : ((UIBarItemView) titleView).PreferredWidth;
			var titleHeight = top.TitleView != null ? titleView.Frame.Height : bounds.Height;
			titleView.Frame = new CGRect ((bounds.Width - titleWidth) / 2, (bounds.Height - titleHeight) / 2, titleWidth, titleHeight);
		}
	}

	[Register ("UITabBar", true)]
	public partial class UITabBar : UIView {
		UITabBarItem [] items;
		readonly List<UIView> itemViews = new List<UIView> ();

		public UITabBar ()
		{
		}

		protected UITabBar (IntPtr handle) : base (handle)
		{
		}

		[Export ("setItems:animated:")]
		public virtual void SetItems (UITabBarItem [] items, bool animated)
		{
			UIToolbar.MoveItems (this, this.items, items);
			this.items = items;
			UIToolbar.ShowItemViews (this, itemViews, items);
			LayoutItems ();
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			UIToolbar.ShowItemViews (this, itemViews, items);
			LayoutItems ();
		}

		// The items share the bar's width equally.
		void LayoutItems ()
		{
			if (items == null || items.Length == 0)
				return;
			var bounds = Bounds;
			var width = bounds.Width / items.Length;
			for (int i = 0; i < items.Length; i++)
				items [i].View.Frame = new CGRect (width * i, 0, width, bounds.Height);
		}
	}
}
