// Stand-in for UIKit's UIWindow: a root view that holds a root view controller's view.
using CoreGraphics;
using Foundation;

namespace UIKit {
	[Register ("UIWindow", true)]
	public partial class UIWindow : UIView {
		UIViewController rootViewController;

		public UIWindow ()
		{
			Hidden = true;
		}

		public UIWindow (CGRect frame) : base (frame)
		{
			Hidden = true;
		}

		// Setting a root controller puts its view in the window, sized to the window's bounds.
		public virtual UIViewController RootViewController {
			get { return rootViewController; }
			set {
				if (rootViewController == value)
					return;
				if (rootViewController != null && rootViewController.IsViewLoaded && rootViewController.View.Superview == this)
					rootViewController.View.RemoveFromSuperview ();
				rootViewController = value;
				if (value != null) {
					var view = value.View;
					if (view != null) {
						view.Frame = Bounds;
						AddSubview (view);
					}
				}
			}
		}

		public virtual void MakeKeyAndVisible ()
		{
			Hidden = false;
			UIApplication.SharedApplication.KeyWindow = this;
		}
	}
}
