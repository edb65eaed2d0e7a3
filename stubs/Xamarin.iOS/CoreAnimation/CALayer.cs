// Stand-in for the iOS SDK: CALayer, the layer behind a view; rendering draws what its owner paints.
using System;
using CoreGraphics;
using Foundation;

namespace CoreAnimation {
	public partial class CALayer : NSObject {
		public CALayer ()
		{
		}

		public virtual CGColor BorderColor { get; set; }

		public virtual nfloat BorderWidth { get; set; }

		public virtual nfloat CornerRadius { get; set; }

		// What RenderInContext draws; the view that owns the layer sets it.
		internal Action<CGContext> Renderer { get; set; }

		public virtual void RenderInContext (CGContext ctx)
		{
			Renderer?.Invoke (ctx);
		}
	}
}
