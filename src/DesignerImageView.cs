/*
 * A UIImageView subclass that reports itself as a plain UIImageView and shows a drawn placeholder
 * whenever neither a still image nor animation images are set. The image set by the caller is kept
 * in its own field, while the image actually displayed by the base view is either that image or a
 * placeholder sized to the bounds. Setting either image property, and every layout pass, re-runs
 * that choice.
 */
using System;

using Foundation;
using UIKit;
using ObjCRuntime;
using CoreGraphics;
using MonoTouch.Design.Server;

namespace MonoTouch.Design
{
	[Register("DesignerImageView")]
	public class DesignerImageView : UIImageView, IPlaceholder
	{
		static DesignerImageView ()
		{
			NativeExtensions.RemoveOverride (typeof(DesignerImageView), new Selector ("image"));
		}

		UIImage userImage;

		public DesignerImageView ()
			: base ()
		{
		}

		public Type ActualType {
			get { return typeof(UIImageView); }
		}

		public Object ActualObject {
			get { return this; }
		}

		public override UIImage Image {
			// Returns the caller's image rather than base.Image, so the placeholder is never
			// handed back to callers.
			get { return userImage; }
			set {
				userImage = value;
				SetPlaceholderImageIfNecessary ();
			}
		}

		public override UIImage[] AnimationImages {
			get { return base.AnimationImages; }
			set {
				base.AnimationImages = value;
				SetPlaceholderImageIfNecessary ();
			}
		}

		public bool HasImage {
			get { return userImage != null || AnimationImages != null; }
		}

		public override CGSize IntrinsicContentSize {
			// With no image it reports no intrinsic size, so the placeholder does not impose a
			// size on layout.
			get { return HasImage ? base.IntrinsicContentSize : new CGSize (UIView.NoIntrinsicMetric, UIView.NoIntrinsicMetric); }
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			// Bounds may change here, so the placeholder is redrawn at the new size.
			SetPlaceholderImageIfNecessary ();
		}

		private void SetPlaceholderImageIfNecessary ()
		{
			if (HasImage) {
				base.Image = userImage;
			} else {
				CGRect bounds = Bounds;
				// With empty bounds, for example before the first layout, the base image is left
				// unchanged.
				if (!bounds.IsEmpty) {
					base.Image = ImageResourceManager.DrawPlaceholder (bounds.Size);
				}
			}
		}
	}
}
