// Stand-in for the iOS SDK: MetalKit's view (the designer shows a placeholder for it).
using System;
using CoreGraphics;
using Foundation;
using UIKit;

namespace MetalKit {
	[Register ("MTKView", true)]
	public partial class MTKView : UIView {
		public MTKView ()
		{
		}

		public MTKView (CGRect frame) : base (frame)
		{
		}

		protected internal MTKView (IntPtr handle) : base (handle)
		{
		}
	}
}
