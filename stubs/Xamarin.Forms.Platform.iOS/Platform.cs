// Stand-in for the Forms iOS platform assembly: the Platform that the XAML renderer sets on a page and asks for renderers.
using System;
using CoreGraphics;
using Foundation;
using UIKit;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.iOS
{
	public class Platform : IPlatform
	{
		static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached ("Renderer", typeof (IVisualElementRenderer), typeof (Platform), null);

		// Built by the toolkit's host, not by users.
		internal Platform ()
		{
		}

		public SizeRequest GetNativeSize (VisualElement view, double widthConstraint, double heightConstraint)
		{
			return GetNativeSizeOf (view, widthConstraint, heightConstraint);
		}

		/// <summary>
		/// A renderer for the element and, through it, for every visual element below it; a page
		/// gets a view controller.
		/// </summary>
		public static IVisualElementRenderer CreateRenderer (VisualElement element)
		{
			if (element is Page)
				return new PageRenderer (element);
			if (element is Image image)
				return new ImageRenderer (image);
			return new ViewRenderer (element);
		}

		/// <summary>
		/// Ties the renderer to the element. The toolkit measures and lays out only elements that
		/// have one.
		/// </summary>
		public static void SetRenderer (VisualElement element, IVisualElementRenderer renderer)
		{
			element.SetValue (RendererProperty, renderer);
			element.IsPlatformEnabled = renderer != null;
		}

		internal static IVisualElementRenderer GetRenderer (VisualElement element)
		{
			return (IVisualElementRenderer) element.GetValue (RendererProperty);
		}

		/// <summary>
		/// What the toolkit can't measure itself: an image takes the size of its image, views that
		/// show text the size of their text in their font, others their native view's intrinsic
		/// size, none when it has none.
		/// </summary>
		internal static SizeRequest GetNativeSizeOf (VisualElement view, double widthConstraint, double heightConstraint)
		{
			string text = null;
			switch (view) {
			case Label label:
				text = label.FormattedText != null ? label.FormattedText.ToString () : label.Text;
				break;
			case Button button:
				text = button.Text;
				break;
			case Entry entry:
				text = string.IsNullOrEmpty (entry.Text) ? entry.Placeholder : entry.Text;
				break;
			}

			var constraint = new CGSize ((nfloat) widthConstraint, (nfloat) heightConstraint);
			CGSize size;
			if (view is Image) {
				var image = (GetRenderer (view) as ImageRenderer)?.LoadedImage;
				size = image != null ? image.Size : CGSize.Empty;
			} else if (view is IFontElement fontElement) {
				size = new NSString (text ?? string.Empty).StringSize (GetFont (fontElement), constraint);
			} else {
				var renderer = GetRenderer (view);
				size = renderer != null ? renderer.NativeView.IntrinsicContentSize : CGSize.Empty;
				size = new CGSize ((nfloat) Math.Max (0, (double) size.Width), (nfloat) Math.Max (0, (double) size.Height));
			}
			return new SizeRequest (new Size ((double) size.Width, (double) size.Height));
		}

		static UIFont GetFont (IFontElement element)
		{
			var size = (nfloat) element.FontSize;
			UIFont font = null;
			if (!string.IsNullOrEmpty (element.FontFamily))
				font = UIFont.FromName (element.FontFamily, size);
			if (font != null)
				return font;
			if ((element.FontAttributes & FontAttributes.Bold) != 0)
				return UIFont.BoldSystemFontOfSize (size);
			if ((element.FontAttributes & FontAttributes.Italic) != 0)
				return UIFont.ItalicSystemFontOfSize (size);
			return UIFont.SystemFontOfSize (size);
		}
	}
}
