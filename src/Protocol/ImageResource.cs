using System;
using System.Drawing;

namespace MonoTouch.Design
{
	/// <summary>
	/// An image or a font of the user's project, posted by the IDE so documents can use it.
	/// </summary>
	[Serializable]
	public class ImageResource
	{
		public enum ResourceType
		{
			Image,
			Font,
		}

		public ResourceType Type { get; set; }

		/// <summary>
		/// The name documents use for the resource.
		/// </summary>
		public string ResourceName { get; set; }

		/// <summary>
		/// The file's bytes (PNG for an image, TrueType for a font).
		/// </summary>
		public byte [] Content { get; set; }

		/// <summary>
		/// The size in points an image is scaled to; unused for a font.
		/// </summary>
		public SizeF Size { get; set; }
	}
}
