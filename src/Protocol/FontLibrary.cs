using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// The fonts a document can use: the system fonts, each with the device families it exists
	/// on, and the fonts the user posted to the session.
	/// </summary>
	[Serializable]
	public class FontLibrary
	{
		public SystemFontInfo [] SystemFonts { get; set; }

		public FontInfo [] UserFonts { get; set; }

		/// <summary>
		/// A font family and the names of its faces.
		/// </summary>
		[Serializable]
		public class FontInfo
		{
			public string FontFamily { get; set; }

			public string [] AvailableStyles { get; set; }
		}

		/// <summary>
		/// One of the system fonts a document names by type (e.g. "System"): its family, the
		/// styles it offers and the device families that have it.
		/// </summary>
		[Serializable]
		public class SystemFontInfo
		{
			public string Name { get; set; }

			public string FontFamily { get; set; }

			public string [] FontStyles { get; set; }

			public DeviceFamily [] SupportedDevices { get; set; }
		}
	}
}
