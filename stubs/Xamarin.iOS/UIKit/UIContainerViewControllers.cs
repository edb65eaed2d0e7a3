// Stand-in for UIKit's container view controllers (navigation, tab bar, split, page) and the controllers that own one content view.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit {
	// The root view of a container controller: its layout places the bars and the shown children's views.
	[Register ("UILayoutContainerView", true)]
	class UILayoutContainerView : UIView {
		readonly UIViewController controller;

		public UILayoutContainerView (UIViewController controller, CGRect frame) : base (frame)
		{
			this.controller = controller;
			AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight;
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			controller.LayoutContainer ();
		}
	}

	public partial class UIViewController {
		// Puts the shown children's views in the container view and gives them (and the bars) their frames.
		internal virtual void LayoutContainer ()
		{
		}

		// Makes the given child views the container's content (below the bars), removing the other children's views.
		internal void ShowChildViews (UIView container, IList<UIViewController> shown, UIView firstBar)
		{
			foreach (var child in ChildList) {
				if (!shown.Contains (child) && child.IsViewLoaded && child.View.Superview == container)
					child.View.RemoveFromSuperview ();
			}
			foreach (var child in shown) {
				var childView = child.View;
				if (childView == null || childView.Superview == container)
					continue;
				if (firstBar != null && firstBar.Superview == container)
					container.InsertSubviewBelow (childView, firstBar);
				else
					container.AddSubview (childView);
			}
		}
	}

	[Register ("UINavigationController", true)]
	public partial class UINavigationController : UIViewController {
		const float BarHeight = 44;

		UINavigationBar navigationBar;
		UIToolbar toolbar;
		bool navigationBarHidden;
		bool toolbarHidden = true;

		public UINavigationController ()
		{
		}

		public UINavigationController (UIViewController rootViewController)
		{
			if (rootViewController != null)
				PushViewController (rootViewController, false);
		}

		protected UINavigationController (IntPtr handle) : base (handle)
		{
		}

		[Export ("navigationBar")]
		public virtual UINavigationBar NavigationBar {
			get {
				if (navigationBar == null) {
					var width = UIScreen.MainScreen.Bounds.Width;
					navigationBar = new UINavigationBar ();
					navigationBar.Frame = new CGRect (0, UIApplication.SharedApplication.StatusBarFrame.Height, width, BarHeight);
				}
				return navigationBar;
			}
		}

		[Export ("toolbar")]
		public virtual UIToolbar Toolbar {
			get {
				if (toolbar == null) {
					var screen = UIScreen.MainScreen.Bounds;
					toolbar = new UIToolbar ();
					toolbar.Frame = new CGRect (0, screen.Height - BarHeight, screen.Width, BarHeight);
					toolbar.Hidden = toolbarHidden;
				}
				return toolbar;
			}
		}

		[Export ("isNavigationBarHidden")]
		public virtual bool NavigationBarHidden {
			get { return navigationBarHidden; }
			set {
				navigationBarHidden = value;
				NavigationBar.Hidden = value;
			}
		}

		[Export ("isToolbarHidden")]
		public virtual bool ToolbarHidden {
			get { return toolbarHidden; }
			set {
				toolbarHidden = value;
				Toolbar.Hidden = value;
			}
		}

		[Export ("viewControllers")]
		public virtual UIViewController [] ViewControllers {
			get { return ChildViewControllers; }
		}

		[Export ("topViewController")]
		public virtual UIViewController TopViewController {
			get { return ChildList.LastOrDefault (); }
		}

		[Export ("pushViewController:animated:")]
		public virtual void PushViewController (UIViewController viewController, bool animated)
		{
			AddChildViewController (viewController);
		}

		public override void LoadView ()
		{
			var view = new UILayoutContainerView (this, UIScreen.MainScreen.Bounds);
			view.AddSubview (NavigationBar);
			view.AddSubview (Toolbar);
			View = view;
			LayoutContainer ();
		}

		internal override void ChildViewControllersChanged ()
		{
			if (IsViewLoaded)
				LayoutContainer ();
		}

		// Only the top controller's view shows; it fills the container, under the bars.
		internal override void LayoutContainer ()
		{
			var container = View as UILayoutContainerView;
			if (container == null)
				return;
			var bounds = container.Bounds;
			var top = TopViewController;
			ShowChildViews (container, top != null ? new [] { top } : new UIViewController [0], NavigationBar);
			if (top != null)
				top.View.Frame = bounds;
			var bar = NavigationBar.Frame;
			NavigationBar.Frame = new CGRect (0, UIApplication.SharedApplication.StatusBarFrame.Height, bounds.Width, bar.Height);
			var tools = Toolbar.Frame;
			Toolbar.Frame = new CGRect (0, bounds.Height - tools.Height, bounds.Width, tools.Height);
		}
	}

	[Register ("UITabBarController", true)]
	public partial class UITabBarController : UIViewController {
		const float BarHeight = 49;

		UITabBar tabBar;
		UIViewController selectedViewController;

		public UITabBarController ()
		{
		}

		protected UITabBarController (IntPtr handle) : base (handle)
		{
		}

		[Export ("tabBar")]
		public virtual UITabBar TabBar {
			get {
				if (tabBar == null) {
					var screen = UIScreen.MainScreen.Bounds;
					tabBar = new UITabBar ();
					tabBar.Frame = new CGRect (0, screen.Height - BarHeight, screen.Width, BarHeight);
				}
				return tabBar;
			}
		}

		[Export ("viewControllers")]
		public virtual UIViewController [] ViewControllers {
			get { return ChildViewControllers; }
			set {
				foreach (var child in ChildViewControllers)
					child.RemoveFromParentViewController ();
				if (value != null)
					foreach (var child in value)
						AddChildViewController (child);
			}
		}

		[Export ("selectedViewController")]
		public virtual UIViewController SelectedViewController {
			get { return selectedViewController; }
			set {
				selectedViewController = value;
				if (IsViewLoaded)
					LayoutContainer ();
			}
		}

		public override void LoadView ()
		{
			var view = new UILayoutContainerView (this, UIScreen.MainScreen.Bounds);
			view.AddSubview (TabBar);
			View = view;
			LayoutContainer ();
		}

		// The tab bar shows one item per child; the first child is selected until another one is.
		internal override void ChildViewControllersChanged ()
		{
			if (selectedViewController == null || !ChildList.Contains (selectedViewController))
				selectedViewController = ChildList.FirstOrDefault ();
			TabBar.SetItems (ChildList.Select (c => c.TabBarItem).ToArray (), false);
			if (IsViewLoaded)
				LayoutContainer ();
		}

		internal override void LayoutContainer ()
		{
			var container = View as UILayoutContainerView;
			if (container == null)
				return;
			var bounds = container.Bounds;
			var selected = selectedViewController;
			ShowChildViews (container, selected != null ? new [] { selected } : new UIViewController [0], TabBar);
			if (selected != null)
				selected.View.Frame = bounds;
			var bar = TabBar.Frame;
			TabBar.Frame = new CGRect (0, bounds.Height - bar.Height, bounds.Width, bar.Height);
		}
	}

	[Register ("UISplitViewController", true)]
	public partial class UISplitViewController : UIViewController {
		const float PrimaryWidth = 320;

		public UISplitViewController ()
		{
		}

		protected UISplitViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("viewControllers")]
		public virtual UIViewController [] ViewControllers {
			get { return ChildViewControllers; }
			set {
				foreach (var child in ChildViewControllers)
					child.RemoveFromParentViewController ();
				if (value != null)
					foreach (var child in value)
						AddChildViewController (child);
			}
		}

		UISplitViewControllerDisplayMode preferredDisplayMode;
		[Export ("preferredDisplayMode")]
		public virtual UISplitViewControllerDisplayMode PreferredDisplayMode {
			get { return preferredDisplayMode; }
			set {
				preferredDisplayMode = value;
				if (IsViewLoaded)
					LayoutContainer ();
			}
		}

		public override void LoadView ()
		{
			View = new UILayoutContainerView (this, UIScreen.MainScreen.Bounds);
			LayoutContainer ();
		}

		internal override void ChildViewControllersChanged ()
		{
			if (IsViewLoaded)
				LayoutContainer ();
		}

		// The primary (first) controller takes a column on the left unless it is hidden; the secondary (last) fills the rest.
		internal override void LayoutContainer ()
		{
			var container = View as UILayoutContainerView;
			if (container == null)
				return;
			var bounds = container.Bounds;
			var children = ChildList;
			var showPrimary = children.Count > 1 && preferredDisplayMode != UISplitViewControllerDisplayMode.PrimaryHidden;
			var shown = new List<UIViewController> ();
			if (showPrimary)
				shown.Add (children [0]);
			if (children.Count > 0)
				shown.Add (children [children.Count - 1]);
			ShowChildViews (container, shown, null);
			if (showPrimary) {
				shown [0].View.Frame = new CGRect (0, 0, PrimaryWidth, bounds.Height);
				shown [1].View.Frame = new CGRect (PrimaryWidth, 0, bounds.Width - PrimaryWidth, bounds.Height);
			} else if (shown.Count > 0) {
				shown [0].View.Frame = bounds;
			}
		}
	}

	[Register ("UIPageViewController", true)]
	public partial class UIPageViewController : UIViewController {
		readonly List<UIViewController> pages = new List<UIViewController> ();

		public UIPageViewController ()
		{
		}

		public UIPageViewController (UIPageViewControllerTransitionStyle style, UIPageViewControllerNavigationOrientation navigationOrientation, UIPageViewControllerSpineLocation spineLocation)
		{
			TransitionStyle = style;
			NavigationOrientation = navigationOrientation;
			SpineLocation = spineLocation;
		}

		protected UIPageViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("transitionStyle")]
		public virtual UIPageViewControllerTransitionStyle TransitionStyle { get; private set; }

		[Export ("navigationOrientation")]
		public virtual UIPageViewControllerNavigationOrientation NavigationOrientation { get; private set; }

		[Export ("spineLocation")]
		public virtual UIPageViewControllerSpineLocation SpineLocation { get; private set; }

		[Export ("delegate")]
		public virtual UIPageViewControllerDelegate Delegate { get; set; }

		[Export ("viewControllers")]
		public virtual UIViewController [] ViewControllers {
			get { return pages.ToArray (); }
		}

		[Export ("setViewControllers:direction:animated:completion:")]
		public virtual void SetViewControllers (UIViewController [] viewControllers, UIPageViewControllerNavigationDirection direction, bool animated, Action<bool> completionHandler)
		{
			foreach (var page in pages)
				if (!viewControllers.Contains (page))
					page.RemoveFromParentViewController ();
			pages.Clear ();
			pages.AddRange (viewControllers);
			foreach (var page in pages)
				if (page.ParentViewController != this)
					AddChildViewController (page);
			if (IsViewLoaded)
				LayoutContainer ();
			completionHandler?.Invoke (true);
		}

		public override void LoadView ()
		{
			View = new UILayoutContainerView (this, UIScreen.MainScreen.Bounds);
			LayoutContainer ();
		}

		// One page fills the view; with the spine in the middle two pages share it.
		internal override void LayoutContainer ()
		{
			var container = View as UILayoutContainerView;
			if (container == null)
				return;
			var bounds = container.Bounds;
			ShowChildViews (container, pages, null);
			if (pages.Count == 0)
				return;
			var horizontal = NavigationOrientation == UIPageViewControllerNavigationOrientation.Horizontal;
			for (int i = 0; i < pages.Count; i++) {
				if (horizontal)
					pages [i].View.Frame = new CGRect (bounds.Width * i / pages.Count, 0, bounds.Width / pages.Count, bounds.Height);
				else
					pages [i].View.Frame = new CGRect (0, bounds.Height * i / pages.Count, bounds.Width, bounds.Height / pages.Count);
			}
		}
	}

	[Register ("UIPageViewControllerDelegate", true)]
	public partial class UIPageViewControllerDelegate : NSObject {
		public UIPageViewControllerDelegate ()
		{
		}

		protected UIPageViewControllerDelegate (IntPtr handle) : base (handle)
		{
		}

		[Export ("pageViewController:spineLocationForInterfaceOrientation:")]
		public virtual UIPageViewControllerSpineLocation GetSpineLocation (UIPageViewController pageViewController, UIInterfaceOrientation orientation)
		{
			return pageViewController.SpineLocation;
		}
	}

	[Register ("UICollectionViewController", true)]
	public partial class UICollectionViewController : UIViewController {
		readonly UICollectionViewLayout layout;

		public UICollectionViewController (UICollectionViewLayout layout)
		{
			this.layout = layout;
		}

		protected UICollectionViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("collectionView")]
		public virtual UICollectionView CollectionView {
			get { return View as UICollectionView; }
			set { View = value; }
		}

		public override void LoadView ()
		{
			View = new UICollectionView (UIScreen.MainScreen.Bounds, layout ?? new UICollectionViewFlowLayout ());
		}
	}

	[Register ("UITableViewController", true)]
	public partial class UITableViewController : UIViewController {
		public UITableViewController ()
		{
		}

		protected UITableViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("tableView")]
		public virtual UITableView TableView {
			get { return View as UITableView; }
			set { View = value; }
		}

		public override void LoadView ()
		{
			View = new UITableView (UIScreen.MainScreen.Bounds, UITableViewStyle.Plain);
		}
	}

	[Register ("UISearchDisplayController", true)]
	public partial class UISearchDisplayController : NSObject {
		public UISearchDisplayController ()
		{
		}

		protected UISearchDisplayController (IntPtr handle) : base (handle)
		{
		}
	}

	[Register ("UISearchController", true)]
	public partial class UISearchController : UIViewController {
		public UISearchController ()
		{
		}

		protected UISearchController (IntPtr handle) : base (handle)
		{
		}
	}
}
