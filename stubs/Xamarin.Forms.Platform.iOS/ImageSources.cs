// Stand-in for the Forms iOS platform assembly: loading an Image's source into a UIImage, and the Image renderer that shows it.
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UIKit;
using Xamarin.Forms.Internals;

[assembly: Xamarin.Forms.ExportImageSourceHandler (typeof (Xamarin.Forms.FileImageSource), typeof (Xamarin.Forms.Platform.iOS.FileImageSourceHandler))]

namespace Xamarin.Forms.Platform.iOS
{
	public interface IImageSourceHandler : IRegisterable
	{
		Task<UIImage> LoadImageAsync (ImageSource imagesource, CancellationToken cancelationToken = default (CancellationToken), float scale = 1);
	}

	/// <summary>
	/// ImageSource.FromFile: the file is looked up by name through UIImage's bundle loader, then as
	/// a path. The render server redirects those loaders to the current session's image resources.
	/// </summary>
	public sealed class FileImageSourceHandler : IImageSourceHandler
	{
		public Task<UIImage> LoadImageAsync (ImageSource imagesource, CancellationToken cancelationToken = default (CancellationToken), float scale = 1)
		{
			UIImage image = null;
			var file = (imagesource as FileImageSource)?.File;
			if (!string.IsNullOrEmpty (file))
				image = UIImage.FromBundle (file) ?? UIImage.FromFile (file);
			return Task.FromResult (image);
		}
	}

	/// <summary>
	/// Renderer of an Image: an image view holding the image its source's handler loads; the
	/// image's size is the Image's native size.
	/// </summary>
	public class ImageRenderer : IVisualElementRenderer
	{
		readonly Image element;
		readonly ElementViewTracker tracker;
		readonly UIImageView imageView;

		internal ImageRenderer (Image element)
		{
			this.element = element;
			NativeView = imageView = new UIImageView ();
			tracker = new ElementViewTracker (element, imageView, UIColor.Clear);
			element.PropertyChanged += OnPropertyChanged;
			UpdateImage ();
		}

		public UIView NativeView { get; private set; }

		internal UIImage LoadedImage {
			get { return imageView.Image; }
		}

		void OnPropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == Xamarin.Forms.Image.SourceProperty.PropertyName)
				UpdateImage ();
		}

		async void UpdateImage ()
		{
			var source = element.Source;
			var handler = source != null ? Internals.Registrar.Registered.GetHandlerForObject<IImageSourceHandler> (source) : null;
			var image = handler != null ? await handler.LoadImageAsync (source) : null;
			// A source set while this one loaded wins.
			if (element.Source != source)
				return;
			imageView.Image = image;
			((IVisualElementController) element).InvalidateMeasure (InvalidationTrigger.RendererReady);
		}

		public void Dispose ()
		{
			element.PropertyChanged -= OnPropertyChanged;
			tracker.Dispose ();
		}
	}
}
