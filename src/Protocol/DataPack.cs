using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// Where Xcode keeps the extra designer data the IDE reads: each pair is the first Xcode
	/// version that has the folder, and the folder relative to Xcode.app/Contents. Every file in
	/// such a folder goes to the IDE as a <see cref="DataPackEntry"/>.
	/// </summary>
	public static class DataPack
	{
		public static readonly Tuple<Version, string> [] IosDesignerData = {
			Tuple.Create (new Version (8, 0), "PlugIns/IDEInterfaceBuilderCocoaTouchIntegration.ideplugin/Contents/Resources"),
		};
	}

	/// <summary>
	/// One file of the data pack: its name and its bytes.
	/// </summary>
	[Serializable]
	public class DataPackEntry
	{
		public string Filename { get; set; }

		public byte [] Content { get; set; }
	}
}
