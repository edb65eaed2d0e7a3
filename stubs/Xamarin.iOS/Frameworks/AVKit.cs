// Stand-in for the iOS SDK: AVKit's player view controller (nothing plays here).
using Foundation;
using UIKit;

namespace AVKit {
	[Register ("AVPlayerViewController", true)]
	public partial class AVPlayerViewController : UIViewController {
	}
}
