// Stand-in for the iOS SDK: GLKit's view and view controller, and the drawable formats storyboards name (nothing draws with OpenGL here).
using Foundation;
using UIKit;

namespace GLKit {
	public enum GLKViewDrawableDepthFormat : long {
		Format16 = 1,
		Format24,
	}

	public enum GLKViewDrawableStencilFormat : long {
		FormatNone,
		Format8,
	}

	public enum GLKViewDrawableMultisample : long {
		Sample4x = 1,
	}

	[Register ("GLKView", true)]
	public partial class GLKView : UIView {
	}

	[Register ("GLKViewController", true)]
	public partial class GLKViewController : UIViewController {
	}
}
