/*
 * Frame accessors that, during a constraint update phase, read and write a constrained
 * ProxiedView's ConstrainedFrame instead of its Frame.
 */
using System.Drawing;

namespace MonoTouch.Design
{
	public static class ServerProxiedViewExtensions
	{
		public static void SetFrame (this VisualObject view, RectangleF frame, bool startConstraintUpdatePhase)
		{
			// In the update phase a view that is not a constrained ProxiedView is left unchanged;
			// outside that phase the frame is always set directly.
			if (startConstraintUpdatePhase) {
				if (view is ProxiedView && Constraint.HasConstraintsAffecting ((ProxiedView)view)) {
					view.ConstrainedFrame = frame;
				}
			} else {
				view.SetFrame (frame);
			}
		}
		public static RectangleF GetFrame (this VisualObject view, bool startConstraintUpdatePhase)
		{
			if (startConstraintUpdatePhase) {
				if (view is ProxiedView && Constraint.HasConstraintsAffecting ((ProxiedView)view)) {
					return view.ConstrainedFrame;
				}
			}
			return view.Frame;
		}
	}
}
