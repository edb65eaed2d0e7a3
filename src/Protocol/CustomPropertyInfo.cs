using System;

namespace MonoTouch.Design.IntegratedBuilder
{
	/// <summary>
	/// A property of a custom class that the IDE lets the user set as a user-defined runtime
	/// attribute: its key path, its label, its value format and, for an enum, its named values.
	/// </summary>
	[Serializable]
	public class CustomPropertyInfo
	{
		/// <summary>
		/// The key path (the exported selector).
		/// </summary>
		public string Name { get; set; }

		public string DisplayName { get; set; }

		/// <summary>
		/// The runtime attribute's type, e.g. "boolean", "number", "string", "color".
		/// </summary>
		public string Format { get; set; }

		/// <summary>
		/// Refines the format (e.g. "float" for a number), or null.
		/// </summary>
		public string FormatHint { get; set; }

		/// <summary>
		/// The choices of an enum property, or null.
		/// </summary>
		public PropertyNameValue [] Values { get; set; }
	}

	/// <summary>
	/// A named choice of a custom property and the value it stands for.
	/// </summary>
	[Serializable]
	public class PropertyNameValue
	{
		public string Name { get; set; }

		public string Value { get; set; }
	}
}
