using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using UIKit;

namespace MonoTouch.Design
{
	/// <summary>
	/// A view, or an item laid out like one (bar items, segments, cells, watch items).
	/// </summary>
	[Serializable]
	public class ProxiedView : ProxiedUiKitObject
	{
		ProxiedView [] subviews;
		bool? installed;
		bool? translatesAutoresizingMask;

		[NonSerialized]
		NSLayoutConstraint [] temporaryConstraints;
		[NonSerialized]
		NSLayoutConstraint [] temporarySuperviewConstraints;

		/// <summary>
		/// The child views: the views set with SetSubviews, otherwise the child views that sit in a
		/// list of the element (subviews, items, segments, cells, sections, …) plus a custom or
		/// content view; views that fill a named slot (a table header, a background view, …) are
		/// not subviews.
		/// </summary>
		public ProxiedView [] Subviews {
			get { return subviews ?? Children.OfType<ProxiedView> ().Where (IsSubview).ToArray (); }
		}

		public void SetSubviews (ProxiedView [] views)
		{
			subviews = views;
			if (views != null) {
				foreach (var v in views)
					if (v != null)
						v.Parent = this;
			}
		}

		protected virtual bool IsSubview (ProxiedView child)
		{
			return child.Key == null || child.Key == "customView" || child.Key == "contentView";
		}

		internal override ProxiedView [] SubviewsForInstallation ()
		{
			return Subviews;
		}

		/// <summary>
		/// Whether the superview's variations install this view for the current size class.
		/// </summary>
		public bool Installed {
			get { return installed ?? IsInstalled ((Parent as ProxiedView)?.Element, "subviews", Id, CurrentSizeClass); }
		}

		public Constraint [] Constraints {
			get { return Children.OfType<Constraint> ().ToArray (); }
		}

		public bool TranslatesAutoresizingMaskIntoConstraints {
			get { return translatesAutoresizingMask ?? true; }
		}

		public bool AutoresizingMaskConflictWithConstraints { get; set; }

		public NSLayoutConstraint [] TemporaryConstraints {
			get { return temporaryConstraints; }
			set { temporaryConstraints = value; }
		}

		public NSLayoutConstraint [] TemporarySuperviewConstraints {
			get { return temporarySuperviewConstraints; }
			set { temporarySuperviewConstraints = value; }
		}

		public bool HasPlaceholderIntrinsicWidth { get; private set; }
		public bool HasPlaceholderIntrinsicHeight { get; private set; }

		/// <summary>
		/// The intrinsic size the document gives in place of the view's own; -1 on an axis means
		/// "infinite".
		/// </summary>
		public SizeF PlaceholderIntrinsicSize { get; set; }

		public RectangleF BaselineFrame { get; set; }
		public SizeF IntrinsicSize { get; set; }
		public ConstraintTypeFlags [] MissingConstraintTypes { get; set; }

		/// <summary>
		/// Whether the view takes part in autolayout: a plain view inside another view of an
		/// autolayout document. Root views, cells, sections, bar items, segments and bars that
		/// belong to a controller are laid out by their owners.
		/// </summary>
		public virtual bool CanConstrain {
			get {
				var doc = Storyboard;
				if (doc != null && !doc.UseAutolayout)
					return false;
				var parent = Parent as ProxiedView;
				if (parent == null || Key == "contentView")
					return false;
				return !(parent is ProxiedTableView || parent is ProxiedCollectionView || parent is ProxiedTableViewSection || parent is ProxiedBarItem || parent is ProxiedNavigationItem);
			}
		}

		/// <summary>
		/// Whether the element has a frame of its own (in the current size class's variation or in
		/// the element).
		/// </summary>
		public bool HasFrameElement {
			get {
				var xml = Element;
				if (xml == null)
					return true;
				var sizeClass = CurrentSizeClass;
				var variation = sizeClass == SizeClass.Any ? null : SizeClass.FindVariation (xml, sizeClass);
				return xml.GetFrameOrFrameInset () != null || variation?.GetFrameOrFrameInset () != null;
			}
		}

		/// <summary>
		/// The &lt;variation&gt; element for the size class ("default" for Any), or null.
		/// </summary>
		public XElement GetVariation (SizeClass sizeClass)
		{
			return SizeClass.FindVariation (Element, sizeClass);
		}

		/// <summary>
		/// The constraints that name this view as an item, held by the view itself or by any view
		/// above it.
		/// </summary>
		public IEnumerable<Constraint> GetSupportingConstraints ()
		{
			if (string.IsNullOrEmpty (Id))
				yield break;
			for (var holder = this; holder != null; holder = holder.Parent as ProxiedView) {
				foreach (var c in holder.Constraints) {
					if (c.FirstItemOrHolder == Id || c.SecondItem == Id)
						yield return c;
				}
			}
		}

		/// <summary>
		/// The parser may only change translatesAutoresizingMaskIntoConstraints on a view inside
		/// another view: a controller's root view, a top-level view and the views cells and bar
		/// items own are sized by their owners.
		/// </summary>
		public static bool CanSetTranslatesAutoresizingMaskIntoConstraints (ModelObject parentModel, ProxiedView view)
		{
			var parent = parentModel == view ? view.Parent : parentModel;
			return parent is ProxiedView && view.CanConstrain;
		}

		/// <summary>
		/// Works the frame out again from the installed equality constraints that fix it (edges,
		/// centres and sizes against the superview, siblings, layout guides or constants). An axis
		/// the constraints do not fix keeps its position or size. When the frame changes, it is set
		/// on the model and written to the document (the element's frame, or the current size
		/// class's variation), so parsing the element again gives the new frame.
		/// </summary>
		public bool UpdateFrameFromConstraints ()
		{
			var superview = Parent as ProxiedView;
			if (superview == null || Element == null)
				return false;

			var constraints = GetSupportingConstraints ().Where (c => c.Installed && c.Relation == LayoutRelation.Equal).ToArray ();
			if (constraints.Length == 0)
				return false;

			var lookup = FindLayoutRoot ().ToLookupDictionary ();
			var old = Frame;
			float x, width, y, height;
			Solve (constraints, lookup, superview, true, old.X, old.Width, old.Height, out x, out width);
			Solve (constraints, lookup, superview, false, old.Y, old.Height, width, out y, out height);
			var frame = new RectangleF (x, y, width, height);

			if (Math.Abs (frame.X - old.X) < 0.01f && Math.Abs (frame.Y - old.Y) < 0.01f && Math.Abs (frame.Width - old.Width) < 0.01f && Math.Abs (frame.Height - old.Height) < 0.01f)
				return false;

			SetFrame (frame);
			WriteFrame (frame);
			return true;
		}

		ModelObject FindLayoutRoot ()
		{
			ModelObject root = this;
			while (root.Parent != null && !(root is ProxiedViewController) && !(root.Parent is IosDocument))
				root = root.Parent;
			return root;
		}

		/// <summary>
		/// One axis: the edges, centre and size the constraints give (an aspect ratio against the
		/// other axis's size when nothing else gives the size), then the size and the position.
		/// </summary>
		void Solve (Constraint [] constraints, IDictionary<string, ModelObject> lookup, ProxiedView superview, bool horizontal, float oldPosition, float oldSize, float otherAxisSize, out float position, out float size)
		{
			float? min = null, max = null, center = null, length = null, aspect = null;
			var sizeAttribute = horizontal ? LayoutAttribute.Width : LayoutAttribute.Height;
			var otherSizeAttribute = horizontal ? LayoutAttribute.Height : LayoutAttribute.Width;
			foreach (var c in constraints) {
				LayoutAttribute attribute;
				float? value;
				if (c.FirstItemOrHolder == Id) {
					attribute = c.FirstAttribute;
					if (c.SecondItem == Id) {
						if (c.FirstAttribute == sizeAttribute && c.SecondAttribute == otherSizeAttribute)
							aspect = otherAxisSize * c.Multiplier + c.Constant;
						else if (c.SecondAttribute == sizeAttribute && c.FirstAttribute == otherSizeAttribute && c.Multiplier != 0)
							aspect = (otherAxisSize - c.Constant) / c.Multiplier;
						continue;
					}
					if (string.IsNullOrEmpty (c.SecondItem) || c.SecondAttribute == LayoutAttribute.NotAnAttribute) {
						value = c.Constant;
					} else {
						var other = ValueOf (lookup, c.SecondItem, c.SecondAttribute, superview);
						value = other * c.Multiplier + c.Constant;
					}
				} else {
					attribute = c.SecondAttribute;
					var other = ValueOf (lookup, c.FirstItemOrHolder, c.FirstAttribute, superview);
					if (!other.HasValue || c.Multiplier == 0)
						continue;
					value = (other - c.Constant) / c.Multiplier;
				}
				if (!value.HasValue)
					continue;

				switch (attribute & (LayoutAttribute) 0xFF) {
				case LayoutAttribute.Left:
				case LayoutAttribute.Leading:
					if (horizontal) min = value;
					break;
				case LayoutAttribute.Right:
				case LayoutAttribute.Trailing:
					if (horizontal) max = value;
					break;
				case LayoutAttribute.CenterX:
					if (horizontal) center = value;
					break;
				case LayoutAttribute.Width:
					if (horizontal) length = value;
					break;
				case LayoutAttribute.Top:
					if (!horizontal) min = value;
					break;
				case LayoutAttribute.Bottom:
					if (!horizontal) max = value;
					break;
				case LayoutAttribute.CenterY:
					if (!horizontal) center = value;
					break;
				case LayoutAttribute.Height:
					if (!horizontal) length = value;
					break;
				}
			}

			if (length.HasValue)
				size = length.Value;
			else if (min.HasValue && max.HasValue)
				size = max.Value - min.Value;
			else if (min.HasValue && center.HasValue)
				size = 2 * (center.Value - min.Value);
			else if (max.HasValue && center.HasValue)
				size = 2 * (max.Value - center.Value);
			else if (aspect.HasValue)
				size = aspect.Value;
			else
				size = oldSize;

			if (min.HasValue)
				position = min.Value;
			else if (max.HasValue)
				position = max.Value - size;
			else if (center.HasValue)
				position = center.Value - size / 2;
			else
				position = oldPosition;
		}

		/// <summary>
		/// The value of an attribute of another item, in the superview's coordinates: the
		/// superview's own bounds (less its layout margins for a margin attribute), a sibling's
		/// frame, or a layout guide's extent. Items elsewhere in the tree are not resolved.
		/// </summary>
		float? ValueOf (IDictionary<string, ModelObject> lookup, string id, LayoutAttribute attribute, ProxiedView superview)
		{
			ModelObject item;
			if (string.IsNullOrEmpty (id) || !lookup.TryGetValue (id, out item))
				return null;

			var margin = (attribute & ~(LayoutAttribute) 0xFF) != 0;
			var plain = attribute & (LayoutAttribute) 0xFF;
			var superSize = superview.Frame.Size;

			RectangleF rect;
			float inset = 0;
			if (item == superview) {
				rect = new RectangleF (PointF.Empty, superSize);
				if (margin)
					inset = superview.Parent is ProxiedViewController ? 16 : 8;
			} else if (item is LayoutGuide) {
				var guide = (LayoutGuide) item;
				rect = guide.IsBottom
					? new RectangleF (0, superSize.Height - guide.Length, superSize.Width, guide.Length)
					: new RectangleF (0, 0, superSize.Width, guide.Length);
			} else if (item is ProxiedView && item.Parent == superview) {
				rect = ((ProxiedView) item).Frame;
			} else {
				return null;
			}

			switch (plain) {
			case LayoutAttribute.Left:
			case LayoutAttribute.Leading: return rect.Left + inset;
			case LayoutAttribute.Right:
			case LayoutAttribute.Trailing: return rect.Right - inset;
			case LayoutAttribute.CenterX: return rect.Left + rect.Width / 2;
			case LayoutAttribute.Width: return rect.Width - 2 * inset;
			case LayoutAttribute.Top: return rect.Top + inset;
			case LayoutAttribute.Bottom: return rect.Bottom - inset;
			case LayoutAttribute.CenterY: return rect.Top + rect.Height / 2;
			case LayoutAttribute.Height: return rect.Height - 2 * inset;
			default: return null;
			}
		}

		void WriteFrame (RectangleF frame)
		{
			var target = Element;
			var sizeClass = CurrentSizeClass;
			if (sizeClass != SizeClass.Any) {
				target = GetVariation (sizeClass);
				if (target == null) {
					target = new XElement ("variation", new XAttribute ("key", sizeClass.ToVariationKey ()));
					Element.Add (target);
				}
			}
			var rect = target.Elements ("rect").FirstOrDefault (r => (string) r.Attribute ("key") == "frame");
			if (rect == null) {
				rect = new XElement ("rect", new XAttribute ("key", "frame"));
				target.AddFirst (rect);
			}
			rect.SetAttributeValue ("x", frame.X.ToDesignerString ());
			rect.SetAttributeValue ("y", frame.Y.ToDesignerString ());
			rect.SetAttributeValue ("width", frame.Width.ToDesignerString ());
			rect.SetAttributeValue ("height", frame.Height.ToDesignerString ());
		}

		/// <summary>
		/// Whether the holder's variations install the object with the given id, by the
		/// include/exclude references of its &lt;mask key="…"&gt;: the current size class's
		/// variation decides first, then the default one; installed when neither mentions it.
		/// </summary>
		internal static bool IsInstalled (XElement holder, string maskKey, string id, SizeClass sizeClass)
		{
			if (holder == null || string.IsNullOrEmpty (id))
				return true;
			bool? result = null;
			if (sizeClass != SizeClass.Any)
				result = MaskState (SizeClass.FindVariation (holder, sizeClass), maskKey, id);
			if (result == null)
				result = MaskState (SizeClass.FindVariation (holder, SizeClass.Any), maskKey, id);
			return result ?? true;
		}

		static bool? MaskState (XElement variation, string maskKey, string id)
		{
			var mask = variation?.Elements ("mask").FirstOrDefault (m => (string) m.Attribute ("key") == maskKey);
			if (mask == null)
				return null;
			if (mask.Elements ("include").Any (e => (string) e.Attribute ("reference") == id))
				return true;
			if (mask.Elements ("exclude").Any (e => (string) e.Attribute ("reference") == id))
				return false;
			return null;
		}

		protected override void OnElementChanged ()
		{
			base.OnElementChanged ();
			var xml = Element;
			translatesAutoresizingMask = xml.BoolAttributeOrNull ("translatesAutoresizingMaskIntoConstraints");
			HasPlaceholderIntrinsicWidth = xml?.Attribute ("placeholderIntrinsicWidth") != null;
			HasPlaceholderIntrinsicHeight = xml?.Attribute ("placeholderIntrinsicHeight") != null;
		}

		protected override void KeepElementValues ()
		{
			base.KeepElementValues ();
			installed = Installed;
		}
	}
}
