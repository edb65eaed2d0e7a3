/*
 * Computes a rectangle's midpoint from its origin plus half its size.
 */
using System.Drawing;

namespace MonoTouch.Design
{
	public static class RectEx
	{
		public static PointF Center (RectangleF rect)
		{
			return new PointF (rect.X + rect.Width / 2, rect.Y + rect.Height / 2);
		}
	}
}
