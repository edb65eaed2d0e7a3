/*
 * Builds live UIKit objects from xib and storyboard XML for a designer server, adding
 * UIKit-specific type conversion, object creation and per-element parsing hooks to ServerParser.
 * Parse runs the base parse, hides views that are not installed, connects outlets, sets the window
 * tint, renders each controller or view, and then matches constraint conflicts for the root
 * document. Rendering lays each tree out twice. Temporary width, height and position constraints
 * first pin views to their document frames; the real constraints then replace them, and the native
 * frames are copied back into the model. View controller classes get their loadView swizzled so
 * that the view parsed from XML, or a placeholder, becomes the controller's view; the static
 * SwizzledViews map carries that link from parsing to rendering and is cleared at the start of
 * each Parse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using UIKit;
using MonoTouch.Design.Server;
using Xamarin.Designer;

namespace MonoTouch.Design
{
	/// <summary>
	/// Overrides ServerParser hooks for conversion, instantiation and element parsing, and adds
	/// ParseElement overloads for UIKit model and native types. Rendering and frame refresh are
	/// static helpers driven from Parse.
	/// </summary>
	public class UIKitParser : ServerParser
	{
		/// <summary>
		/// Classes declared in the binding assembly whose loadView has already been replaced.
		/// HashSet.Add returns false for a class that is already present, so each class is swizzled
		/// at most once per process.
		/// </summary>
		static HashSet<Type> SwizzledViewControllers = new HashSet<Type> ();
		/// <summary>
		/// Links each created view controller to the view its swizzled loadView should install. A
		/// null value means the controller was created here but no view was parsed for it, which
		/// yields a placeholder. Controllers that are not keys fall through to the original
		/// loadView. Entries are added with null in the static InstantiateNativeObject, overwritten
		/// by the "view" element in ParseElement(ProxiedViewController), and cleared by Parse.
		/// </summary>
		public static Dictionary<UIViewController, UIView> SwizzledViews = new Dictionary<UIViewController, UIView> ();

		/// <summary>
		/// Built once during type initialization. Maps a return type to a compiled delegate that
		/// calls the matching TypeInstantiators factory, and is consulted before generic
		/// construction in InstantiateNativeObject.
		/// </summary>
		readonly static Dictionary<Type, Func<ParseContext, object>> InstantiateObjectMethods = CreateInstantiateObjectMethods ();
		/// <summary>
		/// Maps a return type to a compiled TypeParser converter. ParseFromXml uses it when the
		/// base parser cannot produce the requested type.
		/// </summary>
		readonly static Dictionary<Type, Func<ParseContext, object>> XmlTypeConverters = CreateXmlTypeConverters ();

		public UIKitParser ()
		{
		}

		/// <summary>
		/// Walks from the requested controller type up the base chain until it reaches a type
		/// declared in the binding assembly, because that is the class whose native loadView gets
		/// replaced. If the walk reaches object or null without finding one, nothing is swizzled.
		/// Call this before the controller instance exists so that its first view access already
		/// goes through SwizzledLoadView.
		/// </summary>
		static void SwizzleViewController (Type viewControllerType)
		{
			var type = viewControllerType;
			while (type != null && type != typeof (object) && !type.IsDeclaredInMonoTouch ())
				type = type.BaseType;

			// The Add call sits last in the condition, so the set only records classes that really
			// get swizzled.
			if (type != null && type.IsDeclaredInMonoTouch () && SwizzledViewControllers.Add (type)) {
				var _class = new Class (type);
				_class.SwizzleInstanceMethod (Selector.GetHandle ("loadView"), SwizzledLoadView);
			}
		}

		/// <summary>
		/// Replacement loadView implementation. It receives the original implementation plus the
		/// receiver handle and selector, resolves the managed controller, and decides between
		/// installing a parsed view, installing a placeholder or running the original code.
		/// </summary>
		static void SwizzledLoadView (IMP0 originalLoadView, IntPtr id, IntPtr sel)
		{
			UIView view;
			// Runtime.GetNSObject returns the managed wrapper for the native receiver, so the
			// dictionary lookup matches the instances created in InstantiateNativeObject.
			var vc = (UIViewController)Runtime.GetNSObject (id);
			if (SwizzledViews.TryGetValue (vc, out view)) {
				if (view == null) {
					if (vc is GLKit.GLKViewController)
						view = new GLKPlaceholderView ("GLKit View Controller", PlaceholderStyle.ViewController);
					else if (vc is AVKit.AVPlayerViewController)
						view = null;
					else {
						// Strips only a leading "UI" before humanizing, compared ordinally. For
						// example, UIPageViewController becomes "PageViewController" before
						// ToHumanString, and a user type without the prefix keeps its full name.
						var typeName = vc.GetType ().Name;
						if (typeName.StartsWith ("UI", StringComparison.Ordinal))
							typeName = typeName.Substring (2);
						view = new PlaceholderView (typeName.ToHumanString (), PlaceholderStyle.ViewController);
					}
				}
				// Null at this point comes only from the AVPlayerViewController case, so that
				// controller builds its own view.
				if (view == null) {
					originalLoadView (id, sel);
				} else {
					// Assigning View directly means the original loadView never runs for this
					// controller.
					vc.View = view;
				}
			} else {
				originalLoadView (id, sel);
			}
		}

		/// <summary>
		/// Picks every public static method of TypeInstantiators that takes exactly one
		/// ParseContext and compiles a call to it into a Func&lt;ParseContext, object&gt;. The
		/// dictionary key is the method's return type, so two such methods returning the same type
		/// make Add throw during type initialization.
		/// </summary>
		static Dictionary<Type, Func<ParseContext, object>> CreateInstantiateObjectMethods ()
		{
			var dict = new Dictionary<Type, Func<ParseContext, object>> ();
			foreach (var m in typeof (TypeInstantiators).GetMethods (BindingFlags.Static | BindingFlags.Public)) {
				var ps = m.GetParameters ();
				if (ps.Length == 1 && ps [0].ParameterType == typeof (ParseContext)) {
					var p = Expression.Parameter (typeof (ParseContext), "a");
					// Expression.Convert to object boxes value-type results, so factories
					// returning structs fit the same delegate signature as reference types.
					var func = Expression.Lambda<Func<ParseContext, object>> (Expression.Convert (Expression.Call (null, m, p), typeof (object)), p).Compile ();
					dict.Add (m.ReturnType, func);
				}
			}
			return dict;
		}

		/// <summary>
		/// Same scan and compilation as CreateInstantiateObjectMethods, applied to TypeParser. The
		/// same rule holds: one method per return type.
		/// </summary>
		static Dictionary<Type, Func<ParseContext, object>> CreateXmlTypeConverters ()
		{
			var dict = new Dictionary<Type, Func<ParseContext, object>> ();
			foreach (var m in typeof (TypeParser).GetMethods (BindingFlags.Static | BindingFlags.Public)) {
				var ps = m.GetParameters ();
				if (ps.Length == 1 && ps [0].ParameterType == typeof (ParseContext)) {
					var p = Expression.Parameter (typeof (ParseContext), "a");
					var func = Expression.Lambda<Func<ParseContext, object>> (Expression.Convert (Expression.Call (null, m, p), typeof (object)), p).Compile ();
					dict.Add (m.ReturnType, func);
				}
			}
			return dict;
		}

		/// <summary>
		/// Handles the conversions the base class does not cover. Native-size numbers go through a
		/// 32-bit invariant-culture conversion first; for example, the string "2.5" requested as
		/// nfloat becomes float 2.5 and then nfloat 2.5. Values outside the 32-bit range make
		/// Convert throw OverflowException.
		/// </summary>
		protected override object ChangeType (object value, Type type)
		{
			if (type == typeof (nfloat)) {
				return (nfloat)(float)Convert.ChangeType (value, typeof (float), CultureInfo.InvariantCulture);
			}
			else if (type == typeof (nint)) {
				return (nint)(int)Convert.ChangeType (value, typeof (int), CultureInfo.InvariantCulture);
			}
			else if (type == typeof (nuint)) {
				return (nuint)(uint)Convert.ChangeType (value, typeof (uint), CultureInfo.InvariantCulture);
			}
			else if (type == typeof (CGSize) && value is SizeF) {
				var sizeF = (SizeF)value;
				return new CGSize (sizeF.Width, sizeF.Height);
			}
			else if (type == typeof (CGRect) && value is RectangleF) {
				var rectangleF = (RectangleF)value;
				return new CGRect (rectangleF.X, rectangleF.Y, rectangleF.Width, rectangleF.Height);
			}
			else if (type == typeof (CGPoint) && value is PointF) {
				var pointF = (PointF)value;
				return new CGPoint (pointF.X, pointF.Y);
			}
			return base.ChangeType (value, type);
		}

		/// <summary>
		/// Property lookup uses the runtime type of the instance, so a custom subclass exposes its
		/// own properties as well as inherited ones.
		/// </summary>
		protected override PropertyInfo XmlPropertyToClrProperty (object value, string localName)
		{
			return ServerTypeSystem.XmlPropertyToClrProperty (value.GetType (), localName);
		}

		protected override object XmlToEnum (Type enumType, string value)
		{
			return ServerTypeSystem.XmlToEnum (enumType, value);
		}

		/// <summary>
		/// Chooses the CLR type for the current element. The element name decides whether parsing
		/// happens at all; a resolvable customClass attribute only narrows the type. If the element
		/// name is unknown, the result is false even when customClass resolves. If customClass is
		/// blank or ToType yields null, the element's own type is used.
		/// </summary>
		protected override bool ParseFromXml (ParseContext context, out object result)
		{
			Type constrainingCustomClass = null;

			var customClass = context.AsXElement.AttributeOrDefault ("customClass", null);
			if (!String.IsNullOrWhiteSpace (customClass))
				constrainingCustomClass = context.CustomClassManager.ToType (customClass);

			Type type;
			if (!ServerTypeSystem.XmlTypeToClrType (context.LocalName, out type, context.IsWatchKitStoryboard)) {
				result = null;
				return false;
			}

			if (constrainingCustomClass == null)
				constrainingCustomClass = type;

			return ParseFromXml (context, constrainingCustomClass, out result);
		}

		/// <summary>
		/// The base parser gets the first chance. Only when it declines is the TypeParser table
		/// consulted, keyed on the exact type, so a subclass without its own converter is not
		/// matched.
		/// </summary>
		protected override bool ParseFromXml (ParseContext context, Type type, out object result)
		{
			if (base.ParseFromXml (context, type, out result))
				return true;

			Func<ParseContext, object> func = null;
			try {
				if (XmlTypeConverters.TryGetValue (type, out func)) {
					result = func (context);
					return true;
				}
			} catch (Exception ex) {
				LoggingService.LogError ("Error in type parser for: {0}{1}{2}", type, Environment.NewLine, ex);
				throw;
			}

			result = null;
			return false;
		}

		/// <summary>
		/// Orchestrates one document. The order matters: native frames come from the model before
		/// any layout, hiding is applied before rendering, outlets are connected before rendering,
		/// and constraint matching runs last on the rendered state.
		/// </summary>
		public override object Parse (ParseContext context)
		{
			// Clearing first stops controllers from an earlier document from supplying views
			// through the swizzled loadView.
			SwizzledViews.Clear ();

			// The stopwatch covers the whole method. Render and constraint matching are timed
			// separately with DateTime for the log lines.
			var timer = System.Diagnostics.Stopwatch.StartNew ();

			var model = base.Parse (context);

			var xib = context.ModelObject as Xib;
			var storyboard = context.ModelObject as Storyboard;
			var scene = context.ModelObject as Scene;
			var rootViewController = context.ModelObject as ProxiedViewController;
			var rootObject = context.ModelObject as ProxiedUiKitObject;

			// Created up front but only used after rendering, and only for a root document that
			// uses autolayout.
			var constraintMatcher = new ConstraintModelMatcher ();

			if (context.ModelObject != null)
				UpdateNativeFrameFromModel (context.ModelObject);

			// Xib documents apply installed state to every top-level controller and view,
			// storyboards to every scene, and anything else to the single root model object.
			if (xib != null) {
				foreach (var controller in xib.Objects.OfType<ProxiedViewController> ())
					ApplyVariations (controller);
				foreach (var v in xib.Objects.OfType<ProxiedView> ())
					ApplyVariations (v);
			} else if (storyboard != null) {
				foreach (var scn in storyboard.Scenes)
					ApplyVariations (scn);

			} else
				ApplyVariations (context.ModelObject);

			// Outlets are connected on every proxied object in a xib, but only on the scene view
			// controllers of a storyboard or scene. A root controller or plain object handles
			// itself.
			if (xib != null) {
				foreach (var obj in xib.Objects.OfType<ProxiedUiKitObject> ())
					AttachOutlets (obj, context);
			} else if (storyboard != null) {
				foreach (var scn in storyboard.Scenes)
					AttachOutlets (scn.ViewController, context);
			} else if (scene != null) {
				AttachOutlets (scene.ViewController, context);
			} else if (rootViewController != null) {
				AttachOutlets (rootViewController, context);
			} else if (rootObject != null) {
				AttachOutlets (rootObject, context);
			}

			// The context window is cast to UIWindow here, and the rendering helpers below assume
			// the same.
			var window = (UIWindow)context.Window;

			// The tint is assigned even when it is null. That resets any tint left on the shared
			// window by a previous storyboard whenever the document is not a storyboard.
			if (!NativeExtensions.ApplicationUsesLegacyUI) {
				UIColor tintColor = null;
				if (context.Storyboard is Storyboard)
					tintColor = (UIColor)((Storyboard)context.Storyboard).GlobalTintColor;
				window.TintColor = tintColor;
			}

			var then = DateTime.Now;
			Render (context);
			var duration = (DateTime.Now - then).TotalMilliseconds;

			// Constraint logs are matched only for the root context, and only when there is no
			// storyboard or the storyboard enables autolayout.
			if (context.IsRoot) {
				if (context.Storyboard == null || context.Storyboard.UseAutolayout) {
					then = DateTime.Now;
					constraintMatcher.ParseLogsIfNecessary ();
					constraintMatcher.MatchConflictsWithModel (context.ModelObject);
					LoggingService.LogInfo ("Matching constraints took: {0}", (DateTime.Now - then).TotalMilliseconds);
				}
			}

			timer.Stop ();

			LoggingService.LogInfo ("Rendering took: {0}ms", duration);
			LoggingService.LogInfo ("Server parse took {0}ms", timer.ElapsedMilliseconds);

			return model;
		}

		/// <summary>
		/// Pushes document frames onto native views before any layout. Only visual objects whose
		/// XML has a frame or frameInset are touched. Under legacy UI, the insetFor6xAndEarlier
		/// inset is added to the frame, and its negation is stored as DocumentFrameDelta. For
		/// example, frame (10,20,100,40) with inset (0,-20,0,20) becomes (10,0,100,60), with delta
		/// (0,20,0,-20).
		/// </summary>
		void UpdateNativeFrameFromModel (ModelObject root)
		{
			var views = root.WalkChildren ().OfType<VisualObject> ().Where (x => x.Element.GetFrameOrFrameInset () != null);
			foreach (var item in views) {
				var frame = item.Frame;

				var xml = item.Element;
				var targetView = item is ProxiedUiKitObject ? ((ProxiedUiKitObject)item).ProxiedObject as UIView : null;
				if (NativeExtensions.ApplicationUsesLegacyUI) {
					RectangleF? inset = xml.GetInset ("insetFor6xAndEarlier");
					// A variation element carries no inset of its own, so the inset of its parent
					// element is used.
					if (inset == null && xml.Name.LocalName == "variation")
						inset = xml.Parent.GetInset ("insetFor6xAndEarlier");

					if (inset.HasValue) {
						frame.X += inset.Value.X;
						frame.Y += inset.Value.Y;
						frame.Width += inset.Value.Width;
						frame.Height += inset.Value.Height;

						item.DocumentFrameDelta = new RectangleF (-inset.Value.X, -inset.Value.Y, -inset.Value.Width, -inset.Value.Height);
					}
				}

				// Bars owned by a controller have their frame set on the model only. Other proxied
				// UIViews get the native Frame directly. Items that are neither get nothing here.
				var bar = item as ProxiedBar;
				if (bar != null && bar.IsOwnedByController)
					item.SetFrame (frame, false);
				else if (targetView != null)
					targetView.Frame = frame;
			}
		}

		/// <summary>
		/// Unwraps a scene to its controller and a controller to its root view, then walks that
		/// view tree and sets Hidden on native views whose model is not installed. Installed views
		/// are left unchanged, so nothing here un-hides a view. A controller without a view ends
		/// the walk immediately.
		/// </summary>
		internal static void ApplyVariations (ModelObject model)
		{
			var sceneModel = model as Scene;
			if (sceneModel != null)
				model = sceneModel.ViewController;

			var controllerModel = model as ProxiedViewController;
			if (controllerModel != null)
				model = controllerModel.View;

			var viewModel = model as ProxiedView;
			if (viewModel != null) {
				var uiview = viewModel.ProxiedObject as UIView;
				if (uiview != null) {
					if (!viewModel.Installed) {
						uiview.Hidden = true;
					}
				}

				foreach (var subview in viewModel.Subviews)
					ApplyVariations (subview);
			}
		}

		/// <summary>
		/// Dispatches on the kind of root model. Every controller, view or scene is rendered inside
		/// its own autorelease pool, so native temporaries are drained per item. A root that is a
		/// proxied object but neither a controller nor a view only gets Renderer.Preflight.
		/// </summary>
		internal static void Render (ParseContext context)
		{
			var xib = context.ModelObject as Xib;
			if (xib != null) {
				foreach (var controller in xib.Objects.OfType<ProxiedViewController> ()) {
					using (new NSAutoreleasePool ())
						RenderTheViewController (controller, context);
				}
				foreach (var view in xib.Objects.OfType<ProxiedView> ()) {
					using (new NSAutoreleasePool ())
						RenderTheView (view, context);
				}
			} else {
				var storyboard = context.ModelObject as Storyboard;
				if (storyboard != null) {
					foreach (var scene in storyboard.Scenes) {
						using (new NSAutoreleasePool ())
							RenderTheScene (scene, context);
					}
				} else {
					var scene = context.ModelObject as Scene;
					if (scene != null) {

						using (new NSAutoreleasePool ())
							RenderTheScene (scene, context);
					} else {

						var rootController = context.ModelObject as ProxiedViewController;
						if (rootController != null) {
							using (new NSAutoreleasePool ())
								RenderTheViewController (rootController, context);
						} else {
							var view = context.ModelObject as ProxiedView;
							if (view != null) {
								using (new NSAutoreleasePool ())
									RenderTheView (view, context);
							} else {
								var root = context.ModelObject as ProxiedUiKitObject;
								if (root != null)
									Renderer.Preflight (root);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Catches and records the error on the model, so one failing view in a xib does not stop
		/// the remaining views and controllers from rendering.
		/// </summary>
		static void RenderTheView (ProxiedView view, ParseContext context)
		{
			try {
				RenderTheViewCore (view, context);
			} catch (Exception ex) {
				view.SetError (ex);
			}
		}

		/// <summary>
		/// Renders a standalone view, such as a top-level xib view. The sequence is: apply metrics,
		/// lay out, pin the tree to document frames with temporary constraints, attach filtered
		/// constraints, refresh, render, refresh, attach all constraints, lay out again, and do a
		/// final refresh in the constraint update phase.
		/// </summary>
		static void RenderTheViewCore (ProxiedView view, ParseContext context)
		{
			var window = (UIWindow)context.Window;
			var outerView = view.ProxiedObject as UIView;

			// The starting location is saved because metrics and layout can move the view; it is
			// written back at the end, so only the computed size survives.
			var originalLocation = view.Frame.Location;
			if (outerView != null)
				originalLocation = new PointF ((float)outerView.Frame.Location.X, (float)outerView.Frame.Location.Y);

			Renderer.Preflight (view);

			var metrics = view.SimulatedMetrics;
			// Storyboard-computed metrics override the view's own metrics only for top-level xib
			// views that declare simulated metrics.
			if (context.Storyboard != null && view.Parent is Xib && view.HasSimulatedMetrics) {
				metrics = context.Storyboard.CalculateMetrics (view);
			}

			Renderer.ApplyMetrics (metrics, (UIWindow)context.Window, view, view.ProxiedObject);

			// The window's root controller view is laid out before the outer view, so the outer
			// view lays out inside a container that is already sized. Layout failures are recorded
			// on the model and rendering continues.
			if (outerView != null) {
				try {
					window.RootViewController.View.SetNeedsLayout ();
					window.RootViewController.View.LayoutIfNeeded ();
					outerView.SetNeedsLayout ();
					outerView.LayoutIfNeeded ();
				} catch (Exception ex) {
					view.SetError (ex);
				}
			}

			// The first AttachConstraints pass (false) adds only the constraints chosen by
			// FilterConstraints. The second pass (true) adds the rest. Each pass removes a view's
			// temporary frame constraints once a real constraint references the view.
			CreateConstraintsForFrame (view);
			AttachConstraints (view, context, false, null, null);
			RefreshFrames (view, context, false);
			RecursiveRender (window, view);
			RefreshFrames (view, context, false);
			AttachConstraints (view, context, true, null, null);

			try {
				if (outerView != null)
					outerView.LayoutIfNeeded ();
				// This refresh passes true, so frames are stored in the model's constraint update
				// phase rather than as plain frames.
				RefreshFrames (view, context, true);
			} catch (Exception ex) {
				view.SetError (ex);
			}


			// Intrinsic sizes and ambiguous layout variables are captured only after the final
			// layout, so they reflect the fully constrained tree.
			RefreshSizeProperties (view);

			// Restores the saved origin and keeps the new size. For example, a view saved at (0,0)
			// that layout moved to (0,20) with size 320×200 ends as (0,0,320,200). The constrained
			// frame is corrected the same way when constraints affect the view.
			view.SetFrame (new RectangleF (originalLocation, view.Frame.Size), false);
			if (Constraint.HasConstraintsAffecting (view))
				view.ConstrainedFrame = new RectangleF (originalLocation, view.ConstrainedFrame.Size);
		}

		/// <summary>
		/// Connects outlets by reflection on the native object. For each outlet, it scans public
		/// and non-public instance properties for an [Export] whose selector, or the property name
		/// when the selector is null, equals the outlet's property name. The destination id must
		/// also resolve in the parse cache. Only the first such property is set. Outlets with no
		/// match are skipped silently. One exception stops the remaining outlets and is recorded on
		/// the model.
		/// </summary>
		static void AttachOutlets (ProxiedUiKitObject model, ParseContext context)
		{
			if (model == null || model.ProxiedObject == null)
				return;

			var native = model.ProxiedObject;
			// Placeholders stand in for objects that could not be built, so their properties are
			// not written.
			if (native is IPlaceholder)
				return;

			var type = native.GetType ();

			try {
				foreach (var outlet in model.Outlets) {
					foreach (var property in type.GetProperties (BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)) {
						var exportAttribute = property.GetCustomAttribute<ExportAttribute> (true);
						if (exportAttribute != null &&
						    outlet.Property == (exportAttribute.Selector ?? property.Name) &&
						    context.Cache.TryGetValue (outlet.Destination, out var value)) {
							// If the destination is a placeholder, the object it wraps is assigned
							// instead of the placeholder itself.
							var placeholder = value as IPlaceholder;
							if (placeholder != null)
								value = placeholder.ActualObject;
							property.SetValue (native, value);
							break;
						}
					}
				}
			} catch (Exception ex) {
				model.SetError (ex);
			}
		}

		/// <summary>
		/// Convenience overload. A scene forwards to its view controller, and a null scene is
		/// ignored.
		/// </summary>
		static void AttachConstraints (Scene scene, ParseContext context, bool attachAllConstraints)
		{
			if (scene != null)
				AttachConstraints (scene.ViewController, context, attachAllConstraints);
		}

		/// <summary>
		/// Passes the native controller down so that constraints involving its layout guides can be
		/// created against it.
		/// </summary>
		static void AttachConstraints (ProxiedViewController controller, ParseContext context, bool attachAllConstraints)
		{
			if (controller != null)
				AttachConstraints (controller.View, context, attachAllConstraints, (UIViewController)controller.ProxiedObject);
		}

		/// <summary>
		/// Attaches model constraints to native views, depth first. When attachAllConstraints is
		/// false, only the subset from FilterConstraints is used. Constraints are kept only if
		/// installed and already backed by a native NSLayoutConstraint. Layout-guide constraints
		/// are added only when a parent controller is known, and are built lazily.
		/// parentConstraints holds the immediate parent's constraint set, so a child counts as
		/// constrained by constraints stored on its superview.
		/// </summary>
		static void AttachConstraints (ProxiedView view, ParseContext context, bool attachAllConstraints, UIViewController parentController = null, NSLayoutConstraint[] parentConstraints = null)
		{
			if (view == null)
				return;

			var nativeView = view.ProxiedObject as UIView;

			NSLayoutConstraint[] viewConstraints = null;

			if (nativeView != null) {
				var unfilteredConstraints = view.Constraints;
				if (!attachAllConstraints)
					unfilteredConstraints = FilterConstraints (view);
				//
				// Const can be installed after native object has become null, just before calling constraint.AddToView
				//
				var constraints = unfilteredConstraints
					.Where (c => c.Installed && !IsLayoutGuideInvolvedIn (context, c))
					.Select (c => new { Model = c, Native = c.ProxiedObject as NSLayoutConstraint })
					.Where (a => a.Native != null)
					.Select (a => a.Native);

				// Layout-guide constraints use the same filtered or unfiltered set as the rest,
				// but they keep only the entries that involve a guide. They are created on demand,
				// because they may have no native object yet.
				if (parentController != null) {
					constraints = constraints.Concat (
						(attachAllConstraints ? view.Constraints : FilterConstraints (view))
							.Where (c => c.Installed && IsLayoutGuideInvolvedIn (context, c))
							.Select (c => CreateLayoutGuideConstraintIfNecessary (context, parentController, c)));
				}

				viewConstraints = constraints.ToArray ();

				// Once a real constraint names this view, its temporary width/height constraints
				// are removed from the view and its left/top constraints from the superview, so
				// the two sets don't conflict. Views that translate their autoresizing mask keep
				// their temporary constraints.
				if (!view.TranslatesAutoresizingMaskIntoConstraints && IsConstrained (nativeView, viewConstraints, parentConstraints)) {
					if (view.TemporaryConstraints != null) {
						nativeView.RemoveConstraints (view.TemporaryConstraints);
						view.TemporaryConstraints = null;
					}

					if (view.TemporarySuperviewConstraints != null) {
						nativeView.Superview.RemoveConstraints (view.TemporarySuperviewConstraints);
						view.TemporarySuperviewConstraints = null;
					}
				}
			}

			// Subviews are processed before this view adds its own constraints. Any child
			// referenced by them therefore drops its temporary frame constraints first, because
			// this view's constraints are passed down as parentConstraints.
			foreach (var subview in view.Subviews)
				AttachConstraints (subview, context, attachAllConstraints, parentController, viewConstraints);

			if (viewConstraints != null && viewConstraints.Length > 0) {
				// Constraints the native view already holds are skipped, so the second pass does
				// not add again what the first pass attached.
				nativeView.AddConstraints (viewConstraints.Where (t => !nativeView.Constraints.Contains (t)).ToArray ());
			}
		}

		/// <summary>
		/// Picks the constraints attached in the first pass. The walk up the parents must reach a
		/// view controller; otherwise the result is empty, so a top-level xib view without a
		/// controller attaches nothing in that pass. A constraint is kept when one of its items is
		/// a view without a frame element, unless both items are views other than this one.
		/// </summary>
		static Constraint[] FilterConstraints (ProxiedView view)
		{
			ModelObject model = view;
			for (; !(model is ProxiedViewController); model = model.Parent) {
				if (model == null)
					return new Constraint [0];
			}
			var children = model.ToLookupDictionary ();
			return view.Constraints.Where (t => {
				// Items are resolved by id through the controller's lookup. When neither item
				// resolves, the constraint's own parent view is used as the first item.
				ProxiedView first = string.IsNullOrEmpty (t.FirstItem) ? null : children [t.FirstItem] as ProxiedView;
				ProxiedView second = string.IsNullOrEmpty (t.SecondItem) ? null : children [t.SecondItem] as ProxiedView;

				if (first == null && second == null)
					first = t.Parent as ProxiedView;

				// For example, a constraint held on superview S between child A and child B is
				// rejected here. A constraint between S and a child B that has no frame element is
				// kept, because B lacks a frame.
				if (first != null && first.Id != view.Id && second != null && second.Id != view.Id) {
					return false;
				}
				else if (first != null && first.HasFrameElement == false)
					return true;
				else if (second != null && second.HasFrameElement == false)
					return true;
				else
					return false;
			}).ToArray ();
		}

		/// <summary>
		/// Overload for controllers. It starts from the root view, and a controller without a view
		/// does nothing.
		/// </summary>
		static void CreateConstraintsForFrame (ProxiedViewController model)
		{
			if (model.View != null)
				CreateConstraintsForFrame (model.View);
		}

		/// <summary>
		/// Pins a view to its document frame with temporary constraints. Width and height come from
		/// the alignment rect of the model frame, and left and top are offsets from the superview.
		/// For example, a frame of (10,20,100,44) gives width 100, height 44, left equal to
		/// superview.left+10 and top equal to superview.top+20. This applies only to views that
		/// CanConstrain, have a superview, do not translate the autoresizing mask, and have a frame
		/// element. The recursion still visits every subview.
		/// </summary>
		static void CreateConstraintsForFrame (ProxiedView model)
		{	
			var view = model.ProxiedObject as UIView;
			var superview = view == null ? null : view.Superview;

			if (model.CanConstrain && view != null && superview != null && !view.TranslatesAutoresizingMaskIntoConstraints) {
				var frame = view.AlignmentRectForFrame (model.Frame);
				var wc = NSLayoutConstraint.Create (view, NSLayoutAttribute.Width,   NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, frame.Width);
				var hc = NSLayoutConstraint.Create (view, NSLayoutAttribute.Height,  NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, frame.Height);

				// For a stack view with subviews, its supporting constraints are installed only
				// long enough to ask which layout variables stay ambiguous; they are removed right
				// away.
				if (model is ProxiedStackView && model.Subviews.Length > 0) {
					var stackView = (UIView)model.ProxiedObject;

					var stackSuperview = stackView.Superview;
					var supportingConstraints = model.GetSupportingConstraints ().Where (t => t.Installed).ToArray ();
					var insideStackViewConstraints = supportingConstraints.Where (t => t.ParentView == model).Select (t => (NSLayoutConstraint)t.ProxiedObject).Where (o => o != null).ToArray ();
					var outsideStackViewConstraints = supportingConstraints.Where (t => t.ParentView == model.Parent).Select (t => (NSLayoutConstraint)t.ProxiedObject).Where (o => o != null).ToArray ();

					stackView.AddConstraints (insideStackViewConstraints);
					stackSuperview.AddConstraints (outsideStackViewConstraints);

					var missingLayoutVariables = stackView.GetLayoutVariablesWithAmbiguousValue ().ToArray ();

					// Remove the constraints to avoid conflicts.
					stackView.RemoveConstraints (insideStackViewConstraints);
					stackSuperview.RemoveConstraints (outsideStackViewConstraints);

					// If there are not sufficient supporting constraints to calculate the width of height of the stack view, don't use the temporary size constraints
					if (supportingConstraints.Length == 0 || missingLayoutVariables.Any (t => t == ConstraintTypeFlags.Width))
						wc = null;
					if (supportingConstraints.Length == 0 || missingLayoutVariables.Any (t => t == ConstraintTypeFlags.Height))
						hc = null;

				}

				// Views inside a stack view get a size constraint only on an axis without an
				// intrinsic size, and get no position constraints, because the stack view arranges
				// them. Other views get both sizes, minus any dropped above.
				if (model.HasFrameElement) {
					if (model.Parent is ProxiedStackView)
						model.TemporaryConstraints = new [] { view.IntrinsicContentSize.Width == UIView.NoIntrinsicMetric ? wc : null, view.IntrinsicContentSize.Height == UIView.NoIntrinsicMetric ? hc : null }.Where (t => t != null).ToArray ();
					else
						model.TemporaryConstraints = new [] { wc, hc }.Where (t => t != null).ToArray ();

					if (model.TemporaryConstraints != null)
						view.AddConstraints (model.TemporaryConstraints);

					// The left/top constraints are kept on the model, so AttachConstraints can
					// later remove them from the superview again.
					if (!(model.Parent is ProxiedStackView)) {
						model.TemporarySuperviewConstraints = new [] {
							NSLayoutConstraint.Create (view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, superview, NSLayoutAttribute.Left, 1, frame.X),
							NSLayoutConstraint.Create (view, NSLayoutAttribute.Top,  NSLayoutRelation.Equal, superview, NSLayoutAttribute.Top,  1, frame.Y)
						};
						superview.AddConstraints (model.TemporarySuperviewConstraints);
					}
				}
			}

			foreach (var subview in model.Subviews)
				CreateConstraintsForFrame (subview);
		}

		/// <summary>
		/// True when any of this view's new constraints, or its parent's, names the view as first
		/// or second item. Null parent constraints count as none.
		/// </summary>
		static bool IsConstrained (UIView view, NSLayoutConstraint[] newConstraints, IEnumerable<NSLayoutConstraint> parentConstraints)
		{
			return Enumerable.Concat (newConstraints, parentConstraints ?? Enumerable.Empty<NSLayoutConstraint> ())
				.Any (c => c.FirstItem == view || c.SecondItem == view);
		}

		/// <summary>
		/// True when either item id resolves in the cache to an object implementing
		/// IUILayoutSupport. Null item ids are not looked up.
		/// </summary>
		static bool IsLayoutGuideInvolvedIn (ParseContext context, Constraint c)
		{
			object obj;
			return (c.FirstItem != null && context.Cache.TryGetValue (c.FirstItem, out obj) && obj is IUILayoutSupport)
				|| (c.SecondItem != null && context.Cache.TryGetValue (c.SecondItem, out obj) && obj is IUILayoutSupport);
		}

		/// <summary>
		/// Translates the designer's attribute enum to UIKit's. A margin attribute is encoded as
		/// the matching AlignAll flag OR'd with the base attribute; for example, AlignAllLeft|Left
		/// maps to LeftMargin. Any value not listed maps to NoAttribute.
		/// </summary>
		static NSLayoutAttribute DesignerLayoutAttributeToUIKitLayoutAttribute (LayoutAttribute attribute)
		{
			switch (attribute) {
			case LayoutAttribute.NotAnAttribute: return NSLayoutAttribute.NoAttribute;
			case LayoutAttribute.Left: return NSLayoutAttribute.Left;
			case LayoutAttribute.Right: return NSLayoutAttribute.Right;
			case LayoutAttribute.Top: return NSLayoutAttribute.Top;
			case LayoutAttribute.Bottom: return NSLayoutAttribute.Bottom;
			case LayoutAttribute.Leading: return NSLayoutAttribute.Leading;
			case LayoutAttribute.Trailing: return NSLayoutAttribute.Trailing;
			case LayoutAttribute.Width: return NSLayoutAttribute.Width;
			case LayoutAttribute.Height: return NSLayoutAttribute.Height;
			case LayoutAttribute.CenterX: return NSLayoutAttribute.CenterX;
			case LayoutAttribute.CenterY: return NSLayoutAttribute.CenterY;
			case LayoutAttribute.Baseline: return NSLayoutAttribute.Baseline;
			case LayoutAttribute.FirstBaseline: return NSLayoutAttribute.FirstBaseline;
			case (LayoutAttribute.AlignAllLeft | LayoutAttribute.Left): return NSLayoutAttribute.LeftMargin;
			case (LayoutAttribute.AlignAllRight | LayoutAttribute.Right): return NSLayoutAttribute.RightMargin;
			case (LayoutAttribute.AlignAllTop | LayoutAttribute.Top): return NSLayoutAttribute.TopMargin;
			case (LayoutAttribute.AlignAllBottom | LayoutAttribute.Bottom): return NSLayoutAttribute.BottomMargin;
			case (LayoutAttribute.AlignAllLeading | LayoutAttribute.Leading): return NSLayoutAttribute.LeadingMargin;
			case (LayoutAttribute.AlignAllTrailing | LayoutAttribute.Trailing): return NSLayoutAttribute.TrailingMargin;
			case (LayoutAttribute.AlignAllCenterX | LayoutAttribute.CenterX): return NSLayoutAttribute.CenterXWithinMargins;
			case (LayoutAttribute.AlignAllCenterY | LayoutAttribute.CenterY): return NSLayoutAttribute.CenterYWithinMargins;
			default: return NSLayoutAttribute.NoAttribute;
			}
		}

		/// <summary>
		/// Returns the constraint's existing native object if it has one. Otherwise it builds an
		/// NSLayoutConstraint from cached items, where a missing id leaves the item null, and from
		/// the translated attributes, relation, multiplier and constant. The result is stored back
		/// on the model, so both AttachConstraints passes reuse the same native constraint.
		/// </summary>
		static NSLayoutConstraint CreateLayoutGuideConstraintIfNecessary (ParseContext context, UIViewController controller, Constraint constraint)
		{
			if (constraint.ProxiedObject != null)
				return (NSLayoutConstraint)constraint.ProxiedObject;

			var firstAttribute = DesignerLayoutAttributeToUIKitLayoutAttribute (constraint.FirstAttribute);
			var secondAttribute = DesignerLayoutAttributeToUIKitLayoutAttribute (constraint.SecondAttribute);
			object firstItem, secondItem;
			context.Cache.TryGetValue (constraint.FirstItem, out firstItem);
			context.Cache.TryGetValue (constraint.SecondItem, out secondItem);
			var result = NSLayoutConstraint.Create ((INativeObject)firstItem, firstAttribute, (NSLayoutRelation)constraint.Relation, (INativeObject)secondItem, secondAttribute, (nfloat)constraint.Multiplier, (nfloat)constraint.Constant);
			constraint.ProxiedObject = result;
			return result;
		}

		/// <summary>
		/// Creates the native object for an element when the base class did not. The element name
		/// fixes a constraining type. A customClass is used only if it derives from that type;
		/// otherwise an error is reported and the base type is built. A cached object with the same
		/// id is reused. Construction tries the TypeInstantiators table first and the generic path
		/// second. On failure, error is set even if a fallback object is returned, so callers can
		/// get both.
		/// </summary>
		protected override object InstantiateNativeObject (ParseContext context, out ProxiedException error)
		{
			var instance = base.InstantiateNativeObject (context, out error);
			if (instance != null) {
				return instance;
			} else {
				Type constrainingType = null;
				if (!ServerTypeSystem.XmlTypeToClrType (context.LocalName, out constrainingType, context.IsWatchKitStoryboard) || constrainingType == null)
					return null;

				var desiredType = constrainingType;

				var customClass = context.AsXElement.AttributeOrDefault ("customClass", null);
				var customClassInfo = context.CustomClassManager.TryGetCustomClassInfo (customClass);
				if (customClassInfo != null) {
					if (constrainingType.IsAssignableFrom (customClassInfo.Type)) {
						desiredType = customClassInfo.Type;
					} else {
						error = new ProxiedException (string.Format ("Custom class of type '{0}' is not a subclass of '{1}'", customClassInfo.Type.FullName, desiredType.FullName));
						customClassInfo = null;
					}
				}

				if (desiredType == typeof (UICollectionViewLayout))
					desiredType = typeof (UICollectionViewFlowLayout);

				// Swizzling happens before the controller exists, so its first View access already
				// runs SwizzledLoadView.
				if (typeof (UIViewController).IsAssignableFrom (desiredType))
					SwizzleViewController (desiredType);

				Func<ParseContext, object> func = null;
				object obj;
				var id = context.AsXElement.GetId ();
				if (!String.IsNullOrEmpty (id) && context.Cache.TryGetValue (id, out obj)) {
					// all good, lets use the cached object
				} else {
					try {
						if (InstantiateObjectMethods.TryGetValue (desiredType, out func)) {
							obj = func (context);
						} else {
							// A custom class whose static constructor failed is rethrown here,
							// which sends it through the fallback handling in the catch block.
							if (customClassInfo != null && customClassInfo.StaticCtorException != null)
								throw customClassInfo.StaticCtorException;
								
							obj = InstantiateNativeObject (context, desiredType, customClassInfo);
							// Components get a designer site, as IComponent expects, before any
							// parsing touches them.
							var component = obj as System.ComponentModel.IComponent;
							if (component != null) {
								component.Site = new DesignerSite ();
							}
						}

					} catch (Exception ex) {
						error = new ProxiedException (ex);

						// Plain UIView elements, and unsupported view or controller types, become
						// error placeholders that carry the desired type name.
						if (constrainingType == typeof (UIView) || (!NativeExtensions.IsSupported (constrainingType) && typeof (UIView).IsAssignableFrom (constrainingType))) {
							obj = new PlaceholderView (desiredType.Name, PlaceholderStyle.Error | PlaceholderStyle.CenterView, desiredType);
						} else if (!NativeExtensions.IsSupported (constrainingType) && typeof (UIViewController).IsAssignableFrom (constrainingType)) {
							obj = new PlaceholderViewController (desiredType.Name, PlaceholderStyle.Error | PlaceholderStyle.Inset | PlaceholderStyle.CenterViewController, desiredType);
						} else {
							// If the generic path failed, it is retried once with the constraining
							// type and no custom class. If a TypeInstantiators factory failed, the
							// element yields null and the failure is logged.
							if (func == null) {
								if (InstantiateObjectMethods.TryGetValue (constrainingType, out func))
									obj = func (context);
								else
									obj = InstantiateNativeObject (context, constrainingType, null);
							} else {
								LoggingService.LogError ("Could not create: {0}{1}{2}", desiredType, Environment.NewLine, ex);
								return null;
							}
						}
					}
				}

				return obj;
			}
		}

		/// <summary>
		/// Generic creation for a resolved type. SceneKit and MetalKit views become placeholders
		/// without ever being built. Unsupported types become placeholders, null for gesture
		/// recognizers, or NotSupportedException for anything else. Every view controller created
		/// here is registered in SwizzledViews with no view yet.
		/// </summary>
		static object InstantiateNativeObject (ParseContext context, Type type, CustomClassInfo customClassInfo = null)
		{
			if (typeof (SceneKit.SCNView).IsAssignableFrom (type))
				return new PlaceholderView ("Scene Kit View", PlaceholderStyle.CenterView, type);

			if (typeof (MetalKit.MTKView).IsAssignableFrom (type))
				return new PlaceholderView ("Metal Kit View", PlaceholderStyle.CenterView, type);

			// On iOS 8 and later, a search display controller is built as a UISearchController
			// instead.
			if (typeof (UISearchDisplayController).IsAssignableFrom (type) && AtLeastiOS8) {
				type = typeof (UISearchController);
			}
			if (!NativeExtensions.IsSupported (type)) {
				if (typeof (UIViewController).IsAssignableFrom (type)) {
					return new PlaceholderViewController (type.Name, PlaceholderStyle.Error | PlaceholderStyle.Inset | PlaceholderStyle.CenterViewController, type);
				} else if (typeof (UIView).IsAssignableFrom (type)) {
					return new PlaceholderView (type.Name, PlaceholderStyle.Error | PlaceholderStyle.CenterView, type);
				} else if (typeof (UIGestureRecognizer).IsAssignableFrom (type)) {
					return null;
				} else {
					throw new NotSupportedException (String.Format ("Could not create a placeholder for the unsupported type '{0}'", type.FullName));
				}
			}

			// The exact type UIStackView is swapped for DesignerStackView; subclasses of
			// UIStackView are kept as they are.
			if (typeof (UIStackView) == type)
				type = typeof (DesignerStackView);

			object result;
			// Without custom class info, the parameterless constructor is used. With it, the
			// native class is allocated directly and then wrapped through the (IntPtr)
			// constructor, so the managed custom type wraps a native instance of its registered
			// class.
			if (customClassInfo == null) {
				result = Activator.CreateInstance (type);
			} else {
				var _class = new Class (type);
				// A zero handle means the managed type has no registered native class, and that
				// case is rejected.
				if (_class.Handle == IntPtr.Zero)
					throw new NotSupportedException ("The designer does not support loading third-party Objective-C libraries.");
				// The managed init override is removed before AllocInit, so native initialization
				// does not call back into the custom managed constructor code.
				type.RemoveOverride (NativeExtensions.Selectors.init);

				IntPtr ptr;
				var buttonType = context.AsXElement.AttributeOrDefault ("buttonType", null);
				// Buttons need their type at creation, so a subclass of UIButton with a buttonType
				// attribute is created through ButtonWithType. ParseElement(ProxiedButton) then
				// ignores that attribute.
				if (buttonType != null && type.IsSubclassOf (typeof (UIButton)))
					ptr = _class.ButtonWithType (ServerTypeSystem.XmlToEnum<UIButtonType> (buttonType));
				else
					ptr = _class.AllocInit ();

				result = Activator.CreateInstance (type, ptr);
			}

			if (result is UIViewController)
				SwizzledViews.Add ((UIViewController)result, null);

			return result;
		}

		/// <summary>
		/// Replaces views that render poorly in the designer with labeled placeholders. Most of
		/// them keep the original view inside. A GLKView gets a GLK placeholder without it, and a
		/// UIWindow is replaced by a plain UIView so that no second window is shown. All other
		/// views pass through unchanged.
		/// </summary>
		protected override object WrapViewForRendering (object view)
		{
			if (view is MapKit.MKMapView)
				return new PlaceholderView ("Map View", PlaceholderStyle.CenterView, view.GetType (), view);

			if (view is UIWebView)
				return new PlaceholderView ("Web View", PlaceholderStyle.CenterView, view.GetType (), view);

			if (view is iAd.ADBannerView)
				return new PlaceholderView ("Ad Banner View", PlaceholderStyle.CenterView, view.GetType (), view);

			if (view is UIDatePicker && AtLeastiOS8) {
				return new PlaceholderView ("Date Picker View", PlaceholderStyle.CenterView, view.GetType (), view);
			}

			if (view is GLKit.GLKView)
				return new GLKPlaceholderView ("GL View", PlaceholderStyle.CenterView);

			if (view is SceneKit.SCNView)
				return new PlaceholderView ("Scene Kit View", PlaceholderStyle.CenterView, view.GetType (), view);

			if (view is UIWindow)
				return new UIView ();

			return view;
		}

		/// <summary>
		/// Unknown properties are only logged, so one unrecognized attribute does not stop the
		/// element from being parsed.
		/// </summary>
		protected override void ParseUnknownProperty (object result, ParseContext context)
		{
			LoggingService.LogError ("Could not find {0}.{1}", result.GetType (), context.LocalName);
		}


		/// <summary>
		/// Copies frames of native bar item views back to their models. The bar's last
		/// models.Length subviews are taken to match the models in order. Fixed spaces get the
		/// model width, and flexible spaces share the room left in their run. Space views are then
		/// placed after their predecessor, and every model takes its native frame. Hidden bars are
		/// skipped entirely.
		/// </summary>
		static void RefreshFramesForBarSubviews (UIView bar, ProxiedView[] models, bool startConstraintUpdatePhase)
		{
			if (bar.Hidden)
				return;

			// Force a layout so our fixed space items are rendered
			if (bar is UIToolbar) {
				// HACK: Work around for Xcode 5 bug. Explictly reset the properies.
				var toolbar = (UIToolbar)bar;
				var items = toolbar.Items;
				if (items != null) {
					toolbar.SetItems (new UIBarButtonItem [0], false);
					toolbar.SetItems (items, false);
				}
			}
			// Laying out first gives the native item views real frames; the space calculations
			// below read their Left and Right.
			bar.LayoutIfNeeded ();


			// We need to see if the bar is an editor for bar button items, or if it contains bar button items. 
			var matchingItems = bar.Subviews.Skip (bar.Subviews.Length - models.Length).ToArray ();

			// Adjust FixedSpaceViews
			for (int i = 0; i < models.Length; i++) {
				if (matchingItems [i] is FixedSpaceView) {
					// A fixed space takes the width stored in its model; a null width gives 0.
					matchingItems [i].Frame = new RectangleF (0, 0, ((ProxiedBarButtonItem)models [i]).Width.GetValueOrDefault (), 0);
				}
			}

			// UIKit provides this mysterious table to setup Flexible Space Items
			//  BarMetrics    FixedOrPopoverMinInterBarItemSpacing  InterBarItemSpacing
			//  BarMetrics Default ==> 20                             ==> 8
			//  PortraitPhone      ==> 12                             ==> 8
			//  LandscapePhone     ==> 20                             ==> 0 // special case
			// We could try and mimic this behavior, but, to be honest, flexible space is inherently broken
			// until UIKit supports it with a simple constraint. So, I am not going to waste any 
			// time on this.

			for (int i = 0; i < models.Length; i++) {
				// Handles one run of consecutive space views starting at i. For example: previous
				// item right edge 50, run [flexible, fixed 30, flexible], next item left edge 250.
				// Then itemsWidth = 50+30 = 80 and delta = 250−80 = 170. Subtracting 8 per
				// flexible space leaves 154, so each flexible space gets 77. When a run has no
				// flexible spaces, no division happens.
				if (matchingItems [i] is ProxiedBarSpaceView) {
					int runEnd = i;
					int flexibleBarCount = 0;
					nfloat itemsWidth = i == 0 ? (nfloat)0 : matchingItems [i - 1].Frame.Right;
					while (runEnd < matchingItems.Length && matchingItems [runEnd] is ProxiedBarSpaceView) {
						if (matchingItems [runEnd] is FixedSpaceView)
							itemsWidth += matchingItems [runEnd].Frame.Width;
						else if (matchingItems [runEnd] is FlexibleSpaceView)
							flexibleBarCount++;

						runEnd++;
					}

					// Scan forward to see which view preceded us
					nfloat delta = ((runEnd == matchingItems.Length ? bar.Frame.Width - 4 : matchingItems [runEnd].Frame.Left) - itemsWidth);
					// The result is clamped at zero, so a crowded bar gives flexible spaces zero
					// width rather than a negative one. The share is truncated to an integer.
					delta = (nfloat)Math.Max (0, delta - (flexibleBarCount * 8));

					for (int j = i; j < runEnd; j++) {
						if (matchingItems [j] is FlexibleSpaceView) {
							matchingItems [j].Frame = new RectangleF (0, 0, (int)(delta / flexibleBarCount), 0);
						}
					}

					// Jumps past the run; the loop's own increment then lands on the first item
					// after it.
					i = runEnd - 1;
				}
			}

			for (int i = 0; i < models.Length; i++) {
				var view = matchingItems [i];
				if (view is ProxiedBarSpaceView) {
					// Each space view is placed 4 points after the right edge of the item before
					// it (from 0 for the first item) and spans the bar's height.
					view.Frame = new CGRect (4 + (i == 0 ? 0 : matchingItems [i - 1].Frame.Right), 0, view.Frame.Width, bar.Frame.Height);
				}
				models [i].SetFrame (view.Frame.ToRectangleF (), startConstraintUpdatePhase);
				// Models without a native object adopt the bar's item view, so later refreshes and
				// rendering can reach it.
				models [i].ProxiedObject = models [i].ProxiedObject ?? view;
			}
		}

		/// <summary>
		/// A scene without a view controller renders nothing.
		/// </summary>
		static void RenderTheScene (Scene scene, ParseContext context)
		{
			if (scene.ViewController != null)
				RenderTheViewController (scene.ViewController, context);
		}

		/// <summary>
		/// Records the exception on the controller model, so the other scenes or controllers still
		/// render.
		/// </summary>
		static void RenderTheViewController (ProxiedViewController model, ParseContext context)
		{
			try {
				RenderTheViewControllerCore (model, context);
			} catch (Exception ex) {
				model.SetError (ex);
			}
		}

		/// <summary>
		/// Renders one controller. Metrics come from the storyboard when there is one. The first
		/// View access loads the view through the swizzled loadView. Temporary frame constraints
		/// and the filtered constraints are attached. Tab children are wired and metrics applied.
		/// Frames are refreshed before and after rendering. Finally, all constraints are attached,
		/// the view is laid out, and frames are refreshed in the constraint update phase.
		/// </summary>
		static void RenderTheViewControllerCore (ProxiedViewController model, ParseContext context)
		{
			var window             = context.Window;
			var nativeController   = (UIViewController)model.ProxiedObject;

			var metrics = model.SimulatedMetrics;
			if (context.Storyboard != null) {
				metrics = context.Storyboard.CalculateMetrics (model);
			}

			// WatchKit controllers lay out and apply metrics before preflight; other controllers
			// apply metrics further down, after constraints and tab children are set up.
			if (model.IsWatchKitStoryboard) {
				nativeController.View.LayoutIfNeeded ();
				Renderer.ApplyMetrics (metrics, (UIWindow)context.Window, model, nativeController);
			}

			Renderer.Preflight (model);

			try {
				// Reading View forces the view to load. If that throws, the view is replaced with
				// a placeholder, and the native views of the model's subviews are moved into it so
				// they still render.
				GC.KeepAlive (nativeController.View);
			} catch (Exception ex) {
				model.SetError (ex);
				nativeController.View = new PlaceholderView (nativeController.GetType ().Name, PlaceholderStyle.ViewController);
				if (model.View != null) {
					foreach (var subview in model.View.Subviews) {
						var subviewNative = (UIView)subview.ProxiedObject;
						if (subviewNative != null) {
							subviewNative.RemoveFromSuperview ();
							nativeController.View.AddSubview (subviewNative);
						}
					}
				}
			}

			if (nativeController.View != null) {
				var frame = nativeController.View.Frame;
				// A root view whose frame starts at Y 20 is moved to 0 and made 20 taller. For
				// example, (0,20,320,460) becomes (0,0,320,480).
				if (frame.Y == 20f) {
					frame.Y = 0;
					frame.Height += 20;
					nativeController.View.Frame = frame;
				}
			}

			CreateConstraintsForFrame (model);
			AttachConstraints (model, context, false);

			if (nativeController is UITabBarController) {
				// The tab bar frames are refreshed before the children are added.
				RefreshFrames (((ProxiedTabBarController)model).TabBar, context, false);

				// Force child view controllers to show up. Don't use Add because it will generate warnings
				if (context.Storyboard != null) {
					foreach (var seg in model.Segues.Where (s => s.RichKind == "tab")) {
						var childModel = context.Storyboard.FindById (seg.Destination as string) as ProxiedViewController;
						if (childModel != null && childModel.ProxiedObject is UIViewController) {
							var child = (UIViewController)childModel.ProxiedObject;
							var parent = model.ProxiedObject as UIViewController;
							// If a child controller is currently the window's root, the root is
							// switched to the tab bar controller first, so the child is not added
							// while it is still the root.
							if (((UIWindow)window).RootViewController == child && parent != null)
								((UIWindow)window).RootViewController = parent;
							nativeController.AddChildViewController (child);
						}
					}
				}
			}

			if (!model.IsWatchKitStoryboard) {
				Renderer.ApplyMetrics (metrics, (UIWindow)context.Window, model, nativeController);
			}

			// This refresh, and the one after rendering, use the plain frame phase. Only the final
			// refresh below writes the constraint update phase.
			RefreshFrames (model, context, metrics, false);


			if (model.View != null)
				RecursiveRender ((UIWindow)window, model.View);

			var watchKitController = model as ProxiedWKInterfaceController;
			if (watchKitController != null) {
				// WatchKit interface controllers keep their elements as controller subviews rather
				// than under a view, so those are rendered separately.
				foreach (var subview in watchKitController.Subviews)
					RecursiveRender ((UIWindow)window, subview);
			}

			Renderer.Render (metrics, (UIWindow)window, model, nativeController);

			RefreshFrames (model, context, metrics, false);

			AttachConstraints (model, context, true);

			// Forces a layout pass with all real constraints attached; the last refresh below
			// reads the result.
			nativeController.View.SetNeedsLayout ();
			nativeController.View.LayoutIfNeeded ();

			RefreshFrames (model, context, metrics, true);

			RefreshSizeProperties (model.View);
		}

		/// <summary>
		/// Refreshes a controller's model frames from native state. It sets the status bar frame,
		/// sets layout guide lengths once the view is loaded, and refreshes the root view, WatchKit
		/// elements, visible navigation bar and toolbar, tab bar, tab bar item, navigation item and
		/// toolbar items. Most of them are placed at absolute Y through FixFrameRelativeToScene.
		/// </summary>
		static void RefreshFrames (ProxiedViewController model, ParseContext context, SimulatedMetricsContainer metrics, bool startConstraintUpdatePhase)
		{
			if (model == null)
				return;

			// Without a status bar metric, the model gets an empty status bar frame, whatever the
			// application reports.
			if (metrics.StatusBar == null)
				model.StatusBarFrame = RectangleF.Empty;
			else {
				model.StatusBarFrame = UIApplication.SharedApplication.GetStatusBarFrame ().ToRectangleF ();
			}

			var nativeController = (UIViewController)model.ProxiedObject;

			// Layout guide lengths are read only when the native view is loaded, and each guide's
			// native object is cast to IUILayoutSupport.
			if (model.LayoutGuides != null && nativeController.IsViewLoaded) {
				foreach (var layoutGuide in model.LayoutGuides) {
					layoutGuide.Length = (float)((IUILayoutSupport)layoutGuide.ProxiedObject).Length;
				}
			}

			if (model.View != null)
				FixFrameRelativeToScene (model.View, (UIView)model.View.ProxiedObject, context, startConstraintUpdatePhase);

			if (model is ProxiedWKInterfaceController) {
				var controller = (ProxiedWKInterfaceController)model;
				var scrollView = controller.NativeScrollView as UIScrollView;
				// WatchKit elements are shifted by the top content inset of the controller's
				// scroll view; without a scroll view, the offset is 0.
				var offset = scrollView != null ? GetScrollViewContentOffset (scrollView) : 0;
				foreach (var subview in controller.Subviews) {
					FixFrameRelativeToScene (subview, (UIView)subview.ProxiedObject, context, startConstraintUpdatePhase, offset);
				}
			}

			if (model is ProxiedNavigationController) {
				var controller = (ProxiedNavigationController)model;
				var navController = (UINavigationController)nativeController;

				if (controller.NavigationBar != null && !controller.NavigationBarHidden)
					FixFrameRelativeToScene (controller.NavigationBar, navController.NavigationBar, context, startConstraintUpdatePhase);

				if (controller.Toolbar != null && !controller.ToolbarHidden)
					FixFrameRelativeToScene (controller.Toolbar, navController.Toolbar, context, startConstraintUpdatePhase);
			}

			if (model is ProxiedTabBarController) {
				RefreshFrames (((ProxiedTabBarController)model).TabBar, context, startConstraintUpdatePhase);
			}

			if (model.TabBarItem != null && nativeController.TabBarController != null)
				FixFrameRelativeToScene (model.TabBarItem, nativeController.TabBarController.TabBar, context, startConstraintUpdatePhase);

			if (model.NavigationItem != null && nativeController.NavigationController != null)
				RefreshFrames (model.NavigationItem, context, startConstraintUpdatePhase);

			// Uses the controller's navigation controller, or the controller itself when it is
			// one.
			var navContoller = (nativeController.NavigationController) ?? (nativeController as UINavigationController);
			if (navContoller != null) {
				if (model.ToolbarItems != null && model.ToolbarItems.Count > 0) {
					// The navigation controller's view is laid out first, so its toolbar has a
					// frame before its item views are measured.
					navContoller.View.LayoutIfNeeded ();
					RefreshFramesForBarSubviews (navContoller.Toolbar, model.ToolbarItems.ToArray (), startConstraintUpdatePhase);

					foreach (var toolbarItem in model.ToolbarItems)
						FixFrameRelativeToScene (toolbarItem, navContoller.Toolbar, context, startConstraintUpdatePhase);
				}
			}
		}

		/// <summary>
		/// Copies native frames into one model view and its subtree. First, the native view is
		/// resolved from the proxied object: bar items use GetView, and a navigation item under a
		/// navigation bar uses the bar itself. Then any placeholder intrinsic size is applied, and
		/// the frame and baseline frame are copied. Finally, container-specific fixes run for
		/// tables, toolbars, segmented controls, scroll views and collection views. contentOffset
		/// is the top inset of the enclosing scroll view, passed down by the caller.
		/// </summary>
		static void RefreshFrames (ProxiedView view, ParseContext context, bool startConstraintUpdatePhase, float contentOffset = 0)
		{
			UIView nativeView = null;
			if (view == null)
				return;

			// HACK: Work-around for iOS 8.1 BarButtonItem.View returning null.
			if (view.ProxiedObject is UITabBarItem)
				nativeView = ((UITabBarItem)view.ProxiedObject).GetView ();
			else if (view.ProxiedObject is UINavigationItem && view.Parent is ProxiedNavigationBar)
				nativeView = (UIView)((ProxiedNavigationBar)view.Parent).ProxiedObject;
			else if (view.ProxiedObject is UIBarButtonItem)
				nativeView = ((UIBarButtonItem)view.ProxiedObject).GetView ();
			else if (view.ProxiedObject is UIView)
				nativeView = (UIView)view.ProxiedObject;

			if (nativeView != null) {
				// A placeholder size set in the XML replaces only that axis of the native
				// intrinsic size. "infinite" was parsed as −1 in ParseElement(ProxiedView).
				if (view.HasPlaceholderIntrinsicWidth || view.HasPlaceholderIntrinsicHeight) {
					try {
						var size = nativeView.IntrinsicContentSize;
						if (view.HasPlaceholderIntrinsicWidth)
							size.Width = view.PlaceholderIntrinsicSize.Width;
						if (view.HasPlaceholderIntrinsicHeight)
							size.Height = view.PlaceholderIntrinsicSize.Height;
						nativeView.SetIntrinsicContentSize (size);
					} catch (Exception ex) {
						view.SetError (ex);
					}
				}
				view.SetFrame (nativeView.Frame.ToRectangleF (), startConstraintUpdatePhase);
				if (nativeView.GetViewForBaselineLayout () != null) {
					try {
						nativeView.GetViewForBaselineLayout ().LayoutIfNeeded ();
						view.BaselineFrame = nativeView.GetViewForBaselineLayout ().Frame.ToRectangleF ();
					} catch (Exception ex) {
						view.SetError (ex);
					}
				}
			}

			// A nonzero offset moves the model frame down by that amount and records the opposite
			// shift. For example, an offset of 64 moves Y by +64 and sets DocumentFrameDelta to
			// (0,−64,0,0).
			if (contentOffset != 0) {
				var f = view.GetFrame (startConstraintUpdatePhase);
				f.Offset (0, contentOffset);

				view.SetFrame (f, startConstraintUpdatePhase);
				view.DocumentFrameDelta = new RectangleF (0, -contentOffset, 0, 0);
			}

			//
			// Reset table footer view if it is the ugly placeholder view
			//
			if (view is ProxiedTableView) {
				var tableView = (UITableView)view.ProxiedObject;
				tableView.LayoutIfNeeded ();

				// Make sure our UITableViewHeaderFooter instance lines up with the models
				for (int sectionIndex = 0; sectionIndex < view.Subviews.Length; sectionIndex++) {
					var section = view.Subviews [sectionIndex] as ProxiedTableViewSection;
					if (section != null) {
						section.ProxiedHeaderView = tableView.GetHeaderView ((nint)sectionIndex);
						section.ProxiedFooterView = tableView.GetFooterView ((nint)sectionIndex);
					}
				}

				// A placeholder footer is stretched to the table's bottom edge; for example, a
				// footer at Y 300 in a 500-tall table becomes 200 tall. Any other footer keeps its
				// height, moves to X 0, and is placed so that it ends at the table's height.
				if (tableView.TableFooterView is PlaceholderView) {
					var footerFrame = tableView.TableFooterView.Frame.ToRectangleF ();
					footerFrame = new RectangleF (footerFrame.X, footerFrame.Y, footerFrame.Width, (float)tableView.Frame.Height - footerFrame.Y);
					tableView.TableFooterView.Frame = footerFrame;
				} else if (tableView.TableFooterView != null) {
					var frame = tableView.TableFooterView.Frame;
					frame.X = 0;
					frame.Y = tableView.Frame.Height - tableView.TableFooterView.Frame.Height;
					tableView.TableFooterView.Frame = frame;
				}
			}

			if (view is ProxiedToolbar) {
				RefreshFramesForBarSubviews ((UIToolbar)view.ProxiedObject, view.Subviews, startConstraintUpdatePhase);
			}

			if (view is ProxiedSegmentedControl) {
				var segmentedControl = (UISegmentedControl)view.ProxiedObject;
				for (int i = 0; i < view.Subviews.Length; i++) {
					// Each segment model is matched to the ancestor of the segment's info view
					// that is a direct child of the control, and that ancestor becomes its native
					// object.
					var parent = GetParentUntil (segmentedControl.GetInfoViewForSegment (i), v => v.Superview == segmentedControl);
					if (parent != null) {
						view.Subviews[i].ProxiedObject = parent;
						view.Subviews[i].SetFrame (parent.Frame.ToRectangleF (), startConstraintUpdatePhase);
					}
				}
			} else {
				// Children of a scroll view receive its top inset as their offset. Children of
				// other views get 0.
				float childContentOffset = 0f;

				var sv = nativeView as UIScrollView;
				if (sv != null) {
					childContentOffset = GetScrollViewContentOffset (sv);
					var size = sv.ContentSize;
					// The model's content size is never smaller than its frame on either axis.
					view.ContentSize = new SizeF (
						Math.Max (view.Frame.Width, (float)size.Width),
						Math.Max (view.Frame.Height, (float)size.Height)
					);
				}

				foreach (var subview in view.Subviews) {
					RefreshFrames (subview, context, startConstraintUpdatePhase, childContentOffset);

					// HACK: This could be causing constraint errors, but, we need to resize
					// nav bar items because /somehow/ the nav bar finaly resizes at runtime
					// and the nav items slide to the next postion. /sigh/
					if (subview is ProxiedNavigationItem && view is ProxiedNavigationBar)
						subview.SetFrame (new RectangleF (PointF.Empty, view.GetFrame (startConstraintUpdatePhase).Size), startConstraintUpdatePhase);
					if (view is ProxiedBarItem)
						subview.SetFrame (new RectangleF (PointF.Empty, subview.GetFrame (startConstraintUpdatePhase).Size), startConstraintUpdatePhase);
				}
				
				// Style the table view section headers/footers
				// Ensure the cells are correctly framed for hidden and showing titled titles
				var tableContainer = view as ProxiedTableView;
				// Cells of a non-prototype table are framed relative to their section. For
				// example, section rect Y 100 and row rect Y 144 give cell Y 44 and
				// DocumentFrameDelta (0,100,0,0), which converts back to table coordinates.
				if (tableContainer != null && !tableContainer.IsPrototype) {
					var table = (UITableView)nativeView;

					int sectionIndex = 0;
					foreach (var section in tableContainer.Subviews.OfType<ProxiedTableViewSection>()) {
						var sectionRectangle = table.RectForSection (sectionIndex).ToRectangleF ();

						int cellIndex = 0;
						foreach (var cell in section.Subviews.OfType<ProxiedTableViewCell>()) {
							
							RectangleF cellFrame;
							var indexPath = NSIndexPath.FromItemSection (cellIndex, sectionIndex);	
							var cellRectangle = table.RectForRowAtIndexPath (indexPath).ToRectangleF ();

							cellFrame = cellRectangle;
							cellFrame.Y -= sectionRectangle.Y;
								
							// Before iOS 7, the first cell in a grouped table is made one point
							// shorter.
							if (!ServerParser.AtLeastiOS7 && cellIndex == 0 && table.Style == UITableViewStyle.Grouped) {
								cellFrame.Height--; // grr
							}

							cell.DocumentFrameDelta = new RectangleF (0, cellRectangle.Y - cellFrame.Y, 0, 0);
							cell.SetFrame (cellFrame, startConstraintUpdatePhase);
							cellIndex++;
						}
						// Adjust the floating header/footer with the scroll offset
						sectionRectangle.Y += contentOffset;
						section.SetFrame (sectionRectangle, startConstraintUpdatePhase);
						sectionIndex++;
					}
				}
			}

			// Collection cells are assumed to be items of section 0, in model order. The header
			// and footer use section 0's supplementary layout attributes.
			var collectionContainer = view as ProxiedCollectionView;
			if (collectionContainer != null) {
				var collection = (UICollectionView)collectionContainer.ProxiedObject;
				for (int i = 0; i < collectionContainer.Cells.Length; i++) {
					var attr = collection.GetLayoutAttributesForItem (NSIndexPath.FromItemSection (i, 0));
					collectionContainer.Cells[i].SetFrame (attr.Frame.ToRectangleF (), startConstraintUpdatePhase);
				}

				if (collectionContainer.HeaderView != null) {
					var attr = collection.GetLayoutAttributesForSupplementaryElement (UICollectionElementKindSectionKey.Header, NSIndexPath.FromItemSection (0, 0));
					collectionContainer.HeaderView.SetFrame (attr.Frame.ToRectangleF (), startConstraintUpdatePhase);
				}
				if (collectionContainer.FooterView != null) {
					var attr = collection.GetLayoutAttributesForSupplementaryElement (UICollectionElementKindSectionKey.Footer, NSIndexPath.FromItemSection (0, 0));
					collectionContainer.FooterView.SetFrame (attr.Frame.ToRectangleF (), startConstraintUpdatePhase);
				}
			}
		}

		/// <summary>
		/// Uses only the top content inset as the offset, as a float.
		/// </summary>
		static float GetScrollViewContentOffset (UIScrollView scroll)
		{
			var insets = scroll.ContentInset;
			return (float)insets.Top;
		}

		/// <summary>
		/// Refreshes the model, then replaces its Y with an absolute position. That position is the
		/// native view's Frame.Y plus every superview's Frame.Y, skipping the window, plus
		/// contentOffset. For example, a view at Y 20 inside a superview at Y 64 with offset 0 gets
		/// Y 84. X and size are kept as refreshed.
		/// </summary>
		static void FixFrameRelativeToScene (ProxiedView model, UIView uiView, ParseContext context, bool startConstraintUpdatePhase, float contentOffset = 0)
		{
			RefreshFrames (model, context, startConstraintUpdatePhase, contentOffset);

			// The refresh above already returns on a null model. This check also covers a missing
			// native view, which leaves the refreshed frame in place.
			if (model == null || uiView == null)
				return;

			var locationY = contentOffset;
			var view = uiView;
			while (view != null) {
				if (!(view is UIWindow))
					locationY += (float)view.Frame.Y;

				view = view.Superview;
			}
			var frame = model.GetFrame (startConstraintUpdatePhase);
			model.SetFrame (new RectangleF (new PointF (frame.X, locationY), frame.Size), startConstraintUpdatePhase);
		}

		/// <summary>
		/// Returns the first of the view and its ancestors that satisfies the predicate, checking
		/// the view itself first, or null if none does. The starting view is passed to the
		/// predicate before any null check.
		/// </summary>
		static UIView GetParentUntil (UIView view, Predicate<UIView> predicate)
		{
			do {
				if (predicate (view))
					return view;
				view = view.Superview;
			} while (view != null);
			return null;
		}

		/// <summary>
		/// Records each view's intrinsic content size and ambiguous layout variables, depth first.
		/// A failure on one view is recorded on that view, and its subviews are still visited.
		/// </summary>
		static void RefreshSizeProperties (ProxiedView view)
		{
			if (view == null)
				return;

			try {
				var nativeView = view.ProxiedObject as UIView;
				if (nativeView != null) {
					view.IntrinsicSize = nativeView.IntrinsicContentSize.ToSizeF ();
					view.MissingConstraintTypes = nativeView.GetLayoutVariablesWithAmbiguousValue ().ToArray ();
				}
			} catch (Exception ex) {
				view.SetError (ex);
			}

			if (view.Subviews != null) {
				foreach (var subview in view.Subviews)
					RefreshSizeProperties (subview);
			}
		}

		/// <summary>
		/// Renders the model tree depth first. Bar button items, navigation items and tab bar items
		/// are rendered through the view that displays them, and other objects as they are.
		/// </summary>
		static void RecursiveRender (UIWindow window, ProxiedView view)
		{
			var nativeView = view.ProxiedObject;
			if (nativeView is UIBarButtonItem) {
				nativeView = ((UIBarButtonItem)nativeView).GetView ();
			} else if (nativeView is UINavigationItem) {
				nativeView = ((UINavigationItem)nativeView).GetTitleView ();
			} else if (nativeView is UITabBarItem) {
				nativeView = ((UITabBarItem)nativeView).GetView ();
			}
			Renderer.Render (null, window, view, nativeView);

			foreach (var subview in view.Subviews)
				RecursiveRender (window, subview);
		}

		/// <summary>
		/// After the base parse, alpha and opaque are set from their attributes, defaulting to 1
		/// and true. Views listed in ViewsToHide get alpha 0. Hidden views stay visible at half
		/// their alpha, so the designer can still show them; for example, alpha 0.8 with
		/// hidden="YES" renders at 0.4. Custom runtime attributes are applied last, so they can
		/// override these values.
		/// </summary>
		protected override void ParseElementsAndAttributes (ParseContext context, object result)
		{
			var view = result as UIView;

			base.ParseElementsAndAttributes (context, result);

			var xml = context.AsXElement;
			if (view != null) {
				view.Alpha = (nfloat)xml.AttributeOrDefault ("alpha", 1f);
				view.Opaque = xml.AttributeOrDefault ("opaque", true);

				if (context.ViewsToHide.Contains (context.ModelObject.Id))
					view.Alpha = 0;

				if (xml.Attribute ("hidden") != null) {
					view.Hidden = TypeParser.ParseBool (xml.Attribute ("hidden"));
					if (view.Hidden) {
						view.Hidden = false;
						view.Alpha *= .5f;
					}
				}
			}

			ParseCustomProperties (context, result);
		}

		/// <summary>
		/// Applies userDefinedRuntimeAttributes. It first maps each [Export] selector, or the
		/// property name when the selector is null, to its property; a later property with the same
		/// key replaces an earlier one. Each attribute's value is then parsed by its declared type
		/// and assigned. A failure on one attribute is logged and recorded on the model, and the
		/// loop moves on.
		/// </summary>
		void ParseCustomProperties (ParseContext context, object result)
		{
			var attrs = context.AsXElement.Element ("userDefinedRuntimeAttributes");
			if (attrs != null) {
				var propInfos = new Dictionary<string, PropertyInfo> ();
				var properties = result.GetType ().GetProperties ();
				foreach (var pi in properties) {
					var exportAttributes = pi.GetCustomAttributes (typeof (ExportAttribute), true);
					foreach (var obj in exportAttributes) {
						var e = (ExportAttribute)obj;
						propInfos[e.Selector ?? pi.Name] = pi;
					}
				}

				foreach (var element in attrs.Elements ("userDefinedRuntimeAttribute")) {
					PropertyInfo propInfo = null;
					var keyPath = element.AttributeOrDefault ("keyPath", null);
					var uiview = result as UIView;
					// Skips empty key paths, and key paths with no matching exported property. The
					// exception is "layer.cornerRadius" on a UIView, which needs no property. In
					// that case the lookup never runs, and propInfo stays null.
					if (String.IsNullOrEmpty (keyPath) || (keyPath != "layer.cornerRadius" || uiview == null) && !propInfos.TryGetValue (keyPath, out propInfo))
						continue;

					try {
						object value = null;
						switch (element.AttributeOrDefault ("type", null)) {
							case "boolean":
								value = TypeParser.ParseBool (element.Attribute ("value"));
								break;
							case "image":
								var val = element.AttributeOrDefault ("value", null);
								// An image attribute with an empty value leaves the value null.
								if (!String.IsNullOrEmpty (val))
									value = context.Controller.ImageResources.GetImage (val);
								break;
							default:
								value = element.AttributeOrDefault ("value", null);
								// Without a value attribute, a child element keyed "value" is
								// parsed as a nested object. With neither, the attribute is
								// skipped.
								if (value == null) {
									var child = element.ElementByKey ("value", null);
									if (child == null)
										continue;
									value = base.ParseCore (new ParseContext (context, child));
								}
								break;
						}

						if (keyPath == "layer.cornerRadius" && (uiview != null)) {
							uiview.Layer.CornerRadius = (nfloat)ChangeType (value, typeof (nfloat));
							continue;
						}

						if (propInfo == null)
							continue;

						LoggingService.LogInfo ("Setting custom property `{0}' to `{1}'", keyPath, value);

						// Enum properties are built from the raw value with Enum.ToObject. Other
						// values are converted only when their type is not assignable to the
						// property type.
						if (propInfo.PropertyType.IsEnum) {
							value = Enum.ToObject (propInfo.PropertyType, value);
							propInfo.SetValue (result, value, null);
						} else {
							if (value != null && !propInfo.PropertyType.IsAssignableFrom (value.GetType ()))
								value = ChangeType (value, propInfo.PropertyType);
							propInfo.SetValue (result, value, null);
						}
					} catch (Exception ex) {
						LoggingService.LogError ("Exception setting custom property:", ex);
						context.ModelObject.SetError (ex);
					}
				}
			}
		}

		/// <summary>
		/// Builds attributed text one fragment at a time. Each attribute child is parsed and stored
		/// under its key attribute. The text comes from the content attribute or from a child keyed
		/// "content", and an absent text becomes an empty string. Fragments are appended in
		/// document order.
		/// </summary>
		protected virtual bool ParseElement (NSMutableAttributedString value, ParseContext context)
		{
			if (context.LocalName == "fragment") {
				var xml = context.AsXElement;
				var attrs = new NSMutableDictionary ();
				if (xml.Element ("attributes") != null) {
					foreach (var element in xml.Element ("attributes").Elements ()) {
						attrs[element.Attribute ("key").Value] = NSObject.FromObject (base.ParseCore (new ParseContext (context, element)));
					}
				}

				var str = xml.AttributeOrDefault ("content", null);
				if (String.IsNullOrEmpty (str)) {
					var element = xml.ElementByKey ("content", null);
					if (element != null)
						str = element.Value;
				}

				value.Append (new NSAttributedString (str ?? "", attrs));
				return true;
			}

			return false;
		}

		/// <summary>
		/// Tab stops are parsed from child elements in order and assigned together. The
		/// lineBreakMode attribute goes through the paragraph-style enum mapper.
		/// </summary>
		protected virtual bool ParseElement (NSMutableParagraphStyle value, ParseContext context)
		{
			if (context.LocalName == "tabStops") {
				var list = new List<NSTextTab> ();
				foreach (var element in context.AsXElement.Elements ()) {
					var subcontext = new ParseContext (context, element);
					list.Add ((NSTextTab)base.ParseCore (subcontext));
				}

				value.TabStops = list.ToArray ();
				return true;
			}

			if (context.AttributeName == "lineBreakMode") {
				value.LineBreakMode = XmlEnumMapper.LineBreakEnumFromParagraphStyle (context.AsXAttribute.Value);
				return true;
			}

			return false;
		}

		/// <summary>
		/// The animating element is always consumed, and the indicator starts only when its value
		/// is true.
		/// </summary>
		protected virtual bool ParseElement (UIActivityIndicatorView view, ParseContext context)
		{
			if (context.LocalName == "animating") {
				if (TypeParser.ParseBool (context.AsXAttribute))
					view.StartAnimating ();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returning true marks an element as consumed. A placeholder therefore ignores everything
		/// except its connections, constraints, frame and frameInset, which go on through normal
		/// parsing.
		/// </summary>
		protected virtual bool ParseElement (PlaceholderView view, ParseContext context)
		{
			//
			// Resume parsing on some placeholder views
			//
			if (context.LocalName == "connections" ||
			    context.LocalName == "constraints" ||
			    context.ElementKey == "frame" ||
			    context.ElementKey == "frameInset"
			) {
				return false;
			} else {
				return true;
			}
		}

		/// <summary>
		/// Only timeIntervalSinceReferenceDate is consumed, without being applied; every other
		/// element is left to other handlers.
		/// </summary>
		protected virtual bool ParseElement (NSDate date, ParseContext context)
		{
			if (context.LocalName != "timeIntervalSinceReferenceDate")
				return false;

			return true;
		}

		/// <summary>
		/// Every element of a time zone is consumed without being applied.
		/// </summary>
		protected virtual bool ParseElement (NSTimeZone timezone, ParseContext context)
		{
			return true;
		}

		/// <summary>
		/// Only localeIdentifier is consumed, without being applied.
		/// </summary>
		protected virtual bool ParseElement (NSLocale locale, ParseContext context)
		{
			if (context.LocalName != "localeIdentifier")
				return false;

			return true;
		}

		/// <summary>
		/// Registers every named image in the resources section with its declared size, so
		/// ImageResources can resolve it later. The storyboard tintColor is stored as
		/// GlobalTintColor, which Parse assigns to the window. Other elements return the base
		/// result.
		/// </summary>
		protected override bool ParseElement (Storyboard sb, ParseContext context)
		{
			var ret = base.ParseElement (sb, context);
			if (context.LocalName == "resources") {
				foreach (var item in context.AsXElement.Elements ("image")) {
					if (item.Attribute ("name") != null) {
						var width = item.AttributeOrDefault ("width", null).ToDesignerFloat ();
						var height = item.AttributeOrDefault ("height", null).ToDesignerFloat ();
						context.Controller.ImageResources.RegisterResource (item.Attribute ("name").Value, new SizeF (width, height));
					}
				}
			} else if (context.LocalName == "color" && context.ElementKey == "tintColor") {
				sb.GlobalTintColor = TypeParser.ParseColor (context);
			} else {
				return ret;
			}

			return true;
		}

		protected override bool ParseElement (ProxiedNavigationItem model, ParseContext context)
		{
			// The native item is updated only when the base parser handled the element, so the
			// model's item lists and title view are already filled.
			if (base.ParseElement (model, context)) {
				var nativeItem = (UINavigationItem)model.ProxiedObject;
				if (context.ElementKey == "leftBarButtonItem" || (context.AsXElement != null && context.LocalName == "leftBarButtonItems")) {
					nativeItem.SetLeftBarButtonItems (model.LeftBarButtonItems.Select (t => (UIBarButtonItem)t.ProxiedObject).ToArray (), false);
				} else if (context.ElementKey == "rightBarButtonItem" || (context.AsXElement != null && context.LocalName == "rightBarButtonItems")) {
					nativeItem.SetRightBarButtonItems (model.RightBarButtonItems.Select (t => (UIBarButtonItem)t.ProxiedObject).ToArray (), false);
				} else if (context.ElementKey == "titleView") {
					nativeItem.TitleView = (UIView)model.TitleView.ProxiedObject;
				}
				return true;
			}

			return false;
		}

		protected override bool ParseElement (ProxiedNavigationBar model, ParseContext context)
		{
			var ret = base.ParseElement (model, context);

			// Bar items are set from the model subviews in order. Title text attributes are parsed
			// into UIStringAttributes and assigned only when parsing yields a value.
			var nativeBar = (UINavigationBar)model.ProxiedObject;
			if (context.LocalName == "items") {
				nativeBar.SetItems (model.Subviews.Select (s => (UINavigationItem)s.ProxiedObject).ToArray (), false);
			} else if (context.ElementKey == "titleTextAttributes") {
				// NSStringAttributesValueTransformer
				var sc = context.CreateSubcontext ();
				var attrs = (UIStringAttributes)base.ParseCore (sc);
				if (attrs != null) {
					nativeBar.TitleTextAttributes = attrs;
				}
			} else {
				return ret;
			}
			return true;
		}

		protected override bool ParseElement (ProxiedTabBar model, ParseContext context)
		{
			var ret = base.ParseElement (model, context);

			// The tab bar's items are replaced with the model's tab items in order. The method
			// returns the base result even when it handles "items" itself.
			var nativeBar = (UITabBar)model.ProxiedObject;
			if (context.LocalName == "items") {
				nativeBar.SetItems (model.Subviews.Select (s => (UITabBarItem)s.ProxiedObject).ToArray (), false);
			}

			return ret;
		}

		protected override bool ParseElement (ProxiedNavigationController model, ParseContext context)
		{
			var viewController = (UINavigationController)model.ProxiedObject;
			if (context.ElementKey == "navigationBar") {
				// The navigation bar and toolbar are parsed onto the controller's existing native
				// objects instead of new ones, and the resulting models are linked back to the
				// controller model.
				var subcontext = context.CreateSubcontext ();
				ParseCore (subcontext, viewController.NavigationBar, null);
				model.NavigationBar = (ProxiedNavigationBar)subcontext.ModelObject;
				return true;
			}
			if (context.ElementKey == "toolbar") {
				var subcontext = context.CreateSubcontext ();
				ParseCore (subcontext, viewController.Toolbar, null);
				model.Toolbar = (ProxiedToolbar)subcontext.ModelObject;
				return true;
			}
			if (context.AttributeName == "navigationBarHidden") {
				// The hidden flag is stored on both native and model objects, because
				// RefreshFrames reads NavigationBarHidden from the model.
				viewController.NavigationBarHidden = model.NavigationBarHidden = TypeParser.ParseBool (context);
				return true;
			}
			if (context.AttributeName == "toolbarHidden") {
				viewController.ToolbarHidden = TypeParser.ParseBool (context);
				return true;
			}

			return base.ParseElement (model, context);
		}

		protected override bool ParseElement (ProxiedSearchBar model, ParseContext context)
		{
			var view = (UISearchBar)model.ProxiedObject;
			if (context.LocalName == "scopeButtonTitles") {
				var titles = new List<string> ();
				// Scope titles are the text of each child element, in document order.
				foreach (var item in context.AsXElement.Elements ()) {
					titles.Add (item.Value);
				}
				view.ScopeButtonTitles = titles.ToArray ();
				return true;
			}

			return base.ParseElement (model, context);
		}

		protected override bool ParseElement (ProxiedTextView model, ParseContext context)
		{
			var view = (UITextView)model.ProxiedObject;

			// The font description is parsed into a UIFont and assigned directly to the native
			// text view.
			if (context.ElementKey == "fontDescription") {
				view.Font = (UIFont)base.ParseCore (context.CreateSubcontext ());
				return true;
			}

			return base.ParseElement (model, context);
		}

		/// <summary>
		/// Fills the designer table source. A dataMode element installs a new
		/// DesignTableViewSource. Prototypes become one section with a blank title and every
		/// prototype cell. Static sections each carry their header and footer titles and cells. A
		/// row height of −1 means no custom height. Data is reloaded after each fill.
		/// </summary>
		protected override bool ParseElement (ProxiedTableView model, ParseContext context)
		{
			var ret = base.ParseElement (model, context);

			var nativeTable = (UITableView)model.ProxiedObject;
			// The source is read again on every call, so prototypes and sections fill whichever
			// DesignTableViewSource dataMode installed before them.
			var src = (DesignTableViewSource)nativeTable.Source;
			if (context.ElementKey == "tableHeaderView") {
				nativeTable.TableHeaderView = ((UIView)model.TableHeaderView.ProxiedObject);
			} else if (context.ElementKey == "tableFooterView") {
				nativeTable.TableFooterView = ((UIView)model.TableFooterView.ProxiedObject);
			} else if (context.LocalName == "dataMode") {
				nativeTable.Source = new DesignTableViewSource ();
			} else if (context.LocalName == "prototypes") {
				src.SectionNames.Add (new Tuple<string,string> ("     ", null));
				var section = new List<UITableViewCell> ();
				foreach (var cell in model.Subviews.OfType<ProxiedTableViewCell>()) {
					var native = (UITableViewCell)cell.ProxiedObject;
					section.Add (native);
					if (cell.RowHeight != -1)
						src.CustomRowHeight [native] = cell.RowHeight;
				}
				src.Sections.Add (section);
				nativeTable.ReloadData ();
			} else if (context.LocalName == "sections") {
				foreach (var item in model.Subviews.OfType<ProxiedTableViewSection> ()) {
					src.SectionNames.Add (new Tuple<string,string> (item.HeaderTitle, item.FooterTitle));
					var section = new List<UITableViewCell> ();
					foreach (var cell in item.Subviews.Cast<ProxiedTableViewCell> ()) {
						var native = (UITableViewCell)cell.ProxiedObject;
						section.Add (native);
						if (cell.RowHeight != -1)
							src.CustomRowHeight [native] = cell.RowHeight;
					}

					src.Sections.Add (section);
				}
				nativeTable.ReloadData ();
			} else
				return ret;

			return true;
		}

		protected override bool ParseElement (ProxiedTableViewCell model, ParseContext context)
		{
			var nativeCell = (UITableViewCell)model.ProxiedObject;
			// The content view is parsed into the cell's existing ContentView and becomes the cell
			// model's only subview.
			if (context.ElementKey == "contentView") {
				var subcontext = context.CreateSubcontext ();
				ParseCore (subcontext, nativeCell.ContentView, null);
				model.SetSubviews (new ProxiedView [] { (ProxiedView)subcontext.ModelObject });
				return true;
			} else {
				var ret = base.ParseElement (model, context);
				if (context.LocalName == "hidesAccessoryWhenEditing") {
					nativeCell.SetHidesAccessoryWhenEditing (TypeParser.ParseBool (context.AsXAttribute));
				} else if (context.AttributeName == "textLabel") {
					// The built-in label and image views are cached under the id held in the
					// attribute, so outlets and constraints that use that id resolve to them. The
					// style attribute is consumed without action.
					context.Cache [context.AsXAttribute.Value] = nativeCell.TextLabel;
				} else if (context.AttributeName == "detailTextLabel") {
					context.Cache [context.AsXAttribute.Value] = nativeCell.DetailTextLabel;
				} else if (context.AttributeName == "imageView") {
					context.Cache [context.AsXAttribute.Value] = nativeCell.ImageView;
				} else if (context.LocalName == "style") {
				} else {
					return ret;
				}
				return true;
			}
		}

		protected override bool ParseElement (ProxiedTabBarController model, ParseContext context)
		{
			var viewController = (UITabBarController)model.ProxiedObject;
			// The tab bar element is parsed into the controller's existing native TabBar, and the
			// model is linked through the context's model object.
			if (context.LocalName == "tabBar") {
				var subcontext = context.CreateSubcontext ();
				ParseCore (subcontext, viewController.TabBar, null);
				((ProxiedTabBarController)context.ModelObject).TabBar = (ProxiedView)(subcontext.ModelObject);
				return true;
			}

			return base.ParseElement (model, context);
		}

		protected override bool ParseElement (ProxiedCollectionView model, ParseContext context)
		{
			ProxiedException error;
			var ret = base.ParseElement (model, context);

			var collection = (UICollectionView)model.ProxiedObject;
			if (context.LocalName == "cells") {
				// Each cell element is instantiated only to learn its type, which is registered
				// for reuse. A missing or blank identifier falls back to a fixed default name.
				foreach (var child in context.AsXElement.Elements ()) {
					var subcontext = new ParseContext (context, child);
					var type = InstantiateNativeObject (subcontext, out error).GetType ();
					var reuseIdentifier = child.AttributeOrDefault ("reuseIdentifier", null);
					collection.RegisterClassForCell (type, reuseIdentifier == null || String.IsNullOrWhiteSpace (reuseIdentifier) ? "__defaultCell" : reuseIdentifier);
				}
			} else if (context.ElementKey == "backgroundView") {
				collection.BackgroundView = model.BackgroundView.ProxiedObject as UIView;
			} else if (context.ElementKey == "sectionHeaderView") {
				// Header and footer classes are registered the same way. The instantiation goes
				// through the override above, so a cached object with the same id is reused.
				var type = InstantiateNativeObject (context, out error).GetType ();
				var reuseIdentifier = context.AsXElement.AttributeOrDefault ("reuseIdentifier", null);
				collection.RegisterClassForSupplementaryView (type, UICollectionElementKindSection.Header, reuseIdentifier == null || String.IsNullOrWhiteSpace (reuseIdentifier) ? "__defaultHeader" : reuseIdentifier);
			} else if (context.ElementKey == "sectionFooterView") {
				var type = InstantiateNativeObject (context, out error).GetType ();
				var reuseIdentifier = context.AsXElement.AttributeOrDefault ("reuseIdentifier", null);
				collection.RegisterClassForSupplementaryView (type, UICollectionElementKindSection.Footer, reuseIdentifier == null || String.IsNullOrWhiteSpace (reuseIdentifier) ? "__defaultFooter" : reuseIdentifier);
			} else {
				return ret;
			}

			return true;
		}

		protected override bool ParseElement (ProxiedCollectionViewCell model, ParseContext context)
		{
			var ret = base.ParseElement (model, context);

			var cell = (UICollectionViewCell)model.ProxiedObject;
			if (context.ElementKey == "contentView") {
				// The native views of the model subviews are added to the cell's ContentView in
				// model order.
				cell.ContentView.AddSubviews (model.Subviews.Select (s => (UIView)s.ProxiedObject).ToArray ());
			} else {
				return ret;
			}

			return true;
		}

		protected override bool ParseElement (ProxiedToolbar model, ParseContext context)
		{
			var ret = base.ParseElement (model, context);
			var toolbar = (UIToolbar)model.ProxiedObject;

			if (context.LocalName == "items") {
				// The toolbar's items are replaced with the native bar button items of the model
				// subviews, without animation.
				toolbar.SetItems (model.Subviews.Select (t => (UIBarButtonItem)t.ProxiedObject).ToArray (), false);
			} else {
				return ret;
			}
			return true;
		}

		protected override bool ParseElement (ProxiedViewController model, ParseContext context)
		{
			var viewController = (UIViewController)model.ProxiedObject;
			// The navigation item is parsed into the controller's own NavigationItem before the
			// base parser sees the element.
			if (context.LocalName == "navigationItem") {
				var subcontext = context.CreateSubcontext ();
				ParseCore (subcontext, viewController.NavigationItem, null);
				model.NavigationItem = (ProxiedNavigationItem)subcontext.ModelObject;
				return true;
			}
			var ret = base.ParseElement (model, context);
			if (context.ElementKey == "tabBarItem") {
				viewController.TabBarItem = (UITabBarItem)model.TabBarItem.ProxiedObject;
			} else if (context.LocalName == "toolbarItems") {
			} else if (context.ElementKey == "view") {
				// Stores the parsed view for this controller, so the swizzled loadView installs it
				// instead of a placeholder.
				SwizzledViews [viewController] = ((UIView)model.View.ProxiedObject);
			} else if (context.ElementKey == "contentSizeForViewInPopover") {
				// Only a "value" element with type "size" is accepted; any other form is logged
				// and reported as not handled.
				if (context.LocalName == "value" && context.AsXElement.AttributeOrDefault ("type", null) == "size") {
					viewController.ContentSizeForViewInPopover = new SizeF (context.AsXElement.AttributeOrDefault ("width", 0f),
						context.AsXElement.AttributeOrDefault ("height", 0f));
				} else {
					LoggingService.LogError (String.Format ("Could not parse property 'contentSizeForViewInPopover' with value '{0}'", context.AsXElement.ToString ()));
					return false;
				}
			} else {
				return ret;
			}

			return true;
		}

		protected override bool ParseElement (ProxiedPageViewController model, ParseContext context)
		{
			// These three attributes are consumed without being applied.
			switch (context.AttributeName) {
			case "transitionStyle":
			case "navigationOrientation":
			case "spineLocation":
				return true;
			}

			return base.ParseElement (model, context);
		}

		/// <summary>
		/// Inserts segments in model order, each as a title or as an image; a missing image becomes
		/// a 40×40 placeholder. Widths are applied when they parse, and content offsets when
		/// present. The selected index is read from the parent element, which is the control, with
		/// int.Parse.
		/// </summary>
		protected override bool ParseElement (ProxiedSegmentedControl model, ParseContext context)
		{
			var ret = base.ParseElement (model, context);

			var segmentedControl = (UISegmentedControl)model.ProxiedObject;
			var images = context.Controller.ImageResources;
			if (context.LocalName == "segments") {
				for (int i = 0; i < model.Subviews.Length; i++) {
					var segment = (Segment)model.Subviews [i];
					if (String.IsNullOrEmpty (segment.Image)) {
						segmentedControl.InsertSegment (segment.Title, i, false);
					} else {
						var image = images.GetImage (segment.Image) ?? ImageResourceManager.DrawPlaceholder (new SizeF (40, 40));
						segmentedControl.InsertSegment (image, i, false);
					}

					var widthAttr = segment.Element.AttributeOrDefault ("width", null);
					float width;
					if (!String.IsNullOrEmpty (widthAttr) && widthAttr.ToDesignerFloatIfPossible (out width))
						segmentedControl.SetWidth (width, i);

					var offsets = segment.Element.ElementByKey ("contentOffset", null);
					if (offsets != null) {
						segmentedControl.SetContentOffset (new CoreGraphics.CGSize (offsets.AttributeOrDefault ("width", "0").ToDesignerFloat (), offsets.AttributeOrDefault ("height", "0").ToDesignerFloat ()), i);
					}
				}

				var selectedSegment = context.XObject.Parent.AttributeOrDefault ("selectedSegmentIndex", null);
				if (selectedSegment != null) {
					segmentedControl.SelectedSegment = int.Parse (selectedSegment);
				}
				return true;
			}
			return ret;
		}

		protected override bool ParseElement (ProxiedActivityIndicatorView model, ParseContext context)
		{
			var ret = base.ParseElement (model, context);
			// hidesWhenStopped is consumed without being applied. Other elements return the base
			// result.
			if (context.AttributeName != "hidesWhenStopped")
				return ret;

			return true;
		}

		protected override bool ParseElement (ProxiedButton model, ParseContext context)
		{
			var ret = base.ParseElement (model, context);
			var button = (UIButton)model.ProxiedObject;
			// Each state element is parsed into a State, tagged with the control state from its
			// key attribute, and applied to the button. buttonType is consumed here because it was
			// used when the button was created.
			if (context.LocalName == "state") {
				var state = base.ParseCore (context) as State;
				state.ControlState = ServerTypeSystem.XmlToEnum<UIControlState> (context.AsXElement.AttributeOrDefault ("key", null));
				state.ApplyTo (button);
			} else if (context.LocalName == "buttonType") {
			}  else {
				return ret;
			}

			return true;
		}

		/// <summary>
		/// Plain views add every subview's native view. A stack view model adds them as arranged
		/// subviews in order, but only when its native object really is a UIStackView. Otherwise
		/// nothing is added.
		/// </summary>
		void AddSubview (UIView view, ProxiedView model)
		{
			if (!(model is ProxiedStackView))
				view.AddSubviews (model.Subviews.Select (s => (UIView)s.ProxiedObject).ToArray ());
			else if (view is UIStackView) {
				foreach (var v in model.Subviews.Select (s => (UIView)s.ProxiedObject))
					((UIStackView)view).AddArrangedSubview (v);
			}
		}

		/// <summary>
		/// Returns the base result unchanged for every element, including frame and frameInset.
		/// </summary>
		protected override bool ParseElement (VisualObject model, ParseContext context)
		{
			var ret = base.ParseElement (model, context);
			var visualObject = model as ProxiedUiKitObject;
			var view = visualObject?.ProxiedObject as UIView;
			if (context.ElementKey == "frame" || context.ElementKey == "frameInset") {
			} 
			return ret;
		}

		protected override bool ParseElement (ProxiedView model, ParseContext context)
		{
			var ret = base.ParseElement (model, context);

			var view = model.ProxiedObject as UIView;
			if (view == null)
				return ret;

			// The subviews element attaches the native children after the model's subviews have
			// been parsed.
			if (context.LocalName == "subviews") {
				AddSubview (view, model);
			} else if (context.LocalName == "translatesAutoresizingMaskIntoConstraints") {
				var value = TypeParser.ParseBool (context);
				try {
					// The flag is set only when ProxiedView allows it for this parent and child. A
					// failure to set it is logged as a warning and does not stop parsing.
					if (ProxiedView.CanSetTranslatesAutoresizingMaskIntoConstraints (context.ParentModel, model))
						view.TranslatesAutoresizingMaskIntoConstraints = value;
				} catch (Exception ex) {
					LoggingService.LogWarning ("Failed to set TranslatesAutoresizingMaskIntoConstraints to '{0}': {1}", value, ex);
				}
			} else if (context.ElementKey == "insetFor6xAndEarlier") {
			} else if (context.AttributeName == "horizontalHuggingPriority") {
				// Priorities are parsed as integers with int.Parse, so a non-integer value throws.
				view.SetContentHuggingPriority (int.Parse (context.AsXAttribute.Value), UILayoutConstraintAxis.Horizontal);
			} else if (context.AttributeName == "verticalHuggingPriority") {
				view.SetContentHuggingPriority (int.Parse (context.AsXAttribute.Value), UILayoutConstraintAxis.Vertical);
			} else if (context.AttributeName == "horizontalCompressionResistancePriority") {
				view.SetContentCompressionResistancePriority (int.Parse (context.AsXAttribute.Value), UILayoutConstraintAxis.Horizontal);
			} else if (context.AttributeName == "verticalCompressionResistancePriority") {
				view.SetContentCompressionResistancePriority (int.Parse (context.AsXAttribute.Value), UILayoutConstraintAxis.Vertical);
			} else if (context.AttributeName == "placeholderIntrinsicWidth") {
				var size = model.PlaceholderIntrinsicSize;
				// "infinite" is stored as −1, and other values as parsed floats. RefreshFrames
				// later applies the value to the native intrinsic size.
				size.Width = StringComparer.Ordinal.Equals (context.AsXAttribute.Value, "infinite") ? -1 : context.AsXAttribute.Value.ToDesignerFloat ();
				model.PlaceholderIntrinsicSize = size;
			} else if (context.AttributeName == "placeholderIntrinsicHeight") {
				var size = model.PlaceholderIntrinsicSize;
				size.Height = StringComparer.Ordinal.Equals (context.AsXAttribute.Value, "infinite") ? -1 : context.AsXAttribute.Value.ToDesignerFloat ();
				model.PlaceholderIntrinsicSize = size;
			} else {
				return ret;
			}

			return true;
		}

		protected override bool ParseElement (ProxiedDatePicker model, ParseContext context)
		{
			var ret = base.ParseElement (model, context);

			var native = model.ProxiedObject as UIDatePicker;
			// On iOS 7 and later, the date element is consumed unless the model sets
			// DontUseCurrentDate, so the picker keeps the current date. Otherwise the element is
			// reported as not handled, unless the picker is in countdown mode. The flag is
			// whatever useCurrentDate set before this element was parsed.
			if (context.ElementKey == "date") {
				if (ServerParser.AtLeastiOS7 && !model.DontUseCurrentDate)
					return true;
				if (native != null && native.Mode != UIDatePickerMode.CountDownTimer)
					return false;
			} else if ((context.AttributeName == "useCurrentDate")) {
				model.DontUseCurrentDate = context.AsXAttribute.Value == "NO";
				return true;
			} else {
				return ret;
			}

			return true;
		}

		protected override bool ParseElement (ProxiedBarButtonItem model, ParseContext context)
		{
			var ret = base.ParseElement (model, context);

			var nativeItem = (UIBarButtonItem)model.ProxiedObject;
			if (context.ElementKey == "customView") {
				// The custom view is the native view of the item's first model subview.
				nativeItem.CustomView = (UIView)model.Subviews[0].ProxiedObject;
			} else if (context.AttributeName == "width") {
				// The width comes from the model frame, which the base parser has already filled.
				nativeItem.Width = (nfloat)model.Frame.Width;
			} else {
				return ret;
			}

			return true;
		}

		protected override bool ParseElement (ProxiedTapGestureRecognizer model, ParseContext context)
		{
			var ret = base.ParseElement(model, context);

			var native = (UITapGestureRecognizer)model.ProxiedObject;
			// allowedPressTypes is consumed without being applied. Every other element returns the
			// base result.
			if (context.ElementKey != "allowedPressTypes")
				return ret;

			return true;
		}

		protected override bool ParseElement (ProxiedLongPressGestureRecognizer model, ParseContext context)
		{
			var ret = base.ParseElement (model, context);

			var native = (UILongPressGestureRecognizer)model.ProxiedObject;
			// Same as the tap recognizer: only allowedPressTypes is consumed.
			if (context.ElementKey != "allowedPressTypes")
				return ret;

			return true;
		}

		protected virtual bool ParseElement (ProxiedBar model, ParseContext context)
		{
			// For bars owned by a controller, the autoresizing mask from XML is consumed without
			// being applied; for any other element or bar, false is returned.
			if (context.ElementKey == "autoresizingMask" && model.IsOwnedByController) {
				// Don't touch this
				return true;
			} else {
				return false;
			}
		}

		protected override bool ShouldSkip (object result, ParseContext context)
		{
			// UIEdgeInsets results are always skipped; every other result is decided by the base
			// class.
			if (result is UIEdgeInsets)
				return true;
			return base.ShouldSkip (result, context);
		}
	}
}
