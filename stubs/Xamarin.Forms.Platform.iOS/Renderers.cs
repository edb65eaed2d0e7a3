// Stand-in for the Forms iOS platform assembly: renderers whose native views mirror the laid-out elements (frame = bounds, background colour).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CoreGraphics;
using UIKit;

namespace Xamarin.Forms.Platform.iOS
{
	public interface IVisualElementRenderer : IDisposable
	{
		UIView NativeView { get; }
	}

	/// <summary>
	/// Keeps a native view in step with an element: its frame is the element's bounds, its
	/// background the element's colour, its subviews the views of the element's visual children,
	/// in order. The toolkit raises a change for every new bound when it lays the page out.
	/// </summary>
	class ElementViewTracker : IDisposable
	{
		readonly VisualElement element;
		readonly UIView view;
		readonly UIColor defaultBackground;
		readonly Dictionary<VisualElement, IVisualElementRenderer> children = new Dictionary<VisualElement, IVisualElementRenderer> ();

		public ElementViewTracker (VisualElement element, UIView view, UIColor defaultBackground)
		{
			this.element = element;
			this.view = view;
			this.defaultBackground = defaultBackground;

			foreach (var child in ((IElementController) element).LogicalChildren.OfType<VisualElement> ())
				AddChild (child);
			OrderSubviews ();
			UpdateFrame ();
			UpdateBackgroundColor ();
			UpdateVisibility ();
			UpdateOpacity ();

			element.PropertyChanged += OnPropertyChanged;
			element.ChildAdded += OnChildAdded;
			element.ChildRemoved += OnChildRemoved;
		}

		void OnPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			var name = e.PropertyName;
			if (name == VisualElement.XProperty.PropertyName || name == VisualElement.YProperty.PropertyName
				|| name == VisualElement.WidthProperty.PropertyName || name == VisualElement.HeightProperty.PropertyName)
				UpdateFrame ();
			else if (name == VisualElement.BackgroundColorProperty.PropertyName || name == BoxView.ColorProperty.PropertyName)
				UpdateBackgroundColor ();
			else if (name == VisualElement.IsVisibleProperty.PropertyName)
				UpdateVisibility ();
			else if (name == VisualElement.OpacityProperty.PropertyName)
				UpdateOpacity ();
		}

		void OnChildAdded (object sender, ElementEventArgs e)
		{
			if (e.Element is VisualElement child && !children.ContainsKey (child)) {
				AddChild (child);
				OrderSubviews ();
			}
		}

		void OnChildRemoved (object sender, ElementEventArgs e)
		{
			if (e.Element is VisualElement child && children.TryGetValue (child, out var renderer)) {
				children.Remove (child);
				renderer.NativeView.RemoveFromSuperview ();
				Platform.SetRenderer (child, null);
				renderer.Dispose ();
			}
		}

		void AddChild (VisualElement child)
		{
			var renderer = Platform.CreateRenderer (child);
			Platform.SetRenderer (child, renderer);
			children.Add (child, renderer);
		}

		/// <summary>
		/// Subviews in the order of the logical children, so later children draw over earlier ones.
		/// </summary>
		void OrderSubviews ()
		{
			foreach (var renderer in children.Values)
				renderer.NativeView.RemoveFromSuperview ();
			foreach (var child in ((IElementController) element).LogicalChildren.OfType<VisualElement> ()) {
				if (children.TryGetValue (child, out var renderer))
					view.AddSubview (renderer.NativeView);
			}
		}

		void UpdateFrame ()
		{
			// Width and height are -1 until the element is first laid out.
			var bounds = element.Bounds;
			view.Frame = new CGRect ((nfloat) bounds.X, (nfloat) bounds.Y, (nfloat) Math.Max (0, bounds.Width), (nfloat) Math.Max (0, bounds.Height));
		}

		void UpdateBackgroundColor ()
		{
			// A box view is filled with its colour; any other element with its background colour.
			var color = element.BackgroundColor;
			if (element is BoxView box && !box.Color.IsDefault)
				color = box.Color;
			view.BackgroundColor = color.IsDefault ? defaultBackground : UIColor.FromRGBA ((nfloat) color.R, (nfloat) color.G, (nfloat) color.B, (nfloat) color.A);
		}

		void UpdateVisibility ()
		{
			view.Hidden = !element.IsVisible;
		}

		void UpdateOpacity ()
		{
			view.Alpha = (nfloat) element.Opacity;
		}

		public void Dispose ()
		{
			element.PropertyChanged -= OnPropertyChanged;
			element.ChildAdded -= OnChildAdded;
			element.ChildRemoved -= OnChildRemoved;
			foreach (var pair in children) {
				Platform.SetRenderer (pair.Key, null);
				pair.Value.Dispose ();
			}
			children.Clear ();
		}
	}

	/// <summary>
	/// Renderer of a view or layout: a plain native view, clear unless the element has a colour.
	/// </summary>
	public class ViewRenderer : IVisualElementRenderer
	{
		readonly ElementViewTracker tracker;

		internal ViewRenderer (VisualElement element)
		{
			NativeView = new UIView ();
			tracker = new ElementViewTracker (element, NativeView, UIColor.Clear);
		}

		public UIView NativeView { get; private set; }

		public void Dispose ()
		{
			tracker.Dispose ();
		}
	}

	/// <summary>
	/// Renderer of a page: a view controller whose view shows the page, white unless the page has
	/// a colour, as iOS pages are.
	/// </summary>
	public class PageRenderer : UIViewController, IVisualElementRenderer
	{
		readonly ElementViewTracker tracker;

		internal PageRenderer (VisualElement element)
		{
			View = new UIView ();
			tracker = new ElementViewTracker (element, View, UIColor.White);
		}

		public UIView NativeView {
			get { return View; }
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
				tracker.Dispose ();
			base.Dispose (disposing);
		}
	}
}
