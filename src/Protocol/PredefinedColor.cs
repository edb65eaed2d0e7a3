using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// A colour the IDE offers by name in its colour pickers, e.g. the system's dark text colour.
	/// </summary>
	[Serializable]
	public class PredefinedColor
	{
		/// <summary>
		/// The system colour's name (e.g. "darkTextColor"), or null for a colour that is only a
		/// value.
		/// </summary>
		public string Name { get; private set; }

		public string DisplayName { get; private set; }

		/// <summary>
		/// The colour in the designer's string form.
		/// </summary>
		public string Color { get; private set; }

		public static PredefinedColor New (string name, string displayName, string color)
		{
			return new PredefinedColor {
				Name = name,
				DisplayName = displayName,
				Color = color,
			};
		}
	}
}
