// Stand-in for the iOS SDK: MetalKit's view (the designer shows a placeholder for it).
using Foundation;
using UIKit;

namespace MetalKit {
	[Register ("MTKView", true)]
	public partial class MTKView : UIView {
	}
}
