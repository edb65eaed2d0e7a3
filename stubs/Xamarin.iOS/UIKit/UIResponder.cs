// Stand-in for UIKit's UIResponder: the common base of views, view controllers and the application.
using System;
using Foundation;

namespace UIKit {
	[Register ("UIResponder", true)]
	public partial class UIResponder : NSObject {
		public UIResponder ()
		{
		}

		protected UIResponder (IntPtr handle) : base (handle)
		{
		}
	}
}
