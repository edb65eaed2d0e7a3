// Stand-in for the iOS SDK: SceneKit's view (the designer shows a placeholder for it).
using System;
using CoreGraphics;
using Foundation;
using UIKit;

namespace SceneKit {
	[Register ("SCNView", true)]
	public partial class SCNView : UIView {
		public SCNView ()
		{
		}

		public SCNView (CGRect frame) : base (frame)
		{
		}

		protected internal SCNView (IntPtr handle) : base (handle)
		{
		}
	}
}
