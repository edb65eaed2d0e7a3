using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// One of the user's assemblies, posted by the IDE so documents can use its custom classes.
	/// </summary>
	[Serializable]
	public class AssemblyResource
	{
		public string Name { get; set; }

		public byte [] Content { get; set; }

		/// <summary>
		/// The assembly's debug symbols, or null.
		/// </summary>
		public byte [] Symbols { get; set; }
	}
}
