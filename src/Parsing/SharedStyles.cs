/*
 * Read-only colour tuples for view-controller, view and image-view placeholders; a Tuple cannot
 * change in place, so StringExtensions.WithAlpha makes a copy with another alpha.
 */
using System;

namespace MonoTouch.Design
{
	/// <summary>
	/// Placeholder colours as (red, green, blue, alpha) in 0–1, shared by every surface that draws
	/// placeholders so they look the same everywhere.
	/// </summary>
	public static class SharedStyles
	{
		/// <summary>
		/// The error background leans toward red: 0.98 red against 0.87 green and blue, where the
		/// normal one is an even 0.92 grey.
		/// </summary>
		public static readonly Tuple<float, float, float, float> ViewControllerPlaceholderBackground = Tuple.Create (0.92f, 0.92f, 0.92f, 1f);
		public static readonly Tuple<float, float, float, float> ViewControllerErrorPlaceholderBackground = Tuple.Create (0.98f, 0.87f, 0.87f, 1f);
		public static readonly Tuple<float, float, float, float> ViewControllerPlaceholderText = Tuple.Create (0.45f, 0.45f, 0.45f, 1f);

		/// <summary>
		/// View colours run a step darker than the view-controller ones, e.g. a 0.85 background
		/// against 0.92.
		/// </summary>
		public static readonly Tuple<float, float, float, float> ViewPlaceholderBackground = Tuple.Create (0.85f, 0.85f, 0.85f, 1f);
		public static readonly Tuple<float, float, float, float> ViewErrorPlaceholderBackground = Tuple.Create (0.95f, 0.75f, 0.75f, 1f);
		public static readonly Tuple<float, float, float, float> ViewPlaceholderText = Tuple.Create (0.35f, 0.35f, 0.35f, 1f);
		public static readonly Tuple<float, float, float, float> ViewPlaceholderOuterBorder = Tuple.Create (0.6f, 0.6f, 0.6f, 1f);
		/// <summary>
		/// The only partly transparent colour here: white at 0.6 alpha, so what lies beneath shows
		/// through.
		/// </summary>
		public static readonly Tuple<float, float, float, float> ViewPlaceholderInnerBorder = Tuple.Create (1f, 1f, 1f, 0.6f);

		public static readonly Tuple<float, float, float, float> ImageViewPlaceholderMountainGradientStart = Tuple.Create (0.55f, 0.7f, 0.55f, 1f);
		public static readonly Tuple<float, float, float, float> ImageViewPlaceholderMountainGradientEnd = Tuple.Create (0.35f, 0.5f, 0.35f, 1f);
		public static readonly Tuple<float, float, float, float> ImageViewPlaceholderMountainStroke = Tuple.Create (0.25f, 0.35f, 0.25f, 1f);
		public static readonly Tuple<float, float, float, float> ImageViewPlaceholderSunColor = Tuple.Create (0.98f, 0.85f, 0.3f, 1f);
	}
}
