// Stand-in for the iOS SDK: UIImageView, a view that stores its images; what the runtime reads as `image` honours a replaced implementation.
using System;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit {
	[Register ("UIImageView", true)]
	public partial class UIImageView : UIView {
		UIImage image;

		public UIImageView ()
		{
		}

		public UIImageView (UIImage image)
		{
			this.image = image;
		}

		protected UIImageView (IntPtr handle) : base (handle)
		{
		}

		[Export ("image")]
		public virtual UIImage Image {
			get { return image; }
			set { image = value; }
		}

		[Export ("animationImages")]
		public virtual UIImage [] AnimationImages { get; set; }

		// The image as the runtime sees it: the `image` method of the receiver's class, which a subclass may
		// override and which RemoveOverride may set back to this class's implementation (the stored image).
		internal UIImage NativeImage {
			get {
				var method = MethodTable.Find (GetType (), Selector.GetHandle ("image"), false);
				var owner = method == null ? null : MethodTable.OriginalOwner (method);
				bool own = owner != null && owner.Type == typeof (UIImageView);
				var handle = MethodTable.Call0IntPtr (this, "image", () => {
					var shown = own ? image : Image;
					return shown == null ? IntPtr.Zero : shown.Handle;
				});
				return Runtime.GetNSObject (handle) as UIImage;
			}
		}

		// Like iOS: the size of the shown image, or no intrinsic size without one (an IMP swapped in for
		// "intrinsicContentSize" answers instead).
		public override CGSize IntrinsicContentSize {
			get {
				return MethodTable.Call0CGSize (this, "intrinsicContentSize", () => {
					var shown = NativeImage;
					return shown == null ? new CGSize (NoIntrinsicMetric, NoIntrinsicMetric) : shown.Size;
				});
			}
		}
	}
}
