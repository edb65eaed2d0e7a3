using System;
using System.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// A watch interface controller; its subviews are the items of its &lt;items&gt; list.
	/// </summary>
	[Serializable]
	public class ProxiedWKInterfaceController : ProxiedViewController
	{
		[NonSerialized]
		object nativeScrollView;

		public virtual WKControllerType ControllerType {
			get { return WKControllerType.Default; }
		}

		/// <summary>
		/// The scroll view the watch view generator made the controller's root view.
		/// </summary>
		public object NativeScrollView {
			get { return nativeScrollView; }
			set { nativeScrollView = value; }
		}

		public ProxiedView [] Subviews {
			get { return Children.OfType<ProxiedView> ().Where (v => v.Key == null).ToArray (); }
		}

		internal override ProxiedView [] SubviewsForInstallation ()
		{
			return Subviews;
		}

		protected override DeviceFamily DefaultTargetRuntime {
			get { return DeviceFamily.Watch; }
		}
	}

	[Serializable]
	public class ProxiedWKGlanceController : ProxiedWKInterfaceController
	{
		public override WKControllerType ControllerType {
			get { return WKControllerType.Glance; }
		}
	}

	[Serializable]
	public class ProxiedWKUserNotificationInterfaceController : ProxiedWKInterfaceController
	{
		public override WKControllerType ControllerType {
			get { return WKControllerType.Notification; }
		}
	}

	/// <summary>
	/// Base of the watch interface items.
	/// </summary>
	[Serializable]
	public class ProxiedWKInterfaceView : ProxiedView
	{
		protected override DeviceFamily DefaultTargetRuntime {
			get { return DeviceFamily.Watch; }
		}

		public override bool CanConstrain {
			get { return false; }
		}

		// A button's content group and a table row's root group fill a keyed slot, yet are laid out and drawn as subviews.
		protected override bool IsSubview (ProxiedView child)
		{
			return true;
		}
	}

	/// <summary>
	/// A button; a group button shows its content group.
	/// </summary>
	[Serializable]
	public class ProxiedWKInterfaceButton : ProxiedWKInterfaceView
	{
		public ProxiedWKInterfaceGroup Group {
			get { return Children.OfType<ProxiedWKInterfaceGroup> ().FirstOrDefault (); }
		}
	}

	[Serializable]
	public class ProxiedWKInterfaceDate : ProxiedWKInterfaceView
	{
	}

	[Serializable]
	public class ProxiedWKInterfaceTimer : ProxiedWKInterfaceView
	{
	}

	[Serializable]
	public class ProxiedWKInterfaceLabel : ProxiedWKInterfaceView
	{
	}

	[Serializable]
	public class ProxiedWKInterfacePicker : ProxiedWKInterfaceView
	{
	}

	[Serializable]
	public class ProxiedWKInterfaceActivityRing : ProxiedWKInterfaceView
	{
	}

	[Serializable]
	public class ProxiedWKInterfaceImage : ProxiedWKInterfaceView
	{
	}

	[Serializable]
	public class ProxiedWKInterfaceSeparator : ProxiedWKInterfaceView
	{
	}

	[Serializable]
	public class ProxiedWKInterfaceSlider : ProxiedWKInterfaceView
	{
	}

	[Serializable]
	public class ProxiedWKInterfaceSwitch : ProxiedWKInterfaceView
	{
	}

	/// <summary>
	/// A table; its subviews are its rows.
	/// </summary>
	[Serializable]
	public class ProxiedWKInterfaceTable : ProxiedWKInterfaceView
	{
	}

	/// <summary>
	/// A table row; its content is its root group.
	/// </summary>
	[Serializable]
	public class ProxiedWKInterfaceTableRow : ProxiedWKInterfaceView
	{
		public ProxiedWKInterfaceGroup Group {
			get { return Children.OfType<ProxiedWKInterfaceGroup> ().FirstOrDefault (); }
		}
	}

	/// <summary>
	/// A group; its subviews are its items.
	/// </summary>
	[Serializable]
	public class ProxiedWKInterfaceGroup : ProxiedWKInterfaceView
	{
	}
}
