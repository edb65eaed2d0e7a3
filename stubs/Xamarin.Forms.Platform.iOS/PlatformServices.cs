// Stand-in for the Forms iOS platform assembly: the services behind Xamarin.Forms.Device on the stand-in iOS.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Foundation;
using UIKit;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.iOS
{
	class IOSPlatformServices : IPlatformServices
	{
		static readonly NSObject invoker = new NSObject ();
		readonly Thread mainThread;

		public IOSPlatformServices (Thread mainThread)
		{
			this.mainThread = mainThread;
		}

		public bool IsInvokeRequired {
			get { return Thread.CurrentThread != mainThread; }
		}

		public string RuntimePlatform {
			get { return Device.iOS; }
		}

		public OSAppTheme RequestedTheme {
			get { return OSAppTheme.Light; }
		}

		/// <summary>
		/// Queues the action: it runs on the main thread after the caller goes on.
		/// </summary>
		public void BeginInvokeOnMainThread (Action action)
		{
			ThreadPool.QueueUserWorkItem (_ => invoker.InvokeOnMainThread (action));
		}

		/// <summary>
		/// A render is a still image: there is nothing to animate.
		/// </summary>
		public Ticker CreateTicker ()
		{
			throw new NotSupportedException ("The render server doesn't animate.");
		}

		public Assembly[] GetAssemblies ()
		{
			return AppDomain.CurrentDomain.GetAssemblies ();
		}

		public string GetHash (string input)
		{
			return GetMD5Hash (input);
		}

		public string GetMD5Hash (string input)
		{
			var bytes = MD5.HashData (Encoding.UTF8.GetBytes (input));
			return Convert.ToHexString (bytes).ToLowerInvariant ();
		}

		/// <summary>
		/// Point sizes of the iOS text styles: body 17, caption 12, headline 17, title 28, title 2 22.
		/// </summary>
		public double GetNamedSize (NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size) {
			case NamedSize.Micro: return 12;
			case NamedSize.Small: return 14;
			case NamedSize.Large: return 22;
			case NamedSize.Caption: return 12;
			case NamedSize.Title: return 28;
			case NamedSize.Subtitle: return 22;
			default: return 17;
			}
		}

		/// <summary>
		/// The stand-in has no named system colours.
		/// </summary>
		public Color GetNamedColor (string name)
		{
			return Color.Default;
		}

		/// <summary>
		/// Only file image sources have a handler here, so nothing is downloaded.
		/// </summary>
		public Task<Stream> GetStreamAsync (Uri uri, CancellationToken cancellationToken)
		{
			throw new NotSupportedException ("The render server doesn't download.");
		}

		/// <summary>
		/// The render server keeps no application properties.
		/// </summary>
		public IIsolatedStorageFile GetUserStoreForApplication ()
		{
			throw new NotSupportedException ("The render server has no application storage.");
		}

		/// <summary>
		/// The render server has no browser to hand the link to.
		/// </summary>
		public void OpenUriAction (Uri uri)
		{
		}

		/// <summary>
		/// Calls the callback on the main thread every interval until it answers false.
		/// </summary>
		public void StartTimer (TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;
			bool stopped = false;
			timer = new Timer (_ => BeginInvokeOnMainThread (() => {
				if (stopped)
					return;
				if (!callback ()) {
					stopped = true;
					timer.Dispose ();
				}
			}), null, interval, interval);
		}

		public void QuitApplication ()
		{
			throw new InvalidOperationException ("An iOS application can't quit itself.");
		}

		public SizeRequest GetNativeSize (VisualElement view, double widthConstraint, double heightConstraint)
		{
			return Platform.GetNativeSizeOf (view, widthConstraint, heightConstraint);
		}
	}

	/// <summary>
	/// The screen of the stand-in device, in points.
	/// </summary>
	class IOSDeviceInfo : DeviceInfo
	{
		public override Size PixelScreenSize {
			get { return new Size (ScaledScreenSize.Width * ScalingFactor, ScaledScreenSize.Height * ScalingFactor); }
		}

		public override Size ScaledScreenSize {
			get {
				var bounds = UIScreen.MainScreen.Bounds;
				return new Size ((double) bounds.Width, (double) bounds.Height);
			}
		}

		public override double ScalingFactor {
			get { return (double) UIScreen.MainScreen.Scale; }
		}
	}
}
