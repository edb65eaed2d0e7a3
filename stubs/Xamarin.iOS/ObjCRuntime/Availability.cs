// Stand-in for the iOS SDK: the platform availability attributes and their enums.
using System;

namespace ObjCRuntime {
	public enum PlatformName : byte {
		/// <summary>
		/// Values match the SDK's from iOS = 2 on, but its None (0) and MacOSX (1) members are
		/// absent here.
		/// </summary>
		iOS = 2,
		WatchOS,
		TvOS,
	}

	public enum AvailabilityKind {
		Introduced,
		Deprecated,
		Obsoleted,
		Unavailable,
	}

	[Flags]
	public enum PlatformArchitecture : byte {
		None = 0x00,
		Arch32 = 0x01,
		Arch64 = 0x02,
		All = 0xff,
	}

	[AttributeUsage (AttributeTargets.All, AllowMultiple = true)]
	public abstract partial class AvailabilityBaseAttribute : Attribute {
		protected AvailabilityBaseAttribute (AvailabilityKind availabilityKind, PlatformName platform, Version version, PlatformArchitecture architecture)
		{
			AvailabilityKind = availabilityKind;
			Platform = platform;
			Version = version;
			Architecture = architecture;
		}

		public AvailabilityKind AvailabilityKind { get; }
		public PlatformName Platform { get; }
		public Version Version { get; }
		public PlatformArchitecture Architecture { get; }
	}

	[AttributeUsage (AttributeTargets.All, AllowMultiple = true)]
	public sealed partial class IntroducedAttribute : AvailabilityBaseAttribute {
		public IntroducedAttribute (PlatformName platform, int majorVersion, int minorVersion, PlatformArchitecture architecture = PlatformArchitecture.None)
			: base (AvailabilityKind.Introduced, platform, new Version (majorVersion, minorVersion), architecture)
		{
		}
	}
}
