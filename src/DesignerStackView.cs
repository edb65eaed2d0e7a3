/*
 * Shows a designer placeholder labelled "Stack View" over an otherwise empty UIStackView. Subviews
 * leaves the placeholder out, so callers and the hide check see only real children. Both layout
 * overrides stretch the placeholder to the frame size and hide it once any other subview exists.
 */
using System;
using UIKit;
using System.Linq;
using Foundation;

namespace MonoTouch.Design {
	[ObjCRuntime.Introduced (ObjCRuntime.PlatformName.iOS, 9, 0)]
	public class DesignerStackView : UIStackView, IPlaceholder {

		PlaceholderView placeholder;

		public DesignerStackView () : base ()
		{
			placeholder = new PlaceholderView ("Stack View", PlaceholderStyle.CenterView, ActualType, ActualObject);
			placeholder.Opaque = true;
			// Added first, so any later subview is drawn above it.
			AddSubview (placeholder);
		}

		public Type ActualType {
			get { return typeof (UIKit.UIStackView); }
		}

		public object ActualObject {
			get { return this; }
		}

		bool HasSubviews {
			get { return Subviews.Length > 0;}
		}

		public override UIView [] Subviews {
			get { 
				return base.Subviews.Except (placeholder).ToArray ();
			}
		}

		public override void LayoutIfNeeded ()
		{
			base.LayoutIfNeeded ();
			this.placeholder.Frame = new CoreGraphics.CGRect (0, 0, Frame.Width, Frame.Height);
			this.placeholder.Hidden = Subviews.Length > 0;
		}

		public override void LayoutSubviews ()
		{
			base.LayoutSubviews ();
			this.placeholder.Frame = new CoreGraphics.CGRect (0, 0, Frame.Width, Frame.Height);
			this.placeholder.Hidden = Subviews.Length > 0;
		}
	}
}
