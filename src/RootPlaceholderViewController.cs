/*
 * View controller whose root view is a new RootPlaceholderView, assigned in its constructor.
 */
using UIKit;

namespace MonoTouch.Design
{
	class RootPlaceholderViewController : UIViewController
	{
		public RootPlaceholderViewController ()
		{
			View = new RootPlaceholderView ();
		}
	}
}
