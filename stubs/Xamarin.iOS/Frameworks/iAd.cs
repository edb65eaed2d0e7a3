// Stand-in for the iOS SDK: iAd's banner view (the designer shows a placeholder for it).
using Foundation;
using UIKit;

namespace iAd {
	[Register ("ADBannerView", true)]
	public partial class ADBannerView : UIView {
	}
}
