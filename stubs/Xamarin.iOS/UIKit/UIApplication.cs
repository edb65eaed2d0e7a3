// Stand-in for UIKit's UIApplication and UIApplicationDelegate: Main creates the delegate, launches it and runs the main-thread queue.
using System;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit {
	[Register ("UIApplication", true)]
	public partial class UIApplication : UIResponder {
		static UIApplication sharedApplication;
		static readonly object sharedLock = new object ();

		UIApplication ()
		{
		}

		public static UIApplication SharedApplication {
			get {
				lock (sharedLock) {
					if (sharedApplication == null)
						sharedApplication = new UIApplication ();
					return sharedApplication;
				}
			}
		}

		// Finds the class registered under delegateName, launches it, then runs the main-thread queue until the process ends.
		public static void Main (string [] args, string principalClassName, string delegateClassName)
		{
			var app = SharedApplication;
			var delegateType = new Class (delegateClassName).Type;
			if (delegateType == null)
				throw new InvalidOperationException (string.Format ("No class is registered as '{0}'.", delegateClassName));
			var appDelegate = (UIApplicationDelegate) Activator.CreateInstance (delegateType);
			app.Delegate = appDelegate;
			appDelegate.FinishedLaunching (app, null);
			MainLoop.Run ();
		}

		public virtual UIApplicationDelegate Delegate { get; set; }

		public virtual UIWindow KeyWindow { get; internal set; }

		// A phone's status bar: the screen's width, 20 points high.
		public virtual CGRect StatusBarFrame {
			get { return new CGRect (0, 0, UIScreen.MainScreen.Bounds.Width, 20); }
		}

		[Export ("terminateWithSuccess")]
		internal void TerminateWithSuccess ()
		{
			Environment.Exit (0);
		}
	}

	[Register ("UIApplicationDelegate", true)]
	public partial class UIApplicationDelegate : NSObject {
		public virtual bool FinishedLaunching (UIApplication application, NSDictionary launchOptions)
		{
			return true;
		}
	}
}
