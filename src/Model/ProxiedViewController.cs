using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace MonoTouch.Design
{
	[Serializable]
	public class ProxiedViewController : ProxiedUiKitObject
	{
		ProxiedNavigationItem navigationItem;
		Segue [] segues;

		/// <summary>
		/// The root view (the child view with key "view").
		/// </summary>
		public ProxiedView View {
			get { return ChildByKey<ProxiedView> ("view"); }
		}

		public ProxiedView TabBarItem {
			get { return ChildByKey<ProxiedView> ("tabBarItem"); }
		}

		public ProxiedNavigationItem NavigationItem {
			get { return navigationItem ?? ChildByKey<ProxiedNavigationItem> ("navigationItem"); }
			set {
				navigationItem = value;
				if (value != null)
					value.Parent = this;
			}
		}

		public LayoutGuides LayoutGuides {
			get { return Children.OfType<LayoutGuides> ().FirstOrDefault (); }
		}

		public ToolbarItems ToolbarItems {
			get { return Children.OfType<ToolbarItems> ().FirstOrDefault (); }
		}

		/// <summary>
		/// The segues of the element's &lt;connections&gt;.
		/// </summary>
		public Segue [] Segues {
			get { return segues ?? ReadSegues (); }
		}

		public RectangleF StatusBarFrame { get; set; }

		/// <summary>
		/// Where the simulated top bar lies: under the status bar, across the frame, 44 points
		/// high (74 with a prompt); empty without a top bar.
		/// </summary>
		public RectangleF TopBarFrame {
			get {
				var metrics = EffectiveMetrics;
				if (metrics.TopBar == null)
					return RectangleF.Empty;
				return new RectangleF (0, metrics.StatusBar != null ? 20 : 0, Frame.Width, metrics.TopBar.Height);
			}
		}

		/// <summary>
		/// Where the simulated bottom bar lies: at the bottom of the frame, 49 points high for a tab
		/// bar and 44 for a toolbar; empty without a bottom bar.
		/// </summary>
		public RectangleF BottomBarFrame {
			get {
				var metrics = EffectiveMetrics;
				if (metrics.BottomBar == null)
					return RectangleF.Empty;
				var height = metrics.BottomBar.Height;
				return new RectangleF (0, Frame.Height - height, Frame.Width, height);
			}
		}

		SimulatedMetricsContainer EffectiveMetrics {
			get {
				var doc = Storyboard;
				return doc != null ? doc.CalculateMetrics (this) : SimulatedMetrics;
			}
		}

		Segue [] ReadSegues ()
		{
			var connections = Connections;
			if (connections == null)
				return new Segue [0];
			return connections.Elements ("segue")
				.Select (e => new Segue { Kind = e.AttributeOrDefault ("kind"), Relationship = e.AttributeOrDefault ("relationship"), Destination = e.AttributeOrDefault ("destination") })
				.ToArray ();
		}

		protected override void KeepElementValues ()
		{
			base.KeepElementValues ();
			segues = Segues;
		}
	}

	/// <summary>
	/// A controller's &lt;layoutGuides&gt; list.
	/// </summary>
	[Serializable]
	public class LayoutGuides : ModelObject, IEnumerable<LayoutGuide>
	{
		public IEnumerator<LayoutGuide> GetEnumerator ()
		{
			return Children.OfType<LayoutGuide> ().GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}
	}

	/// <summary>
	/// A &lt;viewControllerLayoutGuide type="top|bottom"/&gt;; ProxiedObject is the native
	/// IUILayoutSupport and Length its length after rendering.
	/// </summary>
	[Serializable]
	public class LayoutGuide : ProxiedUiKitObject
	{
		public float Length { get; set; }

		public bool IsBottom { get; private set; }

		protected override void OnElementChanged ()
		{
			base.OnElementChanged ();
			IsBottom = Element.AttributeOrDefault ("type") == "bottom";
		}
	}

	/// <summary>
	/// A controller's &lt;toolbarItems&gt; list of bar button items.
	/// </summary>
	[Serializable]
	public class ToolbarItems : ModelObject, IEnumerable<ProxiedView>
	{
		public int Count {
			get { return Children.OfType<ProxiedView> ().Count (); }
		}

		public ProxiedView [] ToArray ()
		{
			return Children.OfType<ProxiedView> ().ToArray ();
		}

		public IEnumerator<ProxiedView> GetEnumerator ()
		{
			return Children.OfType<ProxiedView> ().GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}
	}
}
