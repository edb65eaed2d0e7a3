// Stand-in for the iOS SDK: SceneKit's view (the designer shows a placeholder for it).
using Foundation;
using UIKit;

namespace SceneKit {
	[Register ("SCNView", true)]
	public partial class SCNView : UIView {
	}
}
