/*
 * Empty UIView subclass; RootPlaceholderViewController installs an instance as its root view.
 */
using UIKit;

namespace MonoTouch.Design
{
	class RootPlaceholderView : UIView
	{
		
	}
}
