// Stand-in for the iOS SDK: GLKit's view and view controller, which store their drawable settings (nothing draws with OpenGL here).
using System;
using CoreGraphics;
using Foundation;
using UIKit;

namespace GLKit {
	public enum GLKViewDrawableColorFormat : long {
		RGBA8888 = 0,
		RGB565,
		SRGBA8888,
	}

	public enum GLKViewDrawableDepthFormat : long {
		None,
		Format16,
		Format24,
	}

	public enum GLKViewDrawableStencilFormat : long {
		FormatNone,
		Format8,
	}

	public enum GLKViewDrawableMultisample : long {
		None,
		Sample4x,
	}

	[Register ("GLKView", true)]
	public partial class GLKView : UIView {
		public GLKView ()
		{
		}

		public GLKView (CGRect frame) : base (frame)
		{
		}

		protected internal GLKView (IntPtr handle) : base (handle)
		{
		}

		[Export ("drawableColorFormat")]
		public virtual GLKViewDrawableColorFormat DrawableColorFormat { get; set; }

		[Export ("drawableDepthFormat")]
		public virtual GLKViewDrawableDepthFormat DrawableDepthFormat { get; set; }

		[Export ("drawableStencilFormat")]
		public virtual GLKViewDrawableStencilFormat DrawableStencilFormat { get; set; }

		[Export ("drawableMultisample")]
		public virtual GLKViewDrawableMultisample DrawableMultisample { get; set; }

		[Export ("enableSetNeedsDisplay")]
		public virtual bool EnableSetNeedsDisplay { get; set; } = true;
	}

	[Register ("GLKViewController", true)]
	public partial class GLKViewController : UIViewController {
		public GLKViewController ()
		{
		}

		protected internal GLKViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("preferredFramesPerSecond")]
		public virtual nint PreferredFramesPerSecond { get; set; } = 30;
	}
}
