// Stand-in for UIKit's UIScreen: the main screen of a 4.7-inch phone (375 × 667 points at scale 2).
using System;
using CoreGraphics;
using Foundation;

namespace UIKit {
	[Register ("UIScreen", true)]
	public partial class UIScreen : NSObject {
		static readonly UIScreen mainScreen = new UIScreen ();

		UIScreen ()
		{
		}

		public static UIScreen MainScreen {
			get { return mainScreen; }
		}

		public virtual CGRect Bounds {
			get { return new CGRect (0, 0, 375, 667); }
		}

		public virtual nfloat Scale {
			get { return 2; }
		}
	}
}
