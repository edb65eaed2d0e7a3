// Stand-in for UIKit's UIViewController: a controller whose view loads through "loadView" on first read.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit {
	[Register ("UIViewController", true)]
	public partial class UIViewController : UIResponder {
		UIView view;
		UINavigationItem navigationItem;
		UITabBarItem tabBarItem;
		UIViewController parentViewController;
		readonly List<UIViewController> childViewControllers = new List<UIViewController> ();
		LayoutGuide topLayoutGuide, bottomLayoutGuide;

		public UIViewController ()
		{
		}

		protected UIViewController (IntPtr handle) : base (handle)
		{
		}

		// Reading View loads it through "loadView" (which src may have swizzled) the first time.
		public virtual UIView View {
			get {
				if (view == null)
					MethodTable.Call0 (this, "loadView", LoadView);
				return view;
			}
			set {
				if (view == value)
					return;
				if (view != null && view.ViewController == this)
					view.ViewController = null;
				view = value;
				if (value != null)
					value.ViewController = this;
			}
		}

		public virtual bool IsViewLoaded {
			get { return view != null; }
		}

		// The built-in loadView: a plain view the size of the screen.
		[Export ("loadView")]
		public virtual void LoadView ()
		{
			View = new UIView (UIScreen.MainScreen.Bounds) {
				AutoresizingMask = UIViewAutoresizing.FlexibleWidth | UIViewAutoresizing.FlexibleHeight,
			};
		}

		public virtual string Title { get; set; }

		public virtual UINavigationItem NavigationItem {
			get {
				if (navigationItem == null)
					navigationItem = new UINavigationItem ();
				return navigationItem;
			}
		}

		public virtual UITabBarItem TabBarItem {
			get {
				if (tabBarItem == null)
					tabBarItem = new UITabBarItem ();
				return tabBarItem;
			}
			set { tabBarItem = value; }
		}

		public virtual UIViewController ParentViewController {
			get { return parentViewController; }
		}

		public virtual UIViewController [] ChildViewControllers {
			get { return childViewControllers.ToArray (); }
		}

		/// <summary>
		/// No WillMoveToParentViewController or DidMoveToParentViewController calls are made here,
		/// while UIKit's add and remove call them for the child.
		/// </summary>
		public virtual void AddChildViewController (UIViewController childController)
		{
			if (childController == null || childController == this)
				return;
			childController.RemoveFromParentViewController ();
			childViewControllers.Add (childController);
			childController.parentViewController = this;
			ChildViewControllersChanged ();
		}

		public virtual void RemoveFromParentViewController ()
		{
			var parent = parentViewController;
			if (parent == null)
				return;
			parent.childViewControllers.Remove (this);
			parentViewController = null;
			parent.ChildViewControllersChanged ();
		}

		// Containers show their children's views when the children change.
		internal virtual void ChildViewControllersChanged ()
		{
		}

		internal List<UIViewController> ChildList {
			get { return childViewControllers; }
		}

		public virtual UINavigationController NavigationController {
			get { return Ancestor<UINavigationController> (); }
		}

		public virtual UITabBarController TabBarController {
			get { return Ancestor<UITabBarController> (); }
		}

		T Ancestor<T> () where T : UIViewController
		{
			for (var vc = parentViewController; vc != null; vc = vc.parentViewController) {
				if (vc is T found)
					return found;
			}
			return null;
		}

		/// <summary>
		/// This property is read-only here, with all four edges as a fixed value, while in UIKit it
		/// can be set and all edges is only its default.
		/// </summary>
		public virtual UIRectEdge EdgesForExtendedLayout { get; } = UIRectEdge.Top | UIRectEdge.Left | UIRectEdge.Bottom | UIRectEdge.Right;

		public virtual CGSize ContentSizeForViewInPopover {
			get { return PreferredContentSize; }
			set { PreferredContentSize = value; }
		}

		public virtual CGSize PreferredContentSize { get; set; }

		// The layout guides are views whose length is the height of the bars above (or below) the controller's
		// content: the status bar and a visible navigation bar on top, a visible toolbar or tab bar below.
		public virtual IUILayoutSupport TopLayoutGuide {
			get {
				if (topLayoutGuide == null)
					topLayoutGuide = new LayoutGuide (this, true);
				return topLayoutGuide;
			}
		}

		public virtual IUILayoutSupport BottomLayoutGuide {
			get {
				if (bottomLayoutGuide == null)
					bottomLayoutGuide = new LayoutGuide (this, false);
				return bottomLayoutGuide;
			}
		}

		internal nfloat TopBarsLength {
			get {
				nfloat length = UIApplication.SharedApplication.StatusBarFrame.Height;
				var nav = this as UINavigationController ?? NavigationController;
				if (nav != null && !nav.NavigationBarHidden)
					length += nav.NavigationBar.Frame.Height;
				return length;
			}
		}

		internal nfloat BottomBarsLength {
			get {
				nfloat length = 0;
				var nav = this as UINavigationController ?? NavigationController;
				if (nav != null && !nav.ToolbarHidden)
					length += nav.Toolbar.Frame.Height;
				var tab = this as UITabBarController ?? TabBarController;
				if (tab != null && !tab.TabBar.Hidden)
					length += tab.TabBar.Frame.Height;
				return length;
			}
		}

		[Register ("_UILayoutGuide", true)]
		internal class LayoutGuide : UIView, IUILayoutSupport {
			readonly UIViewController controller;
			readonly bool top;

			public LayoutGuide (UIViewController controller, bool top)
			{
				this.controller = controller;
				this.top = top;
				Hidden = true;
			}

			public nfloat Length {
				get { return top ? controller.TopBarsLength : controller.BottomBarsLength; }
			}
		}
	}
}
