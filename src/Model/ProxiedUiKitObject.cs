using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// An &lt;outlet property="…" destination="…"/&gt; connection.
	/// </summary>
	[Serializable]
	public class Outlet
	{
		public string Property { get; set; }
		public string Destination { get; set; }
	}

	/// <summary>
	/// A &lt;segue destination="…" kind="…" relationship="…"/&gt; connection.
	/// </summary>
	[Serializable]
	public class Segue
	{
		public string Kind { get; set; }
		public string Relationship { get; set; }
		public string Destination { get; set; }

		/// <summary>
		/// The kind with relationships told apart: "tab" for a tab bar controller's children,
		/// "root" for a navigation controller's root, the relationship name for other
		/// relationships, otherwise the kind ("show", "push", "modal", …).
		/// </summary>
		public string RichKind {
			get {
				if (Kind != "relationship")
					return Kind;
				switch (Relationship) {
				case "viewControllers": return "tab";
				case "rootViewController": return "root";
				default: return Relationship;
				}
			}
		}
	}

	/// <summary>
	/// A model that stands for a native UIKit (or WatchKit) object.
	/// </summary>
	[Serializable]
	public class ProxiedUiKitObject : VisualObject
	{
		[NonSerialized]
		object proxiedObject;
		string customClass;
		Outlet [] outlets;
		SimulatedMetricsContainer simulatedMetrics;

		/// <summary>
		/// The live native object (view, controller, item, gesture recognizer, …).
		/// </summary>
		public object ProxiedObject {
			get { return proxiedObject; }
			set { proxiedObject = value; }
		}

		public string CustomClass {
			get { return customClass; }
		}

		/// <summary>
		/// The custom class when there is one, otherwise the native class name.
		/// </summary>
		public string DisplayClassName {
			get {
				if (!string.IsNullOrEmpty (customClass))
					return customClass;
				if (proxiedObject != null)
					return proxiedObject.GetType ().Name;
				return string.IsNullOrEmpty (ElementName) ? GetType ().Name : "UI" + ElementName.ToPascalCase ();
			}
		}

		public DeviceFamily TargetRuntime {
			get {
				var doc = Storyboard;
				return doc != null ? doc.TargetRuntime : DefaultTargetRuntime;
			}
		}

		protected virtual DeviceFamily DefaultTargetRuntime {
			get { return DeviceFamily.iPhone; }
		}

		public bool IsWatchKitStoryboard {
			get { return TargetRuntime == DeviceFamily.Watch; }
		}

		public bool IsTVStoryboard {
			get { return TargetRuntime == DeviceFamily.TV; }
		}

		/// <summary>
		/// Whether the element carries any simulated metrics of its own.
		/// </summary>
		public bool HasSimulatedMetrics {
			get { return !SimulatedMetrics.IsEmpty; }
		}

		/// <summary>
		/// The element's own simulated metrics, never null (empty when it has none).
		/// </summary>
		public SimulatedMetricsContainer SimulatedMetrics {
			get {
				if (Element == null)
					return simulatedMetrics ?? new SimulatedMetricsContainer ();
				return SimulatedMetricsContainer.FromElement (Element);
			}
		}

		/// <summary>
		/// The outlets of the element's &lt;connections&gt;.
		/// </summary>
		public Outlet [] Outlets {
			get { return outlets ?? ReadOutlets (); }
		}

		/// <summary>
		/// Hands the named property to the action as an element: a child element whose key is the
		/// name, or, for an attribute, an element with the attribute's name and value.
		/// </summary>
		public void IfHasProperty (string name, Action<XElement> action)
		{
			var xml = Element;
			if (xml == null)
				return;
			var attribute = xml.Attribute (name);
			if (attribute != null) {
				action (new XElement (name, attribute.Value));
				return;
			}
			var child = xml.ElementByKey (name);
			if (child != null)
				action (child);
		}

		/// <summary>
		/// The subviews that are installed for the current size class.
		/// </summary>
		public IEnumerable<ProxiedView> InstalledSubviews {
			get { return SubviewsForInstallation ().Where (v => v.Installed); }
		}

		internal virtual ProxiedView [] SubviewsForInstallation ()
		{
			return new ProxiedView [0];
		}

		internal XElement Connections {
			get { return Element?.Element ("connections"); }
		}

		Outlet [] ReadOutlets ()
		{
			var connections = Connections;
			if (connections == null)
				return new Outlet [0];
			return connections.Elements ("outlet")
				.Select (e => new Outlet { Property = e.AttributeOrDefault ("property"), Destination = e.AttributeOrDefault ("destination") })
				.ToArray ();
		}

		protected override void OnElementChanged ()
		{
			base.OnElementChanged ();
			customClass = Element.AttributeOrDefault ("customClass");
		}

		protected override void KeepElementValues ()
		{
			base.KeepElementValues ();
			outlets = Outlets;
			simulatedMetrics = SimulatedMetrics;
		}
	}
}
