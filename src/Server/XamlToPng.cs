/*
 * Turns a XAML render request into PNG bytes, one image per requested size, in the order the sizes
 * are given. A single loader and an off-screen window are shared statically and created on first
 * use. Each size reloads the XAML, hosts the resulting renderer in the window at that size, lays
 * the page out, snapshots the view hierarchy and copies the PNG into a managed array.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms.Previewer;
using UIKit;
using CoreGraphics;
using System.Runtime.InteropServices;
using System.Drawing;
using Foundation;
using ObjCRuntime;

namespace MonoTouch.Design.Server
{
	public static class XamlToPng
	{
		static XamarinFormsLoader loader;
		static UIWindow window;

		/// <summary>
		/// Created and initialised once; Init runs only on this first access.
		/// </summary>
		static XamarinFormsLoader Loader {
			get {
				if (loader == null) {
					loader = new XamarinFormsLoaderiOS ();
					loader.Init ();
				}
				return loader;
			}
		}

		static UIWindow Window
		{
			get
			{
				if (window == null) {
					window = new UIWindow ();
				}
				return window;
			}
		}

		public static void RefreshXamarinFormsRegistrar ()
		{
			// Nothing to refresh until a render has created the loader.
			if (loader == null)
				return;

			loader.Registrar_RegisterAll ();
		}

		public static List<byte []> RenderXamls (XamlRenderContext context)
		{
			var renderedFiles = new List<byte[]> ();
			foreach (var size in context.Sizes) {
				byte [] rendered = RenderOneXaml (context, size);
				renderedFiles.Add (rendered);
			}
			return renderedFiles;
		}

		static byte[] RenderOneXaml (XamlRenderContext context, CGSize size)
		{
			object page;
			object vcRenderer;
			try
			{
				var render = Loader.LoadFromXaml (context);
				page = render.View;
				vcRenderer = render.Renderer;
			}
			catch (XamarinFormsTooOldException)
			{
				// The loader's own three exceptions pass through unchanged; any other failure is
				// wrapped in LoadXamlException.
				throw;
			}
			catch (XamarinFormsDefaultConstructorNotFoundException)
			{
				throw;
			}
			catch (XamarinFormsBaseClassNotFoundException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new XamlViewer.LoadXamlException(ex);
			}

			// The field is set here because the Loader property ran above.
			var view = (UIView)loader.GetNativeView(vcRenderer);
			var vc = vcRenderer as UIViewController;
			if(view == null)
			{
				var message = "Unable to get the native view from page renderer";
				LoggingService.LogError (message);
				throw new Exception(message);
			}

			// An empty size skips window sizing, but the page is still laid out with that size.
			if (!size.IsEmpty) {
				if (vc != null) {
					Window.Hidden = false;
					Window.RootViewController = vc;
					vc.View.Window.Frame = new CGRect (1000, 1000, size.Width, size.Height);
					vc.View.Frame = new CGRect (0, 0, size.Width, size.Height);
				} else {
					var rendererView = vcRenderer as UIView;
					if (rendererView != null)
						Window.RootViewController = new UIViewController { View = rendererView };
					view.Window.Frame = new CGRect (0, 0, size.Width, size.Height);
					view.Frame = new CGRect (view.Frame.X, view.Frame.Y, size.Width, size.Height);
				}
			}

			loader.Layout (page, size.Width, size.Height);
			var nsData = RenderUIView (view);

			// The NSData is disposed in every case once its bytes are copied out.
			var data = new byte [nsData.Length];
			try {
				Marshal.Copy (nsData.Bytes, data, 0, (int)nsData.Length);
			} finally {
				nsData.Dispose ();
			}
			return data;
		}

		static NSData RenderUIView (UIView view)
		{
			NSData image = null;

			try {
				// Opaque bitmap the size of the view's bounds.
				UIGraphics.BeginImageContextWithOptions (view.Bounds.Size, true, (nfloat)Renderer.ScaleFactor);
				view.DrawViewHierarchy (view.Bounds, true);
				using (var uiImage = UIGraphics.GetImageFromCurrentImageContext ()) {
					if (uiImage != null) {
						image = uiImage.AsPNG ();
					}
				}
				if (image == null) {
					var message = "Unable to get Image from current context.";
					LoggingService.LogError (message);
					throw new Exception (message);
				}
			} finally {
				// Ending in finally pops the image context even when no image was produced.
				UIGraphics.EndImageContext ();
			}
			return image;
		}
	}
}
