using System;
using System.Collections;
using System.Linq;
using Foundation;
using MonoTouch.Design.Server;
using ObjCRuntime;
using UIKit;

namespace MonoTouch.Design.Server {
	[Register ("AppDelegate")]
	public class AppDelegate : UIApplicationDelegate{
		CommandListener listener;

		public AppDelegate ()
		{
		}

		// This method is invoked when the application has loaded and is ready to run. In this
		// method you should instantiate the window, load the UI into it and then make the window
		// visible.
		public override bool FinishedLaunching (UIApplication app, NSDictionary options)
		{
			SessionController.Init ();
			var appwindow = new UIWindow (UIScreen.MainScreen.Bounds);
			listener = CommandListener.Create ();
			// Without a listener the helper cannot serve commands, so it asks the app to
			// terminate. The steps below still run, which is why Listen is null-conditional.
			if (listener == null) {
				Selector shutdown = new Selector ("terminateWithSuccess");
				UIApplication.SharedApplication.PerformSelector (shutdown, UIApplication.SharedApplication, 0);
			}
			UIApplication.SharedApplication.TryHideStatusBarViews ();
			// Logs each environment variable on its own line as "KEY => value".
			LoggingService.LogInfo ("Simulator environment:{0}{1}",
			    Environment.NewLine,
			    string.Join (Environment.NewLine, Environment.GetEnvironmentVariables ().Cast<DictionaryEntry> ().Select (de => de.Key + " => " + de.Value)));
			listener?.Listen ();
			appwindow.RootViewController = new UIViewController ();
			appwindow.MakeKeyAndVisible ();
			return true;
		}
	}
}
