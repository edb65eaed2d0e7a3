// Stand-in for the iOS SDK: UIGestureRecognizer and its subclasses (nothing recognises touches here).
using Foundation;

namespace UIKit {
	[Register ("UIGestureRecognizer", true)]
	public partial class UIGestureRecognizer : NSObject {
	}

	[Register ("UITapGestureRecognizer", true)]
	public partial class UITapGestureRecognizer : UIGestureRecognizer {
	}

	[Register ("UILongPressGestureRecognizer", true)]
	public partial class UILongPressGestureRecognizer : UIGestureRecognizer {
	}

	[Register ("UIPinchGestureRecognizer", true)]
	public partial class UIPinchGestureRecognizer : UIGestureRecognizer {
	}

	[Register ("UIRotationGestureRecognizer", true)]
	public partial class UIRotationGestureRecognizer : UIGestureRecognizer {
	}

	[Register ("UIPanGestureRecognizer", true)]
	public partial class UIPanGestureRecognizer : UIGestureRecognizer {
	}

	[Register ("UIScreenEdgePanGestureRecognizer", true)]
	public partial class UIScreenEdgePanGestureRecognizer : UIPanGestureRecognizer {
	}

	[Register ("UISwipeGestureRecognizer", true)]
	public partial class UISwipeGestureRecognizer : UIGestureRecognizer {
	}
}
