// Stand-in for the Forms iOS platform assembly: Forms.Init, which the XAML renderer calls by reflection before its first render.
using System.Threading;
using Foundation;
using UIKit;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.iOS;

namespace Xamarin.Forms
{
	public static class Forms
	{
		/// <summary>
		/// Gives the toolkit its platform: the services behind Device, the device description,
		/// the system styles that Application asks DependencyService for, and the handlers that
		/// loaded assemblies export (this one's image source handler among them).
		/// </summary>
		public static void Init ()
		{
			// The main thread is the one the stand-in main loop runs actions on.
			Thread mainThread = null;
			new NSObject ().InvokeOnMainThread (() => mainThread = Thread.CurrentThread);

			Device.PlatformServices = new IOSPlatformServices (mainThread);
			Device.Info = new IOSDeviceInfo ();
			Device.SetIdiom (UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Pad ? TargetIdiom.Tablet : TargetIdiom.Phone);
			DependencyService.Register<ISystemResourcesProvider, IOSSystemResourcesProvider> ();
			Internals.Registrar.RegisterAll (new [] { typeof (ExportRendererAttribute), typeof (ExportCellAttribute), typeof (ExportImageSourceHandlerAttribute) });
		}
	}
}
