using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace MonoTouch.Design
{
	/// <summary>
	/// What the IDE learns about this server when it opens a session: the session's id, the iOS
	/// and Xcode versions, Xcode's extra designer data, the fonts, locales and predefined colours,
	/// and the assemblies the server has loaded.
	/// </summary>
	[Serializable]
	public class DesignSession
	{
		public DesignSession (string id)
		{
			Id = id;
		}

		public string Id { get; private set; }

		public Version IosVersion { get; set; }

		public Version XcodeVersion { get; set; }

		public DataPackEntry [] DataPack { get; set; }

		public FontLibrary FontLibrary { get; set; }

		public SerializableDictionary<string> LocaleRegistry { get; set; }

		public PredefinedColor [] DefaultPredefinedColors { get; set; }

		public string [] LoadedAssemblies { get; set; }

		/// <summary>
		/// Reads the version of the Xcode bundle at <paramref name="xcodeAppRoot"/> from the
		/// CFBundleShortVersionString of its Contents/Info.plist (an XML property list). Throws
		/// when the file is missing or holds no version.
		/// </summary>
		public static Version ReadXcodeVersion (string xcodeAppRoot)
		{
			var plist = XDocument.Load (Path.Combine (xcodeAppRoot, "Contents", "Info.plist"));
			var key = plist.Root.Element ("dict").Elements ("key").First (k => k.Value == "CFBundleShortVersionString");
			var value = ((XElement) key.NextNode).Value.Trim ();
			// A bare major version such as "9" is read as 9.0.
			if (value.IndexOf ('.') < 0)
				value += ".0";
			return Version.Parse (value);
		}
	}
}
