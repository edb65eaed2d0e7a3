/*
 * Prepares and renders the native UIKit objects behind designer models. Preflight awakens
 * custom-class objects and gives empty image views placeholder images. It then lays out each view
 * and test-draws it, swapping in an error placeholder for any view whose drawing throws.
 * ApplyMetrics works out a screen frame from the simulated metrics through GetScreenSize, sizes
 * the window and the model, and installs the controller as the window's root, wrapped in
 * navigation or tab bar controllers when needed. Render draws either the whole window (for
 * controllers) or the single view into an image context at ScaleFactor and stores the PNG bytes on
 * the visual.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using UIKit;
using Xamarin.Designer;

namespace MonoTouch.Design.Server
{
	public partial class Renderer
	{
		/// <summary>
		/// Render passes this as the image context scale, so a content size of 320x568 points gives
		/// a 640x1136 pixel PNG at the default of 2; it is public, static and shared by every
		/// render.
		/// </summary>
		public static int ScaleFactor = 2;

		/// <summary>
		/// Device-sized rectangles at the origin; GetDefaultScreenSize and GetScreenSize pick from
		/// them as candidate screen frames.
		/// </summary>
		static readonly RectangleF iPhoneStandard = new RectangleF (PointF.Empty, DeviceTrait.IPhone35.Resolution.PointSize);
		static readonly RectangleF iPhoneLong = new RectangleF (PointF.Empty, DeviceTrait.IPhoneRetina4.Resolution.PointSize);
		static readonly RectangleF iphone47 = new RectangleF (PointF.Empty, DeviceTrait.IPhoneRetina47.Resolution.PointSize);
		static readonly RectangleF iphone55 = new RectangleF (PointF.Empty, DeviceTrait.IPhoneRetina55.Resolution.PointSize);
		static readonly RectangleF iPad = new RectangleF (PointF.Empty, DeviceTrait.IPadOriginal.Resolution.PointSize);
		static readonly RectangleF appleTV4 = new RectangleF (PointF.Empty, DeviceTrait.AppleTV1080p.Resolution.PointSize);
		/// <summary>
		/// The two tvOS split-view columns share the 1080-point height: detail is chosen for detail
		/// metrics on TV targets, master for master metrics in TV storyboards.
		/// </summary>
		static readonly RectangleF appleTVDetail = new RectangleF (PointF.Empty, new SizeF (1285, 1080));
		static readonly RectangleF appleTVMaster = new RectangleF (PointF.Empty, new SizeF (634, 1080));

		/// <summary>
		/// Awakens the controller and checks its root view tree. For WatchKit interface controllers
		/// it also checks the native controller's view and each WatchKit subview; false stops the
		/// controller from being awakened a second time.
		/// </summary>
		public static void Preflight (ProxiedViewController vc)
		{
			AwakenObject (vc);

			ProxiedView rootView = vc.View;
			if (rootView != null)
				Preflight (rootView);

			if (vc is ProxiedWKInterfaceController) {
				var wkuivc = (UIViewController) vc.ProxiedObject;
				Preflight (vc, wkuivc.View, false);
				foreach (ProxiedView subview in ((ProxiedWKInterfaceController) vc).Subviews)
					Preflight (subview);
			}
		}

		/// <summary>
		/// Depth-first: each subview is awakened and checked before the view itself, and awaken is
		/// false because AwakenObject already ran at the top.
		/// </summary>
		public static void Preflight (ProxiedView view)
		{
			AwakenObject (view);

			foreach (var subview in view.Subviews)
				Preflight (subview);

			Preflight (view, null, false);
		}

		public static void Preflight (ProxiedUiKitObject visual)
		{
			Preflight (visual, null);
		}

		/// <summary>
		/// A given view takes precedence over visual.ProxiedObject, and objects that are not views
		/// stop here. Layout and a throwaway 1x test draw follow. An exception from Draw replaces
		/// the native view with an error PlaceholderView, while a layout exception only records the
		/// error.
		/// </summary>
		static void Preflight (ProxiedUiKitObject visual, UIView view, bool awaken = true)
		{
			if (awaken)
				AwakenObject (visual);

			view = view ?? visual.ProxiedObject as UIView;
			if (view == null)
				return;

			var iv = view as UIImageView;
			if (iv != null && !(iv is DesignerImageView))
			{
				// Explicitly skip this on watchkit objects which aren't images yet set to a placeholder anyway
				if ((!visual.IsWatchKitStoryboard || visual is ProxiedWKInterfaceImage) && iv.Image == null)
				{
					// Reached for non-WatchKit image views, and for WatchKit interface images,
					// that have no image yet; the placeholder is sized to the view's current
					// frame.
					iv.Image = ImageResourceManager.DrawPlaceholder (iv.Frame.Size);
				}
				else if (visual.IsWatchKitStoryboard)
				{
					// Draw a placeholder for group rows without any views
					var tableRow = visual.Parent as ProxiedWKInterfaceTableRow;
					// A row whose group has no subviews gets a "Table Row" placeholder. Otherwise
					// the group, picker and ring checks below run, and each one sets the image
					// when its type matches.
					if (tableRow != null && !tableRow.Group.Subviews.Any ())
					{
						iv.Image = ImageResourceManager.DrawWKInterfaceGroupPlaceholder (iv.Frame.Size, "Table Row");
					}
					else
					{
						// Draw a placeholder for empty groups
						var group = visual as ProxiedWKInterfaceGroup;
						if (group != null && !group.Subviews.Any ())
						{
							iv.Image = ImageResourceManager.DrawWKInterfaceGroupPlaceholder (iv.Frame.Size, "Group");
						}

						// Draw a placeholder for pickers
						var picker = visual as ProxiedWKInterfacePicker;
						if (picker != null)
						{
							iv.Image = ImageResourceManager.DrawWKInterfaceGroupPlaceholder (iv.Frame.Size, "Picker");
						}

						// Draw a placeholder for activity rings
						var ring = visual as ProxiedWKInterfaceActivityRing;
						if (ring != null)
						{
							iv.Image = ImageResourceManager.DrawWKInterfaceGroupPlaceholder (iv.Frame.Size, "Activity Ring");
						}
					}
				}
			}

			try
			{
				// Both layout calls run before the frame is read, so the size check below sees the
				// laid-out frame.
				view.LayoutIfNeeded ();
				view.LayoutSubviews ();

				var frame = view.Frame;
				// Views with an empty or negative frame are not test-drawn.
				if (frame.Width <= 0 || frame.Height <= 0)
					return;

				// Trigger a draw on this view and all it's subviews so we can detect expceptions
				UIGraphics.BeginImageContextWithOptions (frame.Size, false, 1f);
				try
				{
					// The drawn pixels are discarded; all that matters is whether Draw throws.
					view.Draw (view.Bounds);
				}
				catch (Exception e)
				{
					visual.SetError (e);
					// ProxiedObject is pointed at whatever ReplaceWith returns for an error
					// PlaceholderView built from the display class name, the failing view's type
					// and the view itself, so later steps work with it in place of the view.
					visual.ProxiedObject = view.ReplaceWith (new PlaceholderView (visual.DisplayClassName, PlaceholderStyle.Error | PlaceholderStyle.CenterView, view.GetType (), view));
				}
				finally
				{
					// Pops the context pushed above even when the replacement step throws.
					UIGraphics.EndImageContext ();
				}
			}
			catch (Exception e)
			{
				// Catches layout failures and anything thrown while replacing a view; these are
				// only recorded on the model.
				visual.SetError (e);
			}
		}

		/// <summary>
		/// Only models with a non-empty CustomClass are awakened. AwakeFromNib runs only when the
		/// managed type overrides it, as OverridesAwakeFromNib decides, and any exception is
		/// wrapped in ProxiedException and recorded on the model rather than thrown.
		/// </summary>
		static void AwakenObject (ProxiedUiKitObject model)
		{
			if (model == null || string.IsNullOrEmpty (model.CustomClass))
				return;

			var native = model.ProxiedObject as NSObject;
			if (native != null)
			{
				// Call AwakenFromNib on native objects which override it
				//
				// This happends after all IBOutlet connections have been set.
				try
				{
					if (native.GetType ().OverridesAwakeFromNib ())
						native.AwakeFromNib ();
				}
				catch (Exception e)
				{
					model.SetError (new ProxiedException (e));
				}
			}
		}

		/// <summary>
		/// Opens a context of visual.ContentSize at ScaleFactor. For a controller it renders the
		/// whole window and then lays the status bar window over it when the metrics include a
		/// status bar; for a view it renders only the view. A rendering error is stored only if the
		/// visual has no error yet.
		/// </summary>
		public static void Render (SimulatedMetricsContainer metrics, UIWindow window, VisualObject visual, object obj)
		{
			UIGraphics.BeginImageContextWithOptions ((CGSize) visual.ContentSize, false, ScaleFactor);
			CGContext ctx = UIGraphics.GetCurrentContext ();

			Exception error = null;

			var viewController = obj as UIViewController;
			if (viewController != null)
			{
				if (!TryRender (window, ctx, ref error))
					LoggingService.LogWarning ("TryRender failed on {0}", window);

				// Hide the status bar manually since Xamarin.iOS doesn't do that for iOS 6 applications
				UIApplication.SharedApplication.TryHideStatusBarViews ();

				var statusBarWindow = UIApplication.SharedApplication.GetStatusBarWindow ();
				if (statusBarWindow != null && metrics.StatusBar != null)
				{
					// The status bar window takes the rendered window's frame so its layer lines
					// up with the window in the context.
					statusBarWindow.Frame = window.Frame;

					var layer = statusBarWindow.Layer;
					layer.RenderInContext (ctx);
				}
			}

			var view = obj as UIView;
			if (view != null)
			{
				if (ctx != null)
					TryRender (view, ctx, ref error);
			}

			if (ctx == null)
				return;

			NSData data = null;
			using (var output = UIGraphics.GetImageFromCurrentImageContext ())
			{
				// The context is closed inside the using block, after the image has been captured.
				UIGraphics.EndImageContext ();
				if (output != null)
					data = output.AsPNG ();
			}

			if (data == null)
				return;

			try
			{
				// Copies the native PNG bytes into a managed array, because the NSData is disposed
				// in the finally block below.
				var bytes = new byte[data.Length];
				Marshal.Copy (data.Bytes, bytes, 0, (int) data.Length);
				visual.RenderedImage = bytes;
				// Set the rendering error unless there is already one (from parsing)
				if (visual.Error == null && error != null)
					visual.SetError (error);
			}
			finally
			{
				data.Dispose ();
			}
		}

		/// <summary>
		/// On iOS 7 and later this draws the hierarchy into the current UIGraphics context, and a
		/// view with empty bounds is skipped but still counted as success. Earlier versions render
		/// the layer instead, with a fully transparent view set to alpha 1 for the render and back
		/// to 0 afterwards.
		/// </summary>
		static bool TryRender (UIView view, CGContext ctx, ref Exception error)
		{
			if (ServerParser.AtLeastiOS7)
			{
				try
				{
					if (!view.Bounds.IsEmpty)
						view.DrawViewHierarchy (view.Bounds, true);
					return true;
				}
				catch (Exception e)
				{
					error = e;
					return false;
				}
			}

			bool wasModified = false;
			if (view.Alpha == 0)
			{
				wasModified = true;
				view.Alpha = 1.0f;
			}

			bool success = TryRender (view.Layer, ctx, ref error);
			if (wasModified)
				view.Alpha = 0.0f;

			return success;
		}

		/// <summary>
		/// Any exception is passed back through error and reported as false, so callers keep the
		/// most recent failure.
		/// </summary>
		static bool TryRender (CALayer layer, CGContext ctx, ref Exception error)
		{
			try
			{
				layer.RenderInContext (ctx);
				return true;
			}
			catch (Exception ex)
			{
				error = ex;
				return false;
			}
		}

		/// <summary>
		/// Everything is derived from the model's ProxiedObject; obj is not read.
		/// </summary>
		public static void ApplyMetrics (SimulatedMetricsContainer metrics, UIWindow window, ProxiedUiKitObject model, object obj)
		{
			Preprocess (model, metrics, window);
		}

		/// <summary>
		/// Sizes the window and the model for the metrics, then shows the native controller (a plain
		/// view as the only subview of a root placeholder controller) in the window, inside a
		/// navigation or tab bar controller when the metrics simulate bars it doesn't bring itself.
		/// </summary>
		static void Preprocess (ProxiedUiKitObject model, SimulatedMetricsContainer metrics, UIWindow window)
		{
			// SetDesiredFrame also resizes the window. The frame it returns, which can sit below a
			// legacy status bar, sets the final size in EmbedViewController.
			var viewSize = SetDesiredFrame (model, metrics, window);

			var parsedController = model.ProxiedObject as UIViewController;
			if (parsedController == null)
			{
				// Objects that are not controllers are hosted in a placeholder controller; if the
				// object is not a view either, the placeholder stays empty.
				parsedController = new RootPlaceholderViewController ();
				if (model.ProxiedObject is UIView)
					parsedController.View.AddSubview ((UIView) model.ProxiedObject);
			}

			UINavigationController navigationController = null;
			UITabBarController tabBarController = null;
			// A container is created only when the bar is simulated and the controller neither is
			// one nor already sits in one; a tab bar also needs the BottomBar kind
			// "simulatedTabBarMetrics".
			if (metrics.TopBar != null && !(parsedController is UINavigationController) && parsedController.NavigationController == null)
				navigationController = new UINavigationController ();
			if (metrics.BottomBar != null && metrics.BottomBar.Kind == "simulatedTabBarMetrics" && !(parsedController is UITabBarController) && parsedController.TabBarController == null)
				tabBarController = new UITabBarController ();

			EmbedViewController (model, viewSize, parsedController, tabBarController, navigationController, window);
		}

		/// <summary>
		/// Without a storyboard the running device's idiom decides; otherwise the target runtime
		/// does: Pad gives iPad, TV gives appleTV4, and anything else gives the 3.5-inch iPhone.
		/// renderAsPad is true only for pad.
		/// </summary>
		static RectangleF GetDefaultScreenSize (ProxiedUiKitObject model, out bool renderAsPad)
		{
			RectangleF defaultScreenSize;

			if (model.Storyboard == null)
			{
				// Proxy process, Preview
				renderAsPad = UIDevice.CurrentDevice.UserInterfaceIdiom == UIUserInterfaceIdiom.Pad;
				defaultScreenSize = renderAsPad ? iPad : iPhoneStandard;
			}
			else
			{
				var target = model.Storyboard.TargetRuntime;
				renderAsPad = target == DeviceFamily.Pad;
				if (renderAsPad)
					defaultScreenSize = iPad;
				else if (target == DeviceFamily.TV)
					defaultScreenSize = appleTV4;
				else
					defaultScreenSize = iPhoneStandard;
			}

			return defaultScreenSize;
		}

		/// <summary>
		/// Starts from a default frame, or the view's own frame, and lets the destination metrics
		/// type pick the size. WatchKit scroll content can then grow the height, and landscape
		/// swaps width and height for every destination except freeform; for example, retina4 in
		/// landscape returns iPhoneLong with its sides swapped.
		/// </summary>
		static CGRect GetScreenSize (ProxiedUiKitObject model, SimulatedMetricsContainer metrics, out bool renderAsPad)
		{
			CGRect statusBarFrame = UIApplication.SharedApplication.GetStatusBarFrame ();
			RectangleF bottomLayoutFrame = model is ProxiedViewController ? ((ProxiedViewController) model).BottomBarFrame : RectangleF.Empty;
			RectangleF topLayoutFrame = model is ProxiedViewController ? ((ProxiedViewController) model).TopBarFrame : RectangleF.Empty;
			var vc = model.ProxiedObject as UIViewController;

			// When translucency is not set explicitly, it defaults to true only outside legacy UI
			// for a controller that extends its layout under the top edge.
			bool translucentTopBar = metrics.TopBar != null && metrics.TopBar.IsTranslucentWithDefault (
				!NativeExtensions.ApplicationUsesLegacyUI && vc != null && vc.EdgesForExtendedLayout.HasFlag (UIRectEdge.Top));
			bool translucentBottomBar = metrics.BottomBar != null && metrics.BottomBar.IsTranslucent;
			bool isWatchKit = model.IsWatchKitStoryboard;

			RectangleF defaultScreenSize = GetDefaultScreenSize (model, out renderAsPad);
			var storyboardMetrics = model.Storyboard?.DefaultSimulatedMetrics;
			bool landscape = metrics.Orientation != null && !metrics.Orientation.IsPortrait;

			if (model.ProxiedObject is UIView)
				defaultScreenSize = ((UIView) model.ProxiedObject).Frame.ToRectangleF ();

			if (metrics.Destination is SimulatedScreenMetrics)
			{
				var screenMetrics = (SimulatedScreenMetrics) metrics.Destination;
				switch (screenMetrics.Type)
				{
					case "retina3.5":
						defaultScreenSize = iPhoneStandard;
						break;
					case "retina4":
						defaultScreenSize = iPhoneLong;
						break;
					case "retina47":
						defaultScreenSize = iphone47;
						break;
					case "retina55":
						defaultScreenSize = iphone55;
						break;
					case "iPad":
						defaultScreenSize = iPad;
						renderAsPad = true;
						break;
					default:
						// Unrecognised screen types fall back to the device or storyboard default.
						defaultScreenSize = GetDefaultScreenSize (model, out renderAsPad);
						break;
				}
			}
			else if (metrics.Destination is SimulatedFreeformSizeMetrics)
			{
				var freeformMetrics = (SimulatedFreeformSizeMetrics) metrics.Destination;
				var viewController = model as ProxiedViewController;
				var view = viewController != null ? viewController.View : model as ProxiedView;
				// An explicit freeform size wins; otherwise the view's frame is extended by the
				// bar padding.
				if (!freeformMetrics.Size.IsEmpty)
				{
					defaultScreenSize = new RectangleF (PointF.Empty, freeformMetrics.Size);
				}
				else if (view != null)
				{
					defaultScreenSize = ((UIView) view.ProxiedObject).Frame.ToRectangleF ();

					float topPadding = 0;
					if (metrics.TopBarSet && metrics.TopBar != null && !translucentTopBar)
						topPadding += (float) statusBarFrame.Height;
					if (!translucentTopBar)
						topPadding += topLayoutFrame.Height;

					// Example: with a 20-point status bar, a 44-point opaque top bar and a
					// 49-point opaque bottom bar, topPadding is 64 and bottomPadding is 113, so a
					// view frame of (0,64,320,455) becomes (0,0,320,568).
					defaultScreenSize.Y -= topPadding;

					float bottomPadding = topPadding;
					if (NativeExtensions.ApplicationUsesLegacyUI)
						bottomPadding += bottomLayoutFrame.Height;
					else if (!translucentBottomBar)
						bottomPadding += bottomLayoutFrame.Height;
					defaultScreenSize.Height += bottomPadding;
				}
			}
			else if (metrics.Destination is SimulatedSplitViewDetailSizeMetrics)
			{
				// When the storyboard's default destination is different, the size comes from a
				// recursive call with those defaults. That call already applies their orientation,
				// so landscape is cleared here.
				if (storyboardMetrics != null && !(storyboardMetrics.Destination is SimulatedSplitViewDetailSizeMetrics))
				{
					var defaultMetrics = GetScreenSize (model, storyboardMetrics, out renderAsPad);
					defaultScreenSize = defaultMetrics.ToRectangleF ();
					landscape = false;
				}
				else if (model.TargetRuntime == DeviceFamily.TV)
				{
					defaultScreenSize = appleTVDetail;
				}
				else
				{
					defaultScreenSize = renderAsPad ? iPad : iPhoneLong;
				}
			}
			else if (metrics.Destination is SimulatedSplitViewMasterSizeMetrics)
			{
				if (storyboardMetrics != null && !(storyboardMetrics.Destination is SimulatedSplitViewMasterSizeMetrics))
				{
					var defaultMetrics = GetScreenSize (model, storyboardMetrics, out renderAsPad);
					defaultScreenSize = defaultMetrics.ToRectangleF ();
					// On iPad the master column is narrowed to 320 points.
					if (renderAsPad)
						defaultScreenSize.Width = 320;
					landscape = false;
				}
				else if (model.IsTVStoryboard)
				{
					defaultScreenSize = appleTVMaster;
				}
				else
				{
					// A 320-point column, 852 points tall on iPad and 568 otherwise.
					defaultScreenSize = new RectangleF (0, 0, 320, (renderAsPad ? 852 : 568));
				}
			}
			else if (metrics.Destination is SimulatedModalPageSheetMetrics)
			{
				defaultScreenSize = iPad;
			}
			else if (metrics.Destination is SimulatedModalFormSheetMetrics)
			{
				defaultScreenSize = new RectangleF (0, 0, 540, 620);
			}
			else if (UseUIViewFrame (model))
			{
				// Reached only when the destination is none of the metrics types handled above.
				defaultScreenSize = ((UIView) model.ProxiedObject).Frame.ToRectangleF ();
			}
			else if (UseSizeClassFrame (model))
			{
				defaultScreenSize = new RectangleF (PointF.Empty, model.CurrentSizeClass.ToSizeF (isWatchKit));
			}
			else
			{
				defaultScreenSize = GetDefaultScreenSize (model, out renderAsPad);
			}

			if (isWatchKit)
			{
				// WatchKit scroll content can make the height larger, up to the content height
				// plus the top inset, but never smaller.
				var scroll = (vc != null) ? vc.View as UIScrollView : null;
				if (scroll != null)
				{
					var size = (float) (scroll.ContentSize.Height + scroll.ContentInset.Top);
					defaultScreenSize.Height = Math.Max (defaultScreenSize.Height, size);
				}
			}

			if (landscape && metrics.Destination is SimulatedFreeformSizeMetrics == false)
				defaultScreenSize = new RectangleF (defaultScreenSize.Location.X, defaultScreenSize.Location.Y, defaultScreenSize.Height, defaultScreenSize.Width);
			return defaultScreenSize;
		}

		/// <summary>
		/// In Xib documents a view keeps its own frame only when it has no simulated metrics;
		/// everywhere else any view does.
		/// </summary>
		static bool UseUIViewFrame (ProxiedUiKitObject model)
		{
			if (model.Storyboard is Xib)
				return model.ProxiedObject is UIView && !model.HasSimulatedMetrics;
			return model.ProxiedObject is UIView;
		}

		/// <summary>
		/// Size-class frames are used in storyboards that enable size classes, except tvOS ones.
		/// </summary>
		static bool UseSizeClassFrame (ProxiedUiKitObject model)
		{
			return model.Storyboard != null && model.Storyboard.UseSizeClasses && !model.IsTVStoryboard;
		}

		/// <summary>
		/// Controllers get the full screen frame, and views get viewSize. Under legacy UI with no
		/// explicit top bar, viewSize starts below the status bar: a 320x568 screen with a 20-point
		/// bar gives a view at y 20 sized 320x548. A Scene parent and the window keep their
		/// locations but take the screen size.
		/// </summary>
		static CGRect SetDesiredFrame (ProxiedUiKitObject model, SimulatedMetricsContainer metrics, UIWindow window)
		{
			bool renderAsPad;
			var statusBarFrame = UIApplication.SharedApplication.GetStatusBarFrame ();
			var screenSize = GetScreenSize (model, metrics, out renderAsPad);
			var viewSize = screenSize;

			if (NativeExtensions.ApplicationUsesLegacyUI && !metrics.TopBarSet)
			{
				viewSize.Y += statusBarFrame.Height;
				viewSize.Height -= statusBarFrame.Height;
			}

			if (model is ProxiedViewController)
				model.SetFrame (screenSize.ToRectangleF ());
			else
				model.SetFrame (viewSize.ToRectangleF ());

			if (model.Parent is Scene)
			{
				var scene = (Scene) model.Parent;
				scene.SetFrame (new RectangleF (scene.Frame.Location, screenSize.Size.ToSizeF ()));
			}

			window.Frame = new CGRect (window.Frame.Location, screenSize.Size);
			return viewSize;
		}

		/// <summary>
		/// With both containers, the tab bar holds the navigation controller, which takes the
		/// parsed controller's tab item and pushes it only after the root is set. With a tab bar
		/// only, the item is swapped for a blank one while the child is added and then restored.
		/// </summary>
		static void EmbedViewController (ProxiedUiKitObject vcModel, CGRect viewSize, UIViewController parsedController, UITabBarController tabBarController, UINavigationController navigationController, UIWindow window)
		{
			try
			{
				if (parsedController is UIPageViewController)
					((UIPageViewController) parsedController).Delegate = new TypeInstantiators.PageViewControllerDelegate ();

				if (navigationController != null && tabBarController != null)
				{
					tabBarController.AddChildViewController (navigationController);
					navigationController.TabBarItem = parsedController.TabBarItem;

					window.RootViewController = tabBarController;
					window.RootViewController.View.Frame = parsedController.View.Frame;

					navigationController.PushViewController (parsedController, false);
				}
				else if (tabBarController != null)
				{
					window.RootViewController = tabBarController;
					window.RootViewController.View.Frame = parsedController.View.Frame;

					var tabBarItem = parsedController.TabBarItem;
					parsedController.TabBarItem = new UITabBarItem ();
					tabBarController.AddChildViewController (parsedController);
					parsedController.TabBarItem = tabBarItem;
				}
				else if (navigationController != null)
				{
					window.RootViewController = navigationController;
					window.RootViewController.View.Frame = parsedController.View.Frame;
					navigationController.PushViewController (parsedController, false);
				}
				else
				{
					// Workaround to not modify the controllers view size
					var autoSizeSubviews = parsedController.View.AutosizesSubviews;
					var parsedViewFrame = parsedController.View.Frame;

					// Turning autosizing off while the controller becomes root stops its subviews
					// from being resized; afterwards the saved frame and the flag are both put
					// back.
					parsedController.View.AutosizesSubviews = false;
					window.RootViewController = parsedController;
					parsedController.View.Frame = parsedViewFrame;

					parsedController.View.AutosizesSubviews = autoSizeSubviews;
				}

				// Set the selected size on the view. The weird arithamtic is the only way to successfully trigger an update.
				if (!(vcModel.ProxiedObject is UIViewController) && parsedController.View.Subviews.Length == 1)
				{
					// A plain view hosted alone in the placeholder controller gets the size
					// directly, at the origin.
					parsedController.View.Subviews [0].Frame = new CGRect (CGPoint.Empty, viewSize.Size);
				}
				else
				{
					// Setting a frame one point larger first makes the following assignment a real
					// size change.
					window.RootViewController.View.Frame = new CGRect (viewSize.Location, new CGSize (viewSize.Width + 1, viewSize.Height + 1));
					window.RootViewController.View.Frame = viewSize;
				}

				// Resize the navigation bar to the correct width
				if (parsedController is UINavigationController)
				{
					var navigationBar = ((UINavigationController) parsedController).NavigationBar;
					if (navigationBar != null)
					{
						var frame = navigationBar.Frame;
						// Only the width changes, to match the view; position and height stay the
						// same.
						navigationBar.Frame = new CGRect (frame.X, frame.Y, viewSize.Width, frame.Height);
					}
				}
			}
			catch (Exception ex)
			{
				// Records the error, then embeds an error PlaceholderViewController in its place
				// using the same containers and window.
				vcModel.SetError (ex);

				EmbedViewController (
					vcModel,
					viewSize,
					new PlaceholderViewController (vcModel.DisplayClassName, PlaceholderStyle.Error | PlaceholderStyle.Inset | PlaceholderStyle.CenterViewController),
					tabBarController,
					navigationController,
					window);
			}
		}
	}
}
