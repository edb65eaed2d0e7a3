using System;
using ObjCRuntime;
using UIKit;

namespace TouchUnit.Bindings
{
	/// <summary>
	/// A platform (iOS, tvOS or watchOS), its version and its processor architecture; Host is the
	/// one this process runs on, read from the current device.
	/// </summary>
	public class PlatformInfo
	{
		static PlatformInfo host;

		public static PlatformInfo Host {
			get {
				if (host == null)
					host = GetHostPlatformInfo ();
				return host;
			}
		}

		public PlatformName Name { get; private set; }

		public Version Version { get; private set; }

		public PlatformArchitecture Architecture { get; private set; }

		static PlatformInfo GetHostPlatformInfo ()
		{
			var device = UIDevice.CurrentDevice;
			var info = new PlatformInfo {
				Version = Version.Parse (device.SystemVersion),
				Architecture = Environment.Is64BitProcess ? PlatformArchitecture.Arch64 : PlatformArchitecture.Arch32,
			};

			switch (device.SystemName) {
			case "iOS":
			case "iPhone OS":
				info.Name = PlatformName.iOS;
				break;
			case "tvOS":
				info.Name = PlatformName.TvOS;
				break;
			case "Watch OS":
			case "watchOS":
				info.Name = PlatformName.WatchOS;
				break;
			default:
				throw new NotSupportedException ("Unknown operating system: " + device.SystemName);
			}
			return info;
		}
	}
}
