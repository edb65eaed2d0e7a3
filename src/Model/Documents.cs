using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// A storyboard or xib &lt;document&gt;. Its children are the top-level objects (xib) or the
	/// scenes (storyboard).
	/// </summary>
	[Serializable]
	public class IosDocument : ModelObject
	{
		SimulatedMetricsContainer defaultSimulatedMetrics;

		public bool UseAutolayout { get; private set; }

		/// <summary>
		/// The document uses size classes (useTraitCollections="YES").
		/// </summary>
		public bool UseSizeClasses { get; private set; }

		/// <summary>
		/// Xcode 8 documents carry a &lt;device&gt; element, the device they are viewed as.
		/// </summary>
		public bool IsXcode8Format { get; private set; }

		public DeviceFamily TargetRuntime { get; private set; } = DeviceFamily.iPhone;

		/// <summary>
		/// The size class the document is shown in.
		/// </summary>
		public override SizeClass CurrentSizeClass {
			get { return SizeClass.Any; }
		}

		/// <summary>
		/// The document's &lt;simulatedMetricsContainer key="defaultSimulatedMetrics"&gt;, or, in
		/// the Xcode 8 format, the metrics of its &lt;device&gt;; null when it has neither.
		/// </summary>
		public SimulatedMetricsContainer DefaultSimulatedMetrics {
			get { return defaultSimulatedMetrics; }
		}

		/// <summary>
		/// Puts a model in place of the top-level object (xib object or scene) with the same id,
		/// at its position; a new id is added at the end.
		/// </summary>
		public void ReplaceToplevelById (string id, ModelObject model)
		{
			var index = -1;
			for (int i = Children.Count - 1; i >= 0; i--) {
				var child = Children [i];
				if (child == model || (id != null && child.Id == id)) {
					index = i;
					Children.RemoveAt (i);
				}
			}
			if (model == null)
				return;
			if (index < 0)
				Children.Add (model);
			else
				Children.Insert (index, model);
			model.Parent = this;
		}

		public ModelObject FindById (string id)
		{
			if (string.IsNullOrEmpty (id))
				return null;
			return WalkChildren ().FirstOrDefault (m => m.Id == id);
		}

		/// <summary>
		/// The metrics an object is rendered with: its own, then for a storyboard controller what
		/// its containers imply (a navigation controller's bar and toolbar, a tab bar controller's
		/// tab bar, passed on along push segues), then the document defaults. A controller of a
		/// phone or pad document shows a status bar unless something says otherwise.
		/// </summary>
		public SimulatedMetricsContainer CalculateMetrics (ProxiedUiKitObject model)
		{
			var result = model.SimulatedMetrics.Clone ();

			var controller = model as ProxiedViewController;
			if (controller != null && this is Storyboard)
				Inherit (result, InferFromContainers (controller, new HashSet<ProxiedViewController> ()));

			var defaults = DefaultSimulatedMetrics;
			if (defaults != null) {
				Inherit (result, defaults);
				if (result.Orientation == null)
					result.Orientation = defaults.Orientation;
				if (result.Destination == null)
					result.Destination = defaults.Destination;
			}

			if (!result.StatusBarSet && controller != null && (TargetRuntime == DeviceFamily.iPhone || TargetRuntime == DeviceFamily.Pad))
				result.StatusBar = new SimulatedStatusBarMetrics ();

			return result;
		}

		SimulatedMetricsContainer InferFromContainers (ProxiedViewController controller, HashSet<ProxiedViewController> visited)
		{
			var result = new SimulatedMetricsContainer ();
			if (string.IsNullOrEmpty (controller.Id) || !visited.Add (controller))
				return result;

			foreach (var source in WalkChildren ().OfType<ProxiedViewController> ()) {
				foreach (var segue in source.Segues.Where (s => s.Destination == controller.Id)) {
					var navigation = source as ProxiedNavigationController;
					if (segue.RichKind == "root" && navigation != null) {
						if (!result.TopBarSet) {
							result.TopBarSet = true;
							result.TopBar = navigation.NavigationBarHidden ? null : new SimulatedTopBarMetrics { Kind = "simulatedNavigationBarMetrics" };
						}
						if (!result.BottomBarSet && !navigation.ToolbarHidden) {
							result.BottomBarSet = true;
							result.BottomBar = new SimulatedBottomBarMetrics { Kind = "simulatedToolbarMetrics" };
						}
						Inherit (result, InferFromContainers (source, visited));
					} else if (segue.RichKind == "tab" && source is ProxiedTabBarController) {
						if (!result.BottomBarSet) {
							result.BottomBarSet = true;
							result.BottomBar = new SimulatedBottomBarMetrics { Kind = "simulatedTabBarMetrics" };
						}
					} else if (segue.Kind == "push" || segue.Kind == "show") {
						Inherit (result, InferFromContainers (source, visited));
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Takes the bars that result leaves to the default from <paramref name="from"/>.
		/// </summary>
		static void Inherit (SimulatedMetricsContainer result, SimulatedMetricsContainer from)
		{
			if (!result.StatusBarSet && from.StatusBarSet) {
				result.StatusBarSet = true;
				result.StatusBar = from.StatusBar;
			}
			if (!result.TopBarSet && from.TopBarSet) {
				result.TopBarSet = true;
				result.TopBar = from.TopBar;
			}
			if (!result.BottomBarSet && from.BottomBarSet) {
				result.BottomBarSet = true;
				result.BottomBar = from.BottomBar;
			}
		}

		protected override void OnElementChanged ()
		{
			base.OnElementChanged ();
			var xml = Element;
			UseAutolayout = xml.AttributeOrDefault ("useAutolayout", false);
			UseSizeClasses = xml.AttributeOrDefault ("useTraitCollections", false);
			var device = xml?.Element ("device");
			IsXcode8Format = device != null;
			TargetRuntime = ParseTargetRuntime (xml.AttributeOrDefault ("targetRuntime"), xml.AttributeOrDefault ("type"));

			var container = xml?.Elements ("simulatedMetricsContainer").FirstOrDefault (e => (string) e.Attribute ("key") == "defaultSimulatedMetrics");
			if (container != null)
				defaultSimulatedMetrics = SimulatedMetricsContainer.FromElement (container);
			else if (device != null)
				defaultSimulatedMetrics = SimulatedMetricsContainer.FromDevice (device);
			else
				defaultSimulatedMetrics = null;
		}

		/// <summary>
		/// "iOS.CocoaTouch" (phone), "iOS.CocoaTouch.iPad", "AppleTV" and "watchKit"; without one,
		/// the document type tells watch and TV documents apart.
		/// </summary>
		internal static DeviceFamily ParseTargetRuntime (string targetRuntime, string documentType)
		{
			switch (targetRuntime) {
			case "iOS.CocoaTouch.iPad": return DeviceFamily.Pad;
			case "iOS.CocoaTouch": return DeviceFamily.iPhone;
			case "AppleTV": return DeviceFamily.TV;
			case "watchKit": return DeviceFamily.Watch;
			}
			if (documentType != null && documentType.Contains ("WatchKit"))
				return DeviceFamily.Watch;
			if (documentType != null && documentType.Contains ("AppleTV"))
				return DeviceFamily.TV;
			return DeviceFamily.iPhone;
		}
	}

	[Serializable]
	public class Storyboard : IosDocument
	{
		[NonSerialized]
		object globalTintColor;

		public IEnumerable<Scene> Scenes {
			get { return Children.OfType<Scene> ().ToArray (); }
		}

		/// <summary>
		/// The document's tint colour (a native UIColor), set by the parser.
		/// </summary>
		public object GlobalTintColor {
			get { return globalTintColor; }
			set { globalTintColor = value; }
		}
	}

	[Serializable]
	public class Xib : IosDocument
	{
		/// <summary>
		/// The top-level objects, in document order.
		/// </summary>
		public IEnumerable<ModelObject> Objects {
			get { return Children.ToArray (); }
		}
	}

	/// <summary>
	/// A storyboard &lt;scene&gt;. Its frame is the canvas location, sized by the renderer.
	/// </summary>
	[Serializable]
	public class Scene : VisualObject
	{
		public ProxiedViewController ViewController {
			get { return Children.OfType<ProxiedViewController> ().FirstOrDefault (); }
		}

		protected override RectangleF ReadFrame ()
		{
			var location = Element.SafeElementByKey ("canvasLocation");
			if (location == null)
				return RectangleF.Empty;
			return new RectangleF (location.AttributeOrDefault ("x", 0f), location.AttributeOrDefault ("y", 0f), 0, 0);
		}
	}

	public static class ModelObjectSorter
	{
		/// <summary>
		/// Orders the models so that the scene a segue leads to comes before the scene it starts
		/// from (a tab bar or navigation controller is rendered after its children, which it
		/// embeds); otherwise the order is kept. Destinations are looked up in the storyboard.
		/// </summary>
		public static IEnumerable<ModelObject> SortBySegue (IEnumerable<ModelObject> models, Storyboard storyboard)
		{
			var list = models.ToList ();
			var result = new List<ModelObject> ();
			var visited = new HashSet<ModelObject> ();

			Action<ModelObject> visit = null;
			visit = m => {
				if (!visited.Add (m))
					return;
				foreach (var vc in new [] { m }.Concat (m.WalkChildren ()).OfType<ProxiedViewController> ()) {
					foreach (var segue in vc.Segues) {
						var destination = storyboard?.FindById (segue.Destination);
						for (var d = destination; d != null; d = d.Parent) {
							if (d != m && list.Contains (d)) {
								visit (d);
								break;
							}
						}
					}
				}
				result.Add (m);
			};

			foreach (var m in list)
				visit (m);
			return result;
		}
	}

	/// <summary>
	/// A document's &lt;dependencies&gt; (deployment target, development tool and plug-in), which
	/// ServerTypeSystem names; nothing is read from them.
	/// </summary>
	[Serializable]
	public class Dependencies
	{
	}

	[Serializable]
	public class Deployment
	{
	}

	[Serializable]
	public class Development
	{
	}

	[Serializable]
	public class Plugin
	{
	}
}
