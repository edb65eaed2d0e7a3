// Stand-in for UIKit's UIDevice: the current device is an iPhone running iOS 10.3.
using System;
using Foundation;

namespace UIKit {
	[Register ("UIDevice", true)]
	public partial class UIDevice : NSObject {
		static readonly UIDevice currentDevice = new UIDevice ();
		/// <summary>
		/// Fixed at 10.3 here, whereas UIKit reports the iOS version the device runs.
		/// </summary>
		static readonly Version systemVersion = new Version (10, 3);

		UIDevice ()
		{
		}

		public static UIDevice CurrentDevice {
			get { return currentDevice; }
		}

		public virtual string SystemName {
			get { return "iOS"; }
		}

		public virtual string SystemVersion {
			get { return systemVersion.ToString (); }
		}

		public virtual UIUserInterfaceIdiom UserInterfaceIdiom {
			get { return UIUserInterfaceIdiom.Phone; }
		}

		public bool CheckSystemVersion (int major, int minor)
		{
			return systemVersion >= new Version (major, minor);
		}
	}
}
