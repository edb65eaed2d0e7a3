// Stand-in for the iOS SDK: iAd's banner view (the designer shows a placeholder for it).
using System;
using CoreGraphics;
using Foundation;
using UIKit;

namespace iAd {
	[Register ("ADBannerView", true)]
	public partial class ADBannerView : UIView {
		public ADBannerView ()
		{
		}

		public ADBannerView (CGRect frame) : base (frame)
		{
		}

		protected internal ADBannerView (IntPtr handle) : base (handle)
		{
		}
	}
}
