// Stand-in for UIKit's UIView: frames, the view tree, colours and constraints are kept; layout is not solved.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit {
	[Register ("UIView", true)]
	public partial class UIView : UIResponder, IComponent {
		public static readonly nfloat NoIntrinsicMetric = -1;

		CGRect frame;
		CGPoint boundsOrigin;
		UIView superview;
		readonly List<UIView> subviews = new List<UIView> ();
		readonly List<NSLayoutConstraint> constraints = new List<NSLayoutConstraint> ();
		nfloat alpha = 1;
		bool needsLayout = true;
		bool autosizesSubviews = true;
		bool translatesAutoresizingMaskIntoConstraints = true;
		CALayer layer;

		public UIView ()
		{
		}

		public UIView (CGRect frame)
		{
			this.frame = frame;
		}

		protected UIView (IntPtr handle) : base (handle)
		{
		}

		// The view that owns this one as its root (a controller's view), if any; set by UIViewController.
		internal UIViewController ViewController { get; set; }

		#region IComponent
		public ISite Site { get; set; }

		public event EventHandler Disposed;

		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
			Disposed?.Invoke (this, EventArgs.Empty);
		}
		#endregion

		#region Geometry
		public virtual CGRect Frame {
			get { return frame; }
			set {
				var oldSize = frame.Size;
				frame = value;
				if (oldSize.Width != value.Width || oldSize.Height != value.Height)
					BoundsSizeChanged (oldSize);
			}
		}

		public virtual CGRect Bounds {
			get { return new CGRect (boundsOrigin, frame.Size); }
			set {
				// The size changes around the centre, as UIKit does.
				var center = Center;
				boundsOrigin = value.Location;
				var oldSize = frame.Size;
				frame = new CGRect (center.X - value.Width / 2, center.Y - value.Height / 2, value.Width, value.Height);
				if (oldSize.Width != value.Width || oldSize.Height != value.Height)
					BoundsSizeChanged (oldSize);
			}
		}

		public virtual CGPoint Center {
			get { return new CGPoint (frame.X + frame.Width / 2, frame.Y + frame.Height / 2); }
		}

		void BoundsSizeChanged (CGSize oldSize)
		{
			needsLayout = true;
			if (!autosizesSubviews)
				return;
			foreach (var subview in subviews.ToArray ())
				subview.ResizeWithOldSuperviewSize (oldSize, frame.Size);
		}

		// Autoresizing: the flexible parts of each axis share the change in the superview's size.
		void ResizeWithOldSuperviewSize (CGSize oldSize, CGSize newSize)
		{
			var mask = AutoresizingMask;
			if (mask == UIViewAutoresizing.None)
				return;
			nfloat x, width;
			Resize (frame.X, frame.Width, oldSize.Width, newSize.Width - oldSize.Width,
				mask.HasFlag (UIViewAutoresizing.FlexibleLeftMargin), mask.HasFlag (UIViewAutoresizing.FlexibleWidth), mask.HasFlag (UIViewAutoresizing.FlexibleRightMargin),
				out x, out width);
			nfloat y, height;
			Resize (frame.Y, frame.Height, oldSize.Height, newSize.Height - oldSize.Height,
				mask.HasFlag (UIViewAutoresizing.FlexibleTopMargin), mask.HasFlag (UIViewAutoresizing.FlexibleHeight), mask.HasFlag (UIViewAutoresizing.FlexibleBottomMargin),
				out y, out height);
			Frame = new CGRect (x, y, width, height);
		}

		static void Resize (nfloat pos, nfloat size, nfloat oldTotal, nfloat delta, bool flexStart, bool flexSize, bool flexEnd, out nfloat newPos, out nfloat newSize)
		{
			newPos = pos;
			newSize = size;
			var end = oldTotal - pos - size;
			nfloat flexible = 0;
			if (flexStart)
				flexible += pos;
			if (flexSize)
				flexible += size;
			if (flexEnd)
				flexible += end;
			int parts = (flexStart ? 1 : 0) + (flexSize ? 1 : 0) + (flexEnd ? 1 : 0);
			if (parts == 0)
				return;
			// Shares are proportional to the current lengths, or equal when those are all zero.
			nfloat startShare = flexStart ? (flexible != 0 ? pos / flexible : (nfloat) 1 / parts) : 0;
			nfloat sizeShare = flexSize ? (flexible != 0 ? size / flexible : (nfloat) 1 / parts) : 0;
			newPos = pos + delta * startShare;
			newSize = size + delta * sizeShare;
			if (newSize < 0)
				newSize = 0;
		}

		public virtual CGRect AlignmentRectForFrame (CGRect frame)
		{
			// No view here has alignment insets, so the alignment rect is the frame.
			return frame;
		}
		#endregion

		#region Hierarchy
		public virtual UIView Superview {
			get { return superview; }
		}

		public virtual UIView [] Subviews {
			get { return subviews.ToArray (); }
		}

		// Every subview, including those a subclass leaves out of Subviews (drawing uses this).
		internal List<UIView> AllSubviews {
			get { return subviews; }
		}

		public virtual UIWindow Window {
			get {
				for (var view = this; view != null; view = view.superview) {
					var window = view as UIWindow;
					if (window != null)
						return window;
				}
				return null;
			}
		}

		public virtual void AddSubview (UIView view)
		{
			if (view == null)
				return;
			Insert (view, subviews.Count);
		}

		public void AddSubviews (params UIView [] views)
		{
			if (views == null)
				return;
			foreach (var view in views)
				AddSubview (view);
		}

		public virtual void InsertSubview (UIView view, nint atIndex)
		{
			Insert (view, (int) atIndex);
		}

		public virtual void InsertSubviewBelow (UIView view, UIView siblingSubview)
		{
			if (siblingSubview == null || siblingSubview.superview != this) {
				AddSubview (view);
				return;
			}
			Insert (view, subviews.IndexOf (siblingSubview));
		}

		void Insert (UIView view, int index)
		{
			if (view == null || view == this)
				return;
			if (view.superview == this) {
				// Moving within the same superview: adjust the index for the removed slot.
				var old = subviews.IndexOf (view);
				subviews.RemoveAt (old);
				if (old < index)
					index--;
			} else {
				view.RemoveFromSuperview ();
			}
			if (index < 0)
				index = 0;
			if (index > subviews.Count)
				index = subviews.Count;
			subviews.Insert (index, view);
			view.superview = this;
			view.needsLayout = true;
			needsLayout = true;
		}

		public virtual void RemoveFromSuperview ()
		{
			var parent = superview;
			if (parent == null)
				return;
			parent.subviews.Remove (this);
			superview = null;
			parent.needsLayout = true;
			// Constraints that the old superview held on this view go with it, as in UIKit.
			foreach (var c in parent.constraints.ToArray ()) {
				if (c.FirstItem == this || c.SecondItem == this)
					parent.RemoveConstraint (c);
			}
		}

		#endregion

		#region Appearance
		public virtual bool Hidden { get; set; }

		public virtual nfloat Alpha {
			get { return alpha; }
			set { alpha = value < 0 ? 0 : (value > 1 ? 1 : value); }
		}

		public virtual bool Opaque { get; set; } = true;

		public virtual UIColor BackgroundColor { get; set; }

		UIColor tintColor;
		public virtual UIColor TintColor {
			// Unset, the tint comes from the superview; the root default is the system blue.
			get { return tintColor ?? superview?.TintColor ?? UIColor.SystemTint; }
			set { tintColor = value; }
		}

		public virtual bool ClipsToBounds { get; set; }

		public virtual bool AutosizesSubviews {
			get { return autosizesSubviews; }
			set { autosizesSubviews = value; }
		}

		public virtual UIViewAutoresizing AutoresizingMask { get; set; }

		public virtual CALayer Layer {
			get {
				// Rendering the layer draws the view's hierarchy with its top-left corner at the context's origin.
				if (layer == null)
					layer = new CALayer { Renderer = ctx => ViewRenderer.DrawView (ctx, this, 0, 0, 1, 1, 1, null) };
				return layer;
			}
		}
		#endregion

		#region Layout
		public virtual void LayoutSubviews ()
		{
		}

		public virtual void SetNeedsLayout ()
		{
			needsLayout = true;
		}

		// Runs LayoutSubviews where it is pending, down the tree; frames are kept as set (nothing is solved).
		public virtual void LayoutIfNeeded ()
		{
			if (needsLayout) {
				needsLayout = false;
				LayoutSubviews ();
			}
			foreach (var subview in subviews.ToArray ())
				subview.LayoutIfNeeded ();
		}

		// Swizzle-aware: an IMP swapped in for "intrinsicContentSize" answers instead of the built-in size.
		[Export ("intrinsicContentSize")]
		public virtual CGSize IntrinsicContentSize {
			get { return MethodTable.Call0CGSize (this, "intrinsicContentSize", () => new CGSize (NoIntrinsicMetric, NoIntrinsicMetric)); }
		}

		public virtual void InvalidateIntrinsicContentSize ()
		{
			needsLayout = true;
		}

		public virtual bool TranslatesAutoresizingMaskIntoConstraints {
			get { return translatesAutoresizingMaskIntoConstraints; }
			set { translatesAutoresizingMaskIntoConstraints = value; }
		}

		public virtual NSLayoutConstraint [] Constraints {
			get { return constraints.ToArray (); }
		}

		public virtual void AddConstraint (NSLayoutConstraint constraint)
		{
			if (constraint == null || constraints.Contains (constraint))
				return;
			constraints.Add (constraint);
			constraint.Owner = this;
			needsLayout = true;
		}

		public virtual void AddConstraints (NSLayoutConstraint [] constraints)
		{
			if (constraints == null)
				return;
			foreach (var c in constraints)
				AddConstraint (c);
		}

		public virtual void RemoveConstraint (NSLayoutConstraint constraint)
		{
			if (constraint != null && constraints.Remove (constraint)) {
				if (constraint.Owner == this)
					constraint.Owner = null;
				needsLayout = true;
			}
		}

		public virtual void RemoveConstraints (NSLayoutConstraint [] constraints)
		{
			if (constraints == null)
				return;
			foreach (var c in constraints)
				RemoveConstraint (c);
		}

		// Layout is not solved, so the priorities are not kept.
		public virtual void SetContentHuggingPriority (float priority, UILayoutConstraintAxis axis)
		{
		}

		public virtual void SetContentCompressionResistancePriority (float priority, UILayoutConstraintAxis axis)
		{
		}

		public virtual UIView ViewForBaselineLayout {
			get { return this; }
		}

		public virtual UIView ViewForFirstBaselineLayout {
			get { return ViewForBaselineLayout; }
		}

		// Nothing is solved here, so no layout variable is ever ambiguous.
		[Export ("_layoutVariablesWithAmbiguousValue")]
		internal NSArray LayoutVariablesWithAmbiguousValue ()
		{
			return NSArray.FromNSObjects ();
		}

		// The view's layout variables (x, y, width, height), one object each for the life of the view.
		NSObject [] layoutVariables;

		NSObject LayoutVariable (int index)
		{
			if (layoutVariables == null)
				layoutVariables = new NSObject [] { new NSObject (), new NSObject (), new NSObject (), new NSObject () };
			return layoutVariables [index];
		}

		[Export ("nsli_minXVariable")]
		internal NSObject MinXVariable () => LayoutVariable (0);

		[Export ("nsli_minYVariable")]
		internal NSObject MinYVariable () => LayoutVariable (1);

		[Export ("nsli_boundsWidthVariable")]
		internal NSObject BoundsWidthVariable () => LayoutVariable (2);

		[Export ("nsli_boundsHeightVariable")]
		internal NSObject BoundsHeightVariable () => LayoutVariable (3);
		#endregion

		#region Drawing
		public virtual void Draw (CGRect rect)
		{
		}

		// Draws the view and its visible subviews (their background colours) into the current image context,
		// mapping this view's bounds onto rect.
		public virtual bool DrawViewHierarchy (CGRect rect, bool afterScreenUpdates)
		{
			var context = UIGraphics.GetCurrentContext ();
			if (context == null)
				return false;
			if (afterScreenUpdates)
				LayoutIfNeeded ();
			var bounds = Bounds;
			nfloat sx = bounds.Width != 0 ? rect.Width / bounds.Width : 1;
			nfloat sy = bounds.Height != 0 ? rect.Height / bounds.Height : 1;
			ViewRenderer.DrawView (context, this, rect.X, rect.Y, sx, sy, 1, null);
			return true;
		}
		#endregion

		public override string Description {
			get {
				var f = frame;
				return string.Format ("<{0}: 0x{1:x}; frame = ({2} {3}; {4} {5})>", Class.Name, Handle.ToInt64 (), f.X, f.Y, f.Width, f.Height);
			}
		}
	}
}
