// Stand-in for the Forms iOS platform assembly: the services behind Xamarin.Forms.Device on the stand-in iOS.
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net.Http;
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

		public Ticker CreateTicker ()
		{
			return new IOSTicker (this);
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

		public async Task<Stream> GetStreamAsync (Uri uri, CancellationToken cancellationToken)
		{
			using (var client = new HttpClient ()) {
				var response = await client.GetAsync (uri, cancellationToken).ConfigureAwait (false);
				if (!response.IsSuccessStatusCode)
					return null;
				var stream = new MemoryStream ();
				await response.Content.CopyToAsync (stream, cancellationToken).ConfigureAwait (false);
				stream.Position = 0;
				return stream;
			}
		}

		public IIsolatedStorageFile GetUserStoreForApplication ()
		{
			return new IOSIsolatedStorageFile (IsolatedStorageFile.GetUserStoreForApplication ());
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
	/// Drives the toolkit's animations: a signal on the main thread about every 16 ms while enabled.
	/// </summary>
	class IOSTicker : Ticker
	{
		readonly IOSPlatformServices services;
		Timer timer;

		public IOSTicker (IOSPlatformServices services)
		{
			this.services = services;
		}

		protected override void EnableTimer ()
		{
			timer = new Timer (_ => services.BeginInvokeOnMainThread (() => SendSignals (-1)), null, 0, 16);
		}

		protected override void DisableTimer ()
		{
			timer?.Dispose ();
			timer = null;
		}
	}

	class IOSIsolatedStorageFile : IIsolatedStorageFile
	{
		readonly IsolatedStorageFile store;

		public IOSIsolatedStorageFile (IsolatedStorageFile store)
		{
			this.store = store;
		}

		public Task CreateDirectoryAsync (string path)
		{
			store.CreateDirectory (path);
			return Task.FromResult (true);
		}

		public Task<bool> GetDirectoryExistsAsync (string path)
		{
			return Task.FromResult (store.DirectoryExists (path));
		}

		public Task<bool> GetFileExistsAsync (string path)
		{
			return Task.FromResult (store.FileExists (path));
		}

		public Task<DateTimeOffset> GetLastWriteTimeAsync (string path)
		{
			return Task.FromResult (store.GetLastWriteTime (path));
		}

		public Task<Stream> OpenFileAsync (string path, FileMode mode, FileAccess access)
		{
			return Task.FromResult<Stream> (store.OpenFile (path, mode, access));
		}

		public Task<Stream> OpenFileAsync (string path, FileMode mode, FileAccess access, FileShare share)
		{
			return Task.FromResult<Stream> (store.OpenFile (path, mode, access, share));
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
