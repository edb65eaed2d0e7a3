// Stand-in for UIKit's UIApplication and UIApplicationDelegate: Main creates the delegate, launches it and runs the main-thread queue.
using System;
using System.Reflection;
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

		protected UIApplication (IntPtr handle) : base (handle)
		{
		}

		[Export ("sharedApplication")]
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
			var delegateType = FindRegisteredType (delegateClassName);
			if (delegateType == null)
				throw new InvalidOperationException (string.Format ("No class is registered as '{0}'.", delegateClassName));
			var appDelegate = (UIApplicationDelegate) Activator.CreateInstance (delegateType);
			app.Delegate = appDelegate;
			appDelegate.FinishedLaunching (app, null);
			MainLoop.Run ();
		}

		static Type FindRegisteredType (string name)
		{
			var entry = Assembly.GetEntryAssembly ();
			var assemblies = AppDomain.CurrentDomain.GetAssemblies ();
			foreach (var assembly in entry != null ? new [] { entry } : new Assembly [0]) {
				var type = FindRegisteredType (assembly, name);
				if (type != null)
					return type;
			}
			foreach (var assembly in assemblies) {
				if (assembly == entry)
					continue;
				var type = FindRegisteredType (assembly, name);
				if (type != null)
					return type;
			}
			return null;
		}

		static Type FindRegisteredType (Assembly assembly, string name)
		{
			Type [] types;
			try {
				types = assembly.GetTypes ();
			} catch (ReflectionTypeLoadException e) {
				types = e.Types;
			}
			foreach (var type in types) {
				if (type == null)
					continue;
				var register = type.GetCustomAttribute<RegisterAttribute> (false);
				if (register != null && register.Name == name)
					return type;
			}
			return null;
		}

		[Export ("delegate")]
		public virtual UIApplicationDelegate Delegate { get; set; }

		[Export ("keyWindow")]
		public virtual UIWindow KeyWindow { get; internal set; }

		// A phone's status bar: the screen's width, 20 points high.
		[Export ("statusBarFrame")]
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
		public UIApplicationDelegate ()
		{
		}

		protected UIApplicationDelegate (IntPtr handle) : base (handle)
		{
		}

		[Export ("application:didFinishLaunchingWithOptions:")]
		public virtual bool FinishedLaunching (UIApplication application, NSDictionary launchOptions)
		{
			return true;
		}
	}
}
