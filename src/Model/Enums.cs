using System;
using System.Drawing;

namespace MonoTouch.Design
{
	/// <summary>
	/// The device family a document targets (UIDeviceFamily values). AppleTV is another name
	/// for TV.
	/// </summary>
	public enum DeviceFamily
	{
		iPhone = 1,
		Pad = 2,
		TV = 3,
		AppleTV = TV,
		Watch = 4,
	}

	/// <summary>
	/// Device traits: the idioms a document's targetRuntime names (XmlEnumMapper maps
	/// "iOS.CocoaTouch" to Phone and "iOS.CocoaTouch.iPad" to Pad), and the screens the
	/// renderer sizes against, each with its Resolution.
	/// </summary>
	public enum DeviceTrait
	{
		Phone,
		Pad,
		IPhone35,
		IPhoneRetina4,
		IPhoneRetina47,
		IPhoneRetina55,
		IPadOriginal,
		AppleTV1080p,
	}

	[Serializable]
	public struct DeviceResolution
	{
		public DeviceResolution (SizeF pointSize)
		{
			PointSize = pointSize;
		}

		/// <summary>
		/// The portrait screen size in points.
		/// </summary>
		public SizeF PointSize { get; private set; }
	}

	public static class DeviceTraitExtensions
	{
		extension (DeviceTrait trait)
		{
			public DeviceResolution Resolution {
				get {
					switch (trait) {
					case DeviceTrait.IPhoneRetina4: return new DeviceResolution (new SizeF (320, 568));
					case DeviceTrait.IPhoneRetina47: return new DeviceResolution (new SizeF (375, 667));
					case DeviceTrait.IPhoneRetina55: return new DeviceResolution (new SizeF (414, 736));
					case DeviceTrait.IPadOriginal: return new DeviceResolution (new SizeF (768, 1024));
					case DeviceTrait.AppleTV1080p: return new DeviceResolution (new SizeF (1920, 1080));
					default: return new DeviceResolution (new SizeF (320, 480));
					}
				}
			}
		}
	}

	/// <summary>
	/// The kind of a watch interface controller; the lower-cased name of any but Default is the
	/// suffix of its interface plist ("Interface-glance.plist").
	/// </summary>
	public enum WKControllerType
	{
		Default = 0,
		Glance,
		Notification,
	}
}
