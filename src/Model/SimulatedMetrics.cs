using System;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// The simulated metrics a controller or view is shown with. On an object they are keyed
	/// "simulatedStatusBarMetrics", "simulatedTopBarMetrics", "simulatedBottomBarMetrics",
	/// "simulatedOrientationMetrics" and "simulatedDestinationMetrics"; in a document's
	/// &lt;simulatedMetricsContainer key="defaultSimulatedMetrics"&gt; they are keyed "statusBar",
	/// "topBar", "bottomBar", "orientation" and "destination". A &lt;nil&gt; element sets a part to
	/// none.
	/// </summary>
	[Serializable]
	public class SimulatedMetricsContainer
	{
		public SimulatedStatusBarMetrics StatusBar { get; internal set; }
		public SimulatedTopBarMetrics TopBar { get; internal set; }
		public SimulatedBottomBarMetrics BottomBar { get; internal set; }
		public SimulatedOrientationMetrics Orientation { get; internal set; }
		public SimulatedDestinationMetrics Destination { get; internal set; }

		/// <summary>
		/// Whether a top bar (or none) was given, rather than left to the default.
		/// </summary>
		public bool TopBarSet { get; internal set; }

		internal bool StatusBarSet { get; set; }
		internal bool BottomBarSet { get; set; }

		internal bool IsEmpty {
			get { return !StatusBarSet && !TopBarSet && !BottomBarSet && Orientation == null && Destination == null; }
		}

		internal SimulatedMetricsContainer Clone ()
		{
			return (SimulatedMetricsContainer) MemberwiseClone ();
		}

		internal static SimulatedMetricsContainer FromElement (XElement owner)
		{
			var result = new SimulatedMetricsContainer ();
			if (owner == null)
				return result;

			var statusBar = Part (owner, "simulatedStatusBarMetrics", "statusBar");
			if (statusBar != null) {
				result.StatusBarSet = true;
				if (statusBar.Name.LocalName != "nil")
					result.StatusBar = new SimulatedStatusBarMetrics ();
			}

			var topBar = Part (owner, "simulatedTopBarMetrics", "topBar");
			if (topBar != null) {
				result.TopBarSet = true;
				if (topBar.Name.LocalName != "nil")
					result.TopBar = new SimulatedTopBarMetrics {
						Kind = topBar.Name.LocalName,
						Prompted = topBar.AttributeOrDefault ("prompted", false),
						Translucent = topBar.BoolAttributeOrNull ("translucent"),
					};
			}

			var bottomBar = Part (owner, "simulatedBottomBarMetrics", "bottomBar");
			if (bottomBar != null) {
				result.BottomBarSet = true;
				if (bottomBar.Name.LocalName != "nil")
					result.BottomBar = new SimulatedBottomBarMetrics {
						Kind = bottomBar.Name.LocalName,
						Translucent = bottomBar.BoolAttributeOrNull ("translucent"),
					};
			}

			var orientation = Part (owner, "simulatedOrientationMetrics", "orientation");
			if (orientation != null && orientation.Name.LocalName != "nil")
				result.Orientation = new SimulatedOrientationMetrics { Orientation = orientation.AttributeOrDefault ("orientation") };

			var destination = Part (owner, "simulatedDestinationMetrics", "destination");
			if (destination != null)
				result.Destination = SimulatedDestinationMetrics.FromElement (destination, owner);

			return result;
		}

		/// <summary>
		/// The defaults of an Xcode 8 document, from its &lt;device id="retina4_7"
		/// orientation="portrait"&gt; element.
		/// </summary>
		internal static SimulatedMetricsContainer FromDevice (XElement device)
		{
			var result = new SimulatedMetricsContainer ();
			var orientation = device.AttributeOrDefault ("orientation");
			if (orientation != null)
				result.Orientation = new SimulatedOrientationMetrics { Orientation = orientation };
			var id = device.AttributeOrDefault ("id");
			if (id != null)
				result.Destination = new SimulatedScreenMetrics { Type = ScreenTypeForDevice (id) };
			return result;
		}

		static string ScreenTypeForDevice (string id)
		{
			switch (id) {
			case "retina3_5": return "retina3.5";
			case "retina4_0": return "retina4";
			case "retina4_7": return "retina47";
			case "retina5_5": return "retina55";
			default: return id.StartsWith ("ipad", StringComparison.OrdinalIgnoreCase) ? "iPad" : id;
			}
		}

		static XElement Part (XElement owner, string objectKey, string containerKey)
		{
			return owner.Elements ().FirstOrDefault (e => {
				var key = (string) e.Attribute ("key");
				return key == objectKey || key == containerKey;
			});
		}
	}

	[Serializable]
	public class SimulatedStatusBarMetrics
	{
	}

	[Serializable]
	public class SimulatedTopBarMetrics
	{
		/// <summary>
		/// The element name, e.g. "simulatedNavigationBarMetrics".
		/// </summary>
		public string Kind { get; set; }
		public bool Prompted { get; set; }
		public bool? Translucent { get; set; }

		public bool IsTranslucentWithDefault (bool defaultValue)
		{
			return Translucent ?? defaultValue;
		}

		public float Height {
			get { return Prompted ? 74 : 44; }
		}
	}

	[Serializable]
	public class SimulatedBottomBarMetrics
	{
		/// <summary>
		/// The element name, "simulatedTabBarMetrics" or "simulatedToolbarMetrics".
		/// </summary>
		public string Kind { get; set; }
		public bool? Translucent { get; set; }

		/// <summary>
		/// Bars are translucent unless the document says otherwise.
		/// </summary>
		public bool IsTranslucent {
			get { return Translucent ?? true; }
		}

		public float Height {
			get { return Kind == "simulatedTabBarMetrics" ? 49 : 44; }
		}
	}

	[Serializable]
	public class SimulatedOrientationMetrics
	{
		/// <summary>
		/// "portrait", "portraitUpsideDown", "landscapeLeft", "landscapeRight", or null for the
		/// default (portrait).
		/// </summary>
		public string Orientation { get; set; }

		public bool IsPortrait {
			get { return Orientation == null || Orientation.StartsWith ("portrait", StringComparison.Ordinal); }
		}
	}

	/// <summary>
	/// Base of the simulated destinations (screen, freeform, split view, modal sheet).
	/// </summary>
	[Serializable]
	public abstract class SimulatedDestinationMetrics
	{
		internal static SimulatedDestinationMetrics FromElement (XElement element, XElement owner)
		{
			switch (element.Name.LocalName) {
			case "simulatedScreenMetrics":
				return new SimulatedScreenMetrics { Type = element.AttributeOrDefault ("type") };
			case "freeformSimulatedSizeMetrics":
				return new SimulatedFreeformSizeMetrics { Size = owner.GetSize ("freeformSize") ?? SizeF.Empty };
			case "splitViewDetailSimulatedSizeMetrics":
				return new SimulatedSplitViewDetailSizeMetrics ();
			case "splitViewMasterSimulatedSizeMetrics":
				return new SimulatedSplitViewMasterSizeMetrics ();
			case "modalPageSheetSimulatedSizeMetrics":
				return new SimulatedModalPageSheetMetrics ();
			case "modalFormSheetSimulatedSizeMetrics":
				return new SimulatedModalFormSheetMetrics ();
			default:
				return null;
			}
		}
	}

	/// <summary>
	/// A device screen: "retina3.5", "retina4", "retina47", "retina55" or "iPad".
	/// </summary>
	[Serializable]
	public class SimulatedScreenMetrics : SimulatedDestinationMetrics
	{
		public string Type { get; set; }
	}

	/// <summary>
	/// A freeform size: the owner's &lt;size key="freeformSize"&gt;, empty when it has none.
	/// </summary>
	[Serializable]
	public class SimulatedFreeformSizeMetrics : SimulatedDestinationMetrics
	{
		public SizeF Size { get; set; }
	}

	[Serializable]
	public class SimulatedSplitViewDetailSizeMetrics : SimulatedDestinationMetrics
	{
	}

	[Serializable]
	public class SimulatedSplitViewMasterSizeMetrics : SimulatedDestinationMetrics
	{
	}

	[Serializable]
	public class SimulatedModalPageSheetMetrics : SimulatedDestinationMetrics
	{
	}

	[Serializable]
	public class SimulatedModalFormSheetMetrics : SimulatedDestinationMetrics
	{
	}
}
