// Stand-in for the iOS SDK: AVKit's player view controller, which stores its settings (nothing plays here).
using System;
using AVFoundation;
using Foundation;
using UIKit;

namespace AVKit {
	[Register ("AVPlayerViewController", true)]
	public partial class AVPlayerViewController : UIViewController {
		public AVPlayerViewController ()
		{
		}

		protected internal AVPlayerViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("showsPlaybackControls")]
		public virtual bool ShowsPlaybackControls { get; set; } = true;

		[Export ("videoGravity")]
		public virtual AVLayerVideoGravity VideoGravity { get; set; } = AVLayerVideoGravity.ResizeAspect;
	}
}
