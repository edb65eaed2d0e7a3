// Stand-in for UIKit's container view controllers (navigation, tab bar, split, page) and the controllers that own one content view.
using System;
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;
using Foundation;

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
		// Loads a container view that holds the bars, laid out for the children.
		internal void LoadContainerView (params UIView [] bars)
		{
			var view = new UILayoutContainerView (this, UIScreen.MainScreen.Bounds);
			view.AddSubviews (bars);
			View = view;
			LayoutContainer ();
		}

		// Once the container view is loaded: puts the shown children's views in it and gives them (and the bars) their frames.
		internal void LayoutContainer ()
		{
			if (IsViewLoaded && View is UILayoutContainerView container)
				LayoutChildren (container, container.Bounds);
		}

		internal virtual void LayoutChildren (UIView container, CGRect bounds)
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

		public virtual bool NavigationBarHidden {
			get { return navigationBarHidden; }
			set {
				navigationBarHidden = value;
				NavigationBar.Hidden = value;
			}
		}

		public virtual bool ToolbarHidden {
			get { return toolbarHidden; }
			set {
				toolbarHidden = value;
				Toolbar.Hidden = value;
			}
		}

		public virtual UIViewController TopViewController {
			get { return ChildList.LastOrDefault (); }
		}

		public virtual void PushViewController (UIViewController viewController, bool animated)
		{
			// The animated flag is ignored and the controller is added at once, whereas UIKit
			// animates the push when the flag is true.
			AddChildViewController (viewController);
		}

		public override void LoadView ()
		{
			LoadContainerView (NavigationBar, Toolbar);
		}

		internal override void ChildViewControllersChanged ()
		{
			LayoutContainer ();
		}

		// Only the top controller's view shows; it fills the container, under the bars.
		internal override void LayoutChildren (UIView container, CGRect bounds)
		{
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

		public override void LoadView ()
		{
			LoadContainerView (TabBar);
		}

		// The tab bar shows one item per child; the first child is selected until another one is.
		internal override void ChildViewControllersChanged ()
		{
			if (selectedViewController == null || !ChildList.Contains (selectedViewController))
				selectedViewController = ChildList.FirstOrDefault ();
			TabBar.SetItems (ChildList.Select (c => c.TabBarItem).ToArray (), false);
			LayoutContainer ();
		}

		internal override void LayoutChildren (UIView container, CGRect bounds)
		{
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
		public virtual UISplitViewControllerDisplayMode PreferredDisplayMode {
			get { return preferredDisplayMode; }
			set {
				preferredDisplayMode = value;
				LayoutContainer ();
			}
		}

		public override void LoadView ()
		{
			LoadContainerView ();
		}

		internal override void ChildViewControllersChanged ()
		{
			LayoutContainer ();
		}

		// The primary (first) controller takes a column on the left unless it is hidden; the secondary (last) fills the rest.
		internal override void LayoutChildren (UIView container, CGRect bounds)
		{
			var children = ChildList;
			// Here the primary column shows beside the secondary whenever there are two or more
			// children and the mode is not PrimaryHidden, at any width, whereas UIKit collapses a
			// split view to one column in a compact horizontal size class.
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
			// The transition style argument is dropped in this stub, whereas UIKit keeps it in the
			// controller's TransitionStyle.
			NavigationOrientation = navigationOrientation;
			SpineLocation = spineLocation;
		}

		protected UIPageViewController (IntPtr handle) : base (handle)
		{
		}

		public virtual UIPageViewControllerNavigationOrientation NavigationOrientation { get; private set; }

		public virtual UIPageViewControllerSpineLocation SpineLocation { get; private set; }

		public virtual UIPageViewControllerDelegate Delegate { get; set; }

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
			LayoutContainer ();
			// The animated flag is ignored and the handler runs before this method returns, always
			// with true, whereas UIKit calls it when the transition ends, after any animation.
			completionHandler?.Invoke (true);
		}

		public override void LoadView ()
		{
			LoadContainerView ();
		}

		// One page fills the view; with the spine in the middle two pages share it.
		internal override void LayoutChildren (UIView container, CGRect bounds)
		{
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
	}

	[Register ("UISearchController", true)]
	public partial class UISearchController : UIViewController {
	}
}
