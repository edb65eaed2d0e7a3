// Stand-in for the Forms iOS platform assembly: the export attributes that the XAML renderer hands to Registrar.RegisterAll.
using System;

namespace Xamarin.Forms
{
	/// <summary>
	/// [assembly: ExportRenderer (typeof (View), typeof (Renderer))]: the renderer for a view type.
	/// </summary>
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute (Type handler, Type target) : base (handler, target)
		{
		}
	}

	/// <summary>
	/// [assembly: ExportCell (typeof (Cell), typeof (CellRenderer))]: the renderer for a cell type.
	/// </summary>
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportCellAttribute : HandlerAttribute
	{
		public ExportCellAttribute (Type handler, Type target) : base (handler, target)
		{
		}
	}

	/// <summary>
	/// [assembly: ExportImageSourceHandler (typeof (ImageSource), typeof (Handler))]: the loader for an image source type.
	/// </summary>
	[AttributeUsage (AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class ExportImageSourceHandlerAttribute : HandlerAttribute
	{
		public ExportImageSourceHandlerAttribute (Type handler, Type target) : base (handler, target)
		{
		}
	}
}
