using System;

#if __OSX__ || WATCH
// GLKView not supported
#else

using Foundation;
using GLKit;
using CoreAnimation;
using CoreGraphics;

#if __UNIFIED__
using UIKit;
#else
using MonoTouch.UIKit;
#endif

namespace MonoTouch.Design
{
	[Register("GLKPlaceholderView")]
	public class GLKPlaceholderView : GLKView, IPlaceholder
	{
		PlaceholderView placeholder;

		public GLKPlaceholderView (string text, PlaceholderStyle style)
		{
			placeholder = new PlaceholderView (text, style, typeof (GLKView), this);
			this.AddSubview (placeholder);
		}

		public Type ActualType {
			get { return placeholder.ActualType; }
		}

		public Object ActualObject {
			get { return placeholder.ActualObject; }
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			placeholder.Frame = this.Bounds;
		}
	}
}

#endif
