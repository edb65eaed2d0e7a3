/*
 * Gathers helpers that reach UIKit and Objective-C runtime behavior the bindings do not expose,
 * mostly by sending messages directly through MessagingCompat with selectors cached in the nested
 * Selectors class. Handles that come back are wrapped with Runtime.GetNSObject, and many paths
 * check for a zero handle or for respondsToSelector first. A second group patches classes at run
 * time: SetIntrinsicContentSize stores a size as an associated object and replaces the class's
 * intrinsicContentSize implementation, through SwizzleInstanceMethod and SwizzleCore, with one
 * that reads that size back. Static state shared across calls includes the legacy-UI flag, cached
 * Class objects and the set of classes already swizzled. The remaining helpers convert between
 * CoreGraphics and System.Drawing geometry and run work on the main thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using TouchUnit.Bindings;
using UIKit;

// Sizes should use nfloat
#pragma warning disable 618

namespace MonoTouch.Design {
	/// <summary>
	/// All members are static; the static fields are set once, on first use of the type, which
	/// resolves three native classes and reads the device's system version.
	/// </summary>
	public static class NativeExtensions {
		/// <summary>
		/// Path shared by every runtime DllImport below.
		/// </summary>
		const string LIB_OBJC = "/usr/lib/libobjc.dylib";

		/// <summary>
		/// Opened with dlopen by the ApplicationUsesLegacyUI setter; if it cannot be opened, the
		/// setter only skips the native call.
		/// </summary>
		public const string GraphicsServicesFramework = "/System/Library/PrivateFrameworks/GraphicsServices.framework/GraphicsServices";
		public const string PepperUIFramework = "/System/Library/PrivateFrameworks/PepperUICore.framework/PepperUICore";
		public const string SockPuppetGizmoFramework = "/System/Library/PrivateFrameworks/SockPuppetGizmo.framework/SockPuppetGizmo";
		
		// Used for methods needing the main thread
		static readonly NSObject invoker = new NSObject();
		/// <summary>
		/// Resolved once and reused: uiColor by GetSystemColor, uiTableViewCell by
		/// UITableViewCellWithFrameReuseIdentifier, uiWindow by GetAllWindows.
		/// </summary>
		static readonly Class uiColor = new Class("UIColor");
		static readonly Class uiTableViewCell = new Class("UITableViewCell");
		static readonly Class uiWindow = new Class("UIWindow");

		// To enable anything, this must be the case (and be set before any projects are loaded)
		static bool useLegacyUI = !UIDevice.CurrentDevice.CheckSystemVersion(7,0);

		/// <summary>
		/// CaptureScreenImage wraps the returned image with ownership passed to the wrapper, so no
		/// extra retain or release is sent here.
		/// </summary>
		[DllImport("/System/Library/Frameworks/UIKit.framework/UIKit", EntryPoint="_UICreateScreenUIImage")]
		static extern IntPtr _UICreateScreenUIImage();
		
		/// <summary>
		/// Signature of the native setter that the ApplicationUsesLegacyUI setter looks up with
		/// dlsym and converts into a callable delegate.
		/// </summary>
		delegate void GSApplicationSetUsesLegacyUI ([MarshalAs (UnmanagedType.Bool)] bool value);

		/// <summary>
		/// Values are passed unchanged as the policy argument of objc_setAssociatedObject;
		/// SetAssociatedObject uses RetainNonatomic unless told otherwise.
		/// </summary>
		public enum ObjcAssociationPolicy:int
		{
			/// A weak reference to the associated object.
			Assign = 0,
			/// A strong reference to the associated object.
			RetainNonatomic = 1,
			/// The association to the object is non atomic and the associated object is copied.
			CopyNonatomic = 3,
			/// A strong reference to the associated object.
			Retain = 769,
			/// The association to the object is atomic and the associated object is copied.
			Copy = 771
		};

		/// <summary>
		/// The runtime compares association keys by pointer, so callers must reuse one handle, such
		/// as a selector's, to read back what they stored.
		/// </summary>
		[DllImport (LIB_OBJC, EntryPoint="objc_setAssociatedObject")]
		static extern void objc_setAssociatedObject(IntPtr obj, IntPtr key, IntPtr value, ObjcAssociationPolicy policy);

		[DllImport (LIB_OBJC, EntryPoint="objc_getAssociatedObject")]
		static extern IntPtr objc_getAssociatedObject(IntPtr obj, IntPtr key);
		
		/// <summary>
		/// This IntPtr form is used by RemoveOverride to copy a raw implementation from one method
		/// to another.
		/// </summary>
		[DllImport (LIB_OBJC, EntryPoint="method_setImplementation")]
		static extern IntPtr method_setImplementation (IntPtr method, IntPtr imp);
		
		/// <summary>
		/// The typed overloads bind the same entry point; the marshaller turns the managed delegate
		/// into a native function pointer and wraps the previous implementation as a delegate of
		/// the same shape, so SwizzleCore can call the original from the replacement.
		/// </summary>
		[DllImport (LIB_OBJC, EntryPoint="method_setImplementation")]
		static extern IMP0 method_setImplementation (IntPtr method, IMP0 imp);
		
		[DllImport (LIB_OBJC, EntryPoint="method_setImplementation")]
		static extern IMP0CGSize method_setImplementation (IntPtr method, IMP0CGSize imp);
		
		[DllImport (LIB_OBJC, EntryPoint="method_setImplementation")]
		static extern IMP1 method_setImplementation (IntPtr method, IMP1 imp);
		
		[DllImport (LIB_OBJC, EntryPoint="method_setImplementation")]
		static extern IMP3 method_setImplementation (IntPtr method, IMP3 imp);

		[DllImport (LIB_OBJC, EntryPoint="method_getImplementation")]
		static extern IntPtr method_getImplementation (IntPtr method);

		/// <summary>
		/// Returns zero when the class has no such class method, which the SwizzleClassMethod
		/// overloads turn into a false result.
		/// </summary>
		[DllImport (LIB_OBJC, EntryPoint="class_getClassMethod")]
		static extern IntPtr class_getClassMethod (IntPtr aClass, IntPtr aSelector);

		/// <summary>
		/// The runtime lookup also searches superclasses, so the method returned may belong to an
		/// ancestor; RemoveOverride and the swizzling helpers rely on this.
		/// </summary>
		[DllImport (LIB_OBJC, EntryPoint="class_getInstanceMethod")]
		static extern IntPtr class_getInstanceMethod (IntPtr aClass, IntPtr aSelector);

		/// <summary>
		/// Reflects the last value set through this property, or the value derived from the system
		/// version at type initialization.
		/// </summary>
		public static bool ApplicationUsesLegacyUI {
			get { return useLegacyUI; }
			set {
				// Returns early on an unchanged value, so the defaults are not registered again
				// and the native setter is not called again.
				if (useLegacyUI == value)
					return;

				// First set the defaults
				var defaults = NSDictionary.FromObjectAndKey (NSNumber.FromBoolean (value), new NSString ("UIUseLegacyUI"));
				// Registered defaults act as a fallback layer below stored values and are not
				// written to the user's defaults.
				NSUserDefaults.StandardUserDefaults.RegisterDefaults (defaults);

				// Now we need to set the value in GraphicsServices directly
				var hndl = Dlfcn.dlopen (GraphicsServicesFramework, 0);
				// If the framework cannot be opened or the symbol is missing, only the registered
				// default and the field change.
				if (hndl != IntPtr.Zero) {
					var funcPtr = Dlfcn.dlsym (hndl, "GSApplicationSetUsesLegacyUI");
					if (funcPtr != IntPtr.Zero) {
						var func = Marshal.GetDelegateForFunctionPointer<GSApplicationSetUsesLegacyUI> (funcPtr);
						func (value);
					}
				}

				// The field is updated even when the native call was skipped, so the getter
				// reports what was requested, not what was applied.
				useLegacyUI = value;
			}
		}

		public static bool IsDeclaredInMonoTouch (this Type type)
		{
			// These are exact full-name matches, so an assembly with any other version or key does
			// not count; the platform assembly loaded here counts too.
			return type.Assembly == typeof (Foundation.NSObject).Assembly ||
				type.Assembly.FullName == "monotouch, Version=0.0.0.0, Culture=neutral, PublicKeyToken=84e04ff9cfb79065" ||
				type.Assembly.FullName == "Xamarin.iOS, Version=0.0.0.0, Culture=neutral, PublicKeyToken=84e04ff9cfb79065" ||
				type.Assembly.FullName == "Xamarin.TVOS, Version=0.0.0.0, Culture=neutral, PublicKeyToken=84e04ff9cfb79065";
		}

		/// <summary>
		/// Delegates to the Type overload, using the type that declares the member.
		/// </summary>
		public static bool IsDeclaredInMonoTouch (this MemberInfo member)
		{
			return IsDeclaredInMonoTouch (member.DeclaringType);
		}

		#region Objective-C Class

		/// <summary>
		/// Each selector is registered once when the type initializes and its handle is reused for
		/// every message; names ending in a colon take arguments.
		/// </summary>
		public static class Selectors {
			public static readonly Selector alloc = new Selector ("alloc");
			public static readonly Selector init = new Selector ("init");
			public static readonly Selector @class = new Selector("class");
			
			public static readonly Selector release = new Selector ("release");
			
			public static readonly Selector style = new Selector ("style");
			public static readonly Selector view = new Selector ("view");
			public static readonly Selector _frameOfBarButtonItem = new Selector ("_frameOfBarButtonItem:");
			public static readonly Selector _titleView = new Selector ("_titleView");
			public static readonly Selector initWithFrameReuseIdentifier = new Selector ("initWithFrame:reuseIdentifier:");
			public static readonly Selector hidesAccessoryWhenEditing = new Selector ("hidesAccessoryWhenEditing");
			public static readonly Selector setHidesAccessoryWhenEditing = new Selector ("setHidesAccessoryWhenEditing:");
			public static readonly Selector _systemColorName = new Selector ("_systemColorName");
			public static readonly Selector statusBarWindow = new Selector ("statusBarWindow");
			public static readonly Selector setOrientationAnimated = new Selector ("setOrientation:animated:");
			public static readonly Selector respondsToSelector = new Selector ("respondsToSelector:");
			public static readonly Selector instancesRespondToSelector = new Selector ("instancesRespondToSelector:");
			public static readonly Selector infoViewForSegment = new Selector ("infoViewForSegment:");
			public static readonly Selector buttonWithType = new Selector ("buttonWithType:");
			public static readonly Selector intrinsicContentSize = new Selector ("intrinsicContentSize");
			public static readonly Selector _layoutVariablesWithAmbiguousValue = new Selector ("_layoutVariablesWithAmbiguousValue");
			public static readonly Selector nsli_minXVariable = new Selector ("nsli_minXVariable");
			public static readonly Selector nsli_minYVariable = new Selector ("nsli_minYVariable");
			public static readonly Selector nsli_boundsWidthVariable = new Selector ("nsli_boundsWidthVariable");
			public static readonly Selector nsli_boundsHeightVariable = new Selector ("nsli_boundsHeightVariable");
			public static readonly Selector allWindowsIncludingInternalWindowsOnlyVisibleWindows = new Selector ("allWindowsIncludingInternalWindows:onlyVisibleWindows:");
		}

		/// <summary>
		/// Sends alloc to the class and init to the result; the handle is returned unwrapped, so
		/// the caller holds the reference that alloc created.
		/// </summary>
		public static IntPtr AllocInit (this Class klass)
		{
			return MessagingCompat.IntPtr_objc_msgSend (MessagingCompat.IntPtr_objc_msgSend (klass.Handle, Selectors.alloc.Handle), Selectors.init.Handle);
		}

		public static IntPtr ButtonWithType (this Class klass, UIButtonType type)
		{
			// The enum is widened through long to the native integer width that the message
			// expects.
			return MessagingCompat.IntPtr_objc_msgSend_nint (klass.Handle, Selectors.buttonWithType.Handle, (nint) (long) type);
		}

		public static Class GetNativeClass (this INativeObject obj)
		{
			// Asks the object for its runtime class, which can differ from the managed wrapper's
			// type.
			return new Class (MessagingCompat.IntPtr_objc_msgSend (obj.Handle, Selectors.@class.Handle));
		}

		public static bool InstancesRespondTo (this Class klass, Selector sel)
		{
			return klass.InstancesRespondTo (sel.Handle);
		}

		public static bool InstancesRespondTo (this Class klass, IntPtr sel)
		{
			// Asks the class whether its instances answer the selector; RespondsToSelector sent to
			// a Class object checks class methods instead.
			return MessagingCompat.bool_objc_msgSend_IntPtr (klass.Handle, Selectors.instancesRespondToSelector.Handle, sel);
		}

		public static bool RespondsToSelector (this INativeObject obj, Selector sel)
		{
			return obj.RespondsToSelector (sel.Handle);
		}

		public static bool RespondsToSelector (this INativeObject obj, IntPtr sel)
		{
			return MessagingCompat.bool_objc_msgSend_IntPtr (obj.Handle, Selectors.respondsToSelector.Handle, sel);
		}
		
		// Traverse an expression
		public static void InvokeIfSupported<TObj> (this TObj obj, Expression<Action<TObj>> lambda)
			where TObj : INativeObject
		{
			// The expression is compiled again on every supported call; nothing is cached.
			if (obj.Supports (lambda))
				lambda.Compile() (obj);
		}

		public static TResult InvokeIfSupported<TObj,TResult> (this TObj obj, Expression<Func<TObj,TResult>> lambda, TResult @default = default (TResult) )
			where TObj : INativeObject
		{
			// When the object does not answer the selector, the lambda is not run and the given
			// default, or default(TResult), is returned.
			return obj.Supports (lambda) ? 
				lambda.Compile() (obj) :
				@default;
		}

		/// <summary>
		/// Resolves the selector of the single method call in the lambda body and asks the object
		/// whether it answers it.
		/// </summary>
		static bool Supports (this INativeObject obj, LambdaExpression lambda)
		{
			var call = lambda.Body as MethodCallExpression;
			// Only method-call bodies are accepted; a property access, for example, throws with
			// its node type name such as MemberAccess.
			if (call == null)
				throw new NotSupportedException (lambda.Body.NodeType.ToString ());
			
			// The attribute may come from the method itself or, because inherit is true, from a
			// base declaration it overrides.
			var export = (ExportAttribute)Attribute.GetCustomAttribute (call.Method, typeof (ExportAttribute), true);
			if (export == null)
				throw new ArgumentException ("Member is not exported to ObjC");
			
			// For an export of "setFoo:" that string is the selector; when the attribute carries
			// no selector, the managed method name is used unchanged.
			var selector = new Selector (export.Selector ?? call.Method.Name);
			return obj.RespondsToSelector (selector);
		}
		
		#endregion
		
		#region Interface Builder Machinery
		
		public static bool IsSupported (this PropertyInfo prop)
		{
			// Availability is decided only by IsAvailableOnHostPlatform for properties.
			return prop.IsAvailableOnHostPlatform ();
		}

		public static bool IsSupported (this Type type)
		{
			var device = UIDevice.CurrentDevice;

			// Split view controllers count as supported on an iPad at any version, and on other
			// devices only from 8.0; every other type falls back to the availability check.
			if (typeof (UISplitViewController).IsAssignableFrom (type))
				return device.UserInterfaceIdiom == UIUserInterfaceIdiom.Pad || device.CheckSystemVersion (8, 0);
			return type.IsAvailableOnHostPlatform ();
		}
		
		/// <summary>
		/// These three are thin forwards to the NSString drawing and measuring methods, kept so
		/// callers use one name.
		/// </summary>
		public static void DrawStringExtension (this NSString str, CGPoint location, UIFont font)
		{
			str.DrawString (location, font);
		}
		
		public static CGSize GetStringSize (this NSString str, UIFont font)
		{
			return str.StringSize (font);
		}
		
		public static CGSize GetStringSize (this NSString str, UIFont font, CGSize constrainedToSize)
		{
			return str.StringSize (font, constrainedToSize);
		}
		
		/// <summary>
		/// Moves the value stored under oldKey to newKey; when oldKey is absent and defaultValue is
		/// null, the dictionary is left unchanged.
		/// </summary>
		public static void Replace (this NSMutableDictionary dict, string oldKey, string newKey, NSObject defaultValue = null)
		{
			var oldNSKey = new NSString (oldKey);
			var newNSKey = new NSString (newKey);
			
			if (dict.ContainsKey (oldNSKey)) {
				// The value is copied before the old key is removed; removing first would lose it.
				// An existing entry under newKey is overwritten.
				dict [newNSKey] = dict [oldNSKey];
				dict.Remove (oldNSKey);
			} else if (defaultValue != null)
				dict [newNSKey] = defaultValue;
		}
		
		public static UIColor GetSystemColor (this string name)
		{
			// The name is used directly as a class-method selector on UIColor, for example
			// "redColor"; null is returned when UIColor does not answer it.
			IntPtr sel = Selector.GetHandle (name);
			return uiColor.RespondsToSelector (sel)
				? Runtime.GetNSObject<UIColor> (MessagingCompat.IntPtr_objc_msgSend (uiColor.Handle, sel))
				: null;
		}

		public static string GetSystemColorName (this UIColor color)
		{
			// A nil reply gives a null object, which the null-conditional turns into a null name.
			var name = Runtime.GetNSObject (MessagingCompat.IntPtr_objc_msgSend (color.Handle, Selectors._systemColorName.Handle));
			return name?.ToString ();
		}
		
		// We would probably prefere to use CGColors in the Xwt custom properties layer
		// so this could move in a more general direction ultimately
		public static UIColor ToUIColor (this Tuple<float,float,float,float> color)
		{
			// The four items are taken as red, green and blue components followed by alpha.
			return new UIColor ((nfloat) color.Item1, (nfloat) color.Item2, (nfloat) color.Item3, (nfloat) color.Item4);
		}
		
		public static CGColor ToCGColor (this Tuple<float,float,float,float> color)
		{
			// Builds an opaque RGB color from the first three items, then a copy of it carrying
			// Item4 as alpha.
			CGColor opaqueColor = new CGColor (CGColorSpace.CreateGenericRgb (), new nfloat[] { (nfloat) color.Item1, (nfloat) color.Item2, (nfloat) color.Item3 });
			return new CGColor (opaqueColor, (nfloat) color.Item4);
		}

		// From android replace if/when sizing and positioning moves to native code
		public static bool CanGetRGBA (this UIColor color)
		{
			// Only RGB and monochrome color spaces report true; pattern, CMYK and other models
			// report false.
			var model = color.CGColor.ColorSpace.Model;
			return model == CGColorSpaceModel.RGB || model == CGColorSpaceModel.Monochrome;
		}
		#endregion
		
		#region Table View
		
		// This wierdness is required because UITableView is missing its InitWithFrame and InitWithFrame:Style constructors !!
		public static UITableViewCell UITableViewCellWithFrameReuseIdentifier (CGRect frame, string reuseIdentifier)
		{
			// Runs alloc and then initWithFrame:reuseIdentifier:; a null identifier is sent as a
			// nil handle.
			var cellHandle = MessagingCompat.IntPtr_objc_msgSend_CGRect_IntPtr (
				MessagingCompat.IntPtr_objc_msgSend (uiTableViewCell.Handle, Selectors.alloc.Handle),
				Selectors.initWithFrameReuseIdentifier.Handle,
				frame,
				reuseIdentifier != null ? new NSString (reuseIdentifier).Handle : IntPtr.Zero);
			// The wrapper takes its own reference, so the release that follows balances the one
			// from alloc and the wrapper remains the only owner.
			var rv = Runtime.GetNSObject<UITableViewCell> (cellHandle);
			MessagingCompat.void_objc_msgSend (cellHandle, Selectors.release.Handle);
			return rv;
		}
		
		public static UITableViewCellStyle GetCellStyle (this UITableViewCell cell)
		{
			// The reply is read as an int and cast straight to the enum; values outside the enum
			// pass through unchanged.
			return (UITableViewCellStyle) MessagingCompat.int_objc_msgSend (cell.Handle, Selectors.style.Handle);
		}
		
		public static bool GetHidesAccessoryWhenEditing (this UITableViewCell cell)
		{
			return MessagingCompat.bool_objc_msgSend (cell.Handle, Selectors.hidesAccessoryWhenEditing.Handle);
		}
		
		public static void SetHidesAccessoryWhenEditing (this UITableViewCell cell, bool value)
		{
			MessagingCompat.void_objc_msgSend_bool (cell.Handle, Selectors.setHidesAccessoryWhenEditing.Handle, value);
		}
		
		#endregion
		
		#region Segmented Control
		
		public static UIView GetInfoViewForSegment (this UISegmentedControl control, int index)
		{
			// The cast throws InvalidCastException if the reply wraps something other than a view;
			// a nil reply stays null.
			return (UIView) Runtime.GetNSObject (MessagingCompat.IntPtr_objc_msgSend_int (control.Handle, Selectors.infoViewForSegment.Handle, index));
		}
		#endregion
		
		#region ToolBar
		
		// The APIs don't return the correct frames of the  items until the next run occurences of the main loop !!
		// The item will still need to call ApplyDeferredFrameCorrections !!
		public static CGRect GetFrameOfBarButtonItem (this UIToolbar bar, UIBarButtonItem item)
		{
			// The rectangle is returned through an out parameter by the stret variant of the
			// message call.
			MessagingCompat.CGRect_objc_msgSend_stret_IntPtr (out CGRect rect, bar.Handle, Selectors._frameOfBarButtonItem.Handle, item.Handle);
			return rect;
		}
		#endregion
		
		#region UIApplication & UIWindow
		
		public static UIWindow[] GetAllWindows (bool onlyVisible)
		{
			// Passing true as the first argument includes internal windows; onlyVisible narrows
			// the result to visible ones.
			var windowsHandle = MessagingCompat.IntPtr_objc_msgSend_bool_bool (uiWindow.Handle, Selectors.allWindowsIncludingInternalWindowsOnlyVisibleWindows.Handle, true, onlyVisible);
			var array = (NSArray) Runtime.GetNSObject (windowsHandle);
			// The NSArray is copied element by element into a typed array of the same length.
			var allWindows = new UIWindow [array.Count];
			for (int i = 0; i < allWindows.Length; i++)
				allWindows [i] = array.GetItem<UIWindow> ((nuint) i);
			return allWindows;
		}

		public static CGRect GetStatusBarFrame (this UIApplication app)
		{
			return app.StatusBarFrame;
		}

		public static UIWindow GetStatusBarWindow (this UIApplication app)
		{
			// The selector is checked first so the message is never sent to an application that
			// lacks it; such applications get null.
			if (!MessagingCompat.bool_objc_msgSend_IntPtr (app.Handle, Selectors.respondsToSelector.Handle, Selectors.statusBarWindow.Handle))
				return null;

			var windowHandle = MessagingCompat.IntPtr_objc_msgSend (app.Handle, Selectors.statusBarWindow.Handle);
			return windowHandle != IntPtr.Zero ? (UIWindow) Runtime.GetNSObject (windowHandle) : null;
		}

		public static void TryHideStatusBarViews (this UIApplication app)
		{
			// Hide Time clock - this one is hilariously easy
			app.TryHideView ("UIStatusBar", "UIStatusBarForegroundView", "UIStatusBarTimeItemView");

			// Hide Battery %. Also pretty easy. Appears to be sublcass of battery in XCode and Android (which we know they're not using the standard controls on)
			app.TryHideView ("UIStatusBar", "UIStatusBarForegroundView", "UIStatusBarBatteryPercentItemView");
		}

		static void TryHideView (this UIApplication app, params string[] hierarchy)
		{
			// Each missing step, the window or any level of the class-name chain, makes the call
			// do nothing.
			var window = app.GetStatusBarWindow ();
			var subview = window?.FindSubview (hierarchy);
			if (subview != null)
				subview.Hidden = true;
		}
		#endregion

		#region UIView
		public static UIImage CaptureScreenImage ()
		{
			// Ownership passes to the wrapper because the native function returns an image the
			// caller must release.
			return Runtime.GetNSObject<UIImage> (_UICreateScreenUIImage (), true);
		}

		public static void SetOrientation (this UIDevice device, UIDeviceOrientation orientation, bool animated)
		{
			// The orientation enum is sent as an int alongside the animated flag.
			MessagingCompat.void_objc_msgSend_int_bool (device.Handle, Selectors.setOrientationAnimated.Handle,
				(int) orientation, animated);
		}
		
		// This is available on 7.0 and 8.0 but the older and more efficient API is deprecated in 9.0
		public static UIView GetViewForBaselineLayout (this UIView view)
		{
			// From iOS 9 the first-baseline view is returned; earlier systems use the older
			// baseline property.
			if (ServerParser.AtLeastiOS9)
				return view.ViewForFirstBaselineLayout;
			return view.ViewForBaselineLayout;
		}

		public static UIView FindSubview (this UIView view, params string[] classNames)
		{
			// The params array is turned into one enumerator shared by every level of the
			// recursion, consuming one name per level.
			return FindSubview (view, ((IEnumerable<string>)classNames).GetEnumerator ());
		}

		private static UIView FindSubview (UIView view, IEnumerator<string> classNames)
		{
			// Once the names run out, the current view is the match; an empty list returns the
			// starting view.
			if (!classNames.MoveNext ())
				return view;
			
			var current = classNames.Current;
			foreach (var uiView in view.Subviews) {
				// Matches on the description prefix "<" + name + ":", so "UIStatusBar" does not
				// match a view whose description begins "<UIStatusBarWindow:". Only the first
				// matching child is searched further and its result is returned, even when that
				// result is null.
				if (uiView.ToString ().StartsWith ("<" + current + ":", StringComparison.Ordinal))
					return FindSubview (uiView, classNames);
			}
			return null;
		}

		public static UIView FindSuperview (this UIView view, string className)
		{
			// The starting view is tested first; if no view up to the root matches, null is
			// returned.
			while (view != null && !view.ToString ().StartsWith ("<" + className + ":", StringComparison.Ordinal))
				view = view.Superview;
			return view;
		}
		
		public static UIView ReplaceWith (this UIView first, UIView second)
		{
			// The frame is copied before insertion; when first has no superview, second is
			// returned without being added anywhere.
			second.Frame = first.Frame;
			if (first.Superview != null) {
				first.Superview.AddSubview (second);
				first.RemoveFromSuperview ();
			}
			return second;
		}

		/// <summary>
		/// Its handle is the association key under which SetIntrinsicContentSize stores each view's
		/// size.
		/// </summary>
		static readonly Selector _swizzledIntrinsicContentSize = new Selector ("_swizzledIntrinsicContentSize");
		/// <summary>
		/// Records the handles of classes whose intrinsicContentSize was already replaced.
		/// </summary>
		static HashSet<IntPtr> swizzledClasses = new HashSet<IntPtr> ();

		// This is the API used when you assign a custom intrinsic content size to a control (such as ProgressView)
		// The problem is, that it works on the static version, but when you are using AutoLayout constraints, you
		// need to override the object itself
		public static void SetIntrinsicContentSize (this UIView view, CGSize size)
		{
			var value = NSValue.FromCGSize (size);
			// The size is stored before the swap so the replacement finds it on its very first
			// call.
			view.SetAssociatedObject (_swizzledIntrinsicContentSize.Handle, value, ObjcAssociationPolicy.RetainNonatomic);

			// The lookup may return a method inherited from an ancestor, in which case the swap
			// affects every class sharing that method; the fallback to the original keeps views
			// without a stored size unchanged.
			var klass = view.Class;
			// Add returns false for a class seen before, so each class is swizzled at most once; a
			// second swap would wrap the replacement in itself.
			if (swizzledClasses.Add (klass.Handle))
				klass.SwizzleInstanceMethod (Selectors.intrinsicContentSize.Handle,
					(IMP0CGSize original, IntPtr id, IntPtr sel) => {
						// The stored size is read per instance, so only views that called
						// SetIntrinsicContentSize see the override.
						var valueHandle = objc_getAssociatedObject (id, _swizzledIntrinsicContentSize.Handle);
						var associatedValue = Runtime.GetNSObject (valueHandle) as NSValue;
						return associatedValue != null ? associatedValue.CGSizeValue : original (id, sel);
					});

			// Invalidation makes auto layout ask for the size again and pick up the new value.
			view.InvalidateIntrinsicContentSize ();
		}

		public static IEnumerable<ConstraintTypeFlags> GetLayoutVariablesWithAmbiguousValue (this UIView view)
		{
			// Being an iterator, nothing runs until enumeration; without the private selector or
			// with a nil reply, a warning is logged and the sequence is empty.
			var variables = view.RespondsToSelector (Selectors._layoutVariablesWithAmbiguousValue)
				? Runtime.GetNSObject<NSArray> (MessagingCompat.IntPtr_objc_msgSend (view.Handle, Selectors._layoutVariablesWithAmbiguousValue.Handle))
				: null;
			if (variables == null) {
				LoggingService.LogWarning ("Could not get layout variables with ambiguous values");
				yield break;
			}

			// Handles of the view's own variables, compared by identity below; a variable that
			// cannot be fetched is zero.
			var minX = view.GetLayoutVariableHandle (Selectors.nsli_minXVariable);
			var minY = view.GetLayoutVariableHandle (Selectors.nsli_minYVariable);
			var boundsWidth = view.GetLayoutVariableHandle (Selectors.nsli_boundsWidthVariable);
			var boundsHeight = view.GetLayoutVariableHandle (Selectors.nsli_boundsHeightVariable);

			// Each ambiguous variable yields at most one flag, in array order; any that matches
			// none of the four is only logged.
			for (uint i = 0; i < variables.Count; i++) {
				var varHandle = variables.ValueAt (i);
				if (varHandle == minX) {
					yield return ConstraintTypeFlags.MinX;
				} else if (varHandle == minY) {
					yield return ConstraintTypeFlags.MinY;
				} else if (varHandle == boundsWidth) {
					yield return ConstraintTypeFlags.BoundsWidth;
				} else if (varHandle == boundsHeight) {
					yield return ConstraintTypeFlags.BoundsHeight;
				} else 
					LoggingService.LogInfo ("Unknown layout variable: {0}", Runtime.GetNSObject (varHandle)?.Description ?? "<Unknown>");
			}
		}

		static IntPtr GetLayoutVariableHandle (this UIView view, Selector sel)
		{
			// Zero is returned both when the view lacks the selector and when it answers nil, and
			// either case is logged.
			var variableHandle = view.RespondsToSelector (sel) ? MessagingCompat.IntPtr_objc_msgSend (view.Handle, sel.Handle) : IntPtr.Zero;
			if (variableHandle == IntPtr.Zero)
				LoggingService.LogWarning ("Could not get layout variable: {0}", sel.Name);
			return variableHandle;
		}
		#endregion
		
		#region Images

		public static UIImage ToImage (this Stream stream)
		{
			// The stream is read into NSData, which is disposed once the image has been decoded
			// from it.
			using (var data = NSData.FromStream (stream))
				return UIImage.LoadFromData (data);
		}
		#endregion
		
		#region View Items
		
		public static UIView GetTitleView (this UINavigationItem item)
		{
			// Reads a private selector without checking support first; a nil reply gives null.
			return (UIView) Runtime.GetNSObject (MessagingCompat.IntPtr_objc_msgSend (item.Handle, Selectors._titleView.Handle));
		}

		public static UIView GetView (this UITabBarItem item)
		{
			// Uses the view selector; a nil reply gives null and any non-view reply throws on the
			// cast.
			return (UIView) Runtime.GetNSObject (MessagingCompat.IntPtr_objc_msgSend (item.Handle, Selectors.view.Handle));
		}

		public static UIView GetView (this UIBarButtonItem item)
		{
			return (UIView) Runtime.GetNSObject (MessagingCompat.IntPtr_objc_msgSend (item.Handle, Selectors.view.Handle));
		}
		
		#endregion
		
		/// <summary>
		/// Accepts "top" or "bottom"; any other string throws NotSupportedException from the
		/// wrapper's constructor.
		/// </summary>
		public static IUILayoutSupport CreateLayoutGuide (this UIViewController vc, string type)
		{
			return new LayoutGuideWrapper (vc, type);
		}
		
		// In pre-iOS 8, we need to fake updates to a universal hierarchy for previews
		class LayoutGuideWrapper : IUILayoutSupport
		{
			/// <summary>
			/// Exactly one of these is set per instance: view in legacy mode, native otherwise.
			/// </summary>
			Lazy<UIView> view;
			Lazy<IUILayoutSupport> native;

			public LayoutGuideWrapper (UIViewController vc, string type)
			{
				switch (type) {
				case "top":
					// The flag is read once here, so a later change to ApplicationUsesLegacyUI
					// does not affect an existing wrapper.
					if (!ApplicationUsesLegacyUI)
						native = new Lazy<IUILayoutSupport> (() => vc.TopLayoutGuide);
					else view = new Lazy<UIView> (() => {
						// A zero-size view at the top-left corner whose flexible right and bottom
						// margins keep it pinned to the top edge as the parent resizes.
						var v = new UIView (new RectangleF (0f, 0f, 0f, 0f)) {
							AutoresizingMask = UIViewAutoresizing.FlexibleRightMargin | UIViewAutoresizing.FlexibleBottomMargin,
							TranslatesAutoresizingMaskIntoConstraints = true,
						};
						vc.View.AddSubview (v);
						return v;
					});
					break;
				case "bottom":
					if (!ApplicationUsesLegacyUI)
						native = new Lazy<IUILayoutSupport> (() => vc.BottomLayoutGuide);
					else view = new Lazy<UIView> (() => {
						// Placed at y equal to the parent's height, for example 480 for a
						// 480-point-tall view, with a flexible top margin so it follows the bottom
						// edge.
						var v = new UIView (new CGRect (0, vc.View.Bounds.Height, 0, 0)) {
							AutoresizingMask = UIViewAutoresizing.FlexibleRightMargin | UIViewAutoresizing.FlexibleTopMargin,
							TranslatesAutoresizingMaskIntoConstraints = true,
						};
						vc.View.AddSubview (v);
						return v;
					});
					break;
				default:
					throw new NotSupportedException ("Layout guide type: " + type);
				}
			}
			
			public System.nfloat Length {
				get {
					// In legacy mode the length is always 0; otherwise the system guide's length
					// is forwarded.
					return native != null ? native.Value.Length : 0;
				}
			}
			
			public IntPtr Handle {
				get {
					// In legacy mode the first access creates the placeholder view and adds it to
					// the controller's view.
					return view != null ? view.Value.Handle : native.Value.Handle;
				}
			}
			
			/// <summary>
			/// Nothing is released here; the placeholder view stays in the hierarchy.
			/// </summary>
			public void Dispose ()
			{
			}
		}
		
		/// <summary>
		/// The exception is captured on the main thread and rethrown to the caller; this depends on
		/// InvokeOnMainThread waiting until the action has finished before ex is read.
		/// </summary>
		public static void SafeInvokeOnMainThread (Action action)
		{
			Exception ex = null;
			invoker.InvokeOnMainThread (() => {
				try {
					action ();
				} catch (Exception e) {
					ex = e;
				}
			});
			
			// Reporting errors back on a background thread during Debug is proving too painful to deal with
			if (ex != null)
				throw ex;
		}

		#region Float swiz - Use on MonoMac as well ???
		
		public static PointF ToPointF (this CGPoint point)
		{
			// Narrows the nfloat components to float, which can lose precision on 64-bit values.
			return new PointF ((float) point.X, (float) point.Y);
		}
		
		public static SizeF ToSizeF (this CGSize size)
		{
			return new SizeF ((float) size.Width, (float) size.Height);
		}
		
		public static RectangleF ToRectangleF (this CGRect rect)
		{
			return new RectangleF ((float) rect.X, (float) rect.Y, (float) rect.Width, (float) rect.Height);
		}

		public static CGPoint Center (this CGRect rect)
		{
			// For X 10 and width 100 the center X is 60; Y is computed the same way from height.
			return new CGPoint (rect.X + (rect.Width / 2), rect.Y + (rect.Height / 2));
		}
		
		public static PointF Round (this PointF point)
		{
			// Math.Round on doubles rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
			return new PointF ((float) Math.Round (point.X), (float) Math.Round (point.Y));
		}
		
		public static SizeF Round (this SizeF size)
		{
			return new SizeF ((float) Math.Round (size.Width), (float) Math.Round (size.Height));
		}
		
		public static RectangleF Round (this RectangleF rect)
		{
			return new RectangleF (rect.Location.Round (), rect.Size.Round ());
		}
		
		public static RectangleF Inset (this RectangleF rect, float dx, float dy)
		{
			// Positive amounts shrink the rectangle from both sides: (0,0,100,50) inset by 10 and
			// 5 gives (10,5,80,40); negative amounts grow it.
			return new RectangleF (rect.X + dx, rect.Y + dy, rect.Width - (dx * 2), rect.Height - (dy * 2));
		}
		
		public static CGSize RoundToMultiples (this CGSize size, float value)
		{
			// Each dimension is floored to a multiple of value: width 23 with value 5 gives 20.
			return new CGSize ((float) Math.Floor (size.Width / value) * value, (float) Math.Floor (size.Height / value) * value);
		}
		#endregion
		
		#region NSObject helpers

		public static void SetAssociatedObject (this NSObject obj, IntPtr key, NSObject value, ObjcAssociationPolicy policy = ObjcAssociationPolicy.RetainNonatomic)
		{
			// Stores the value under key with the chosen policy; the association is looked up
			// later by the same key handle.
			objc_setAssociatedObject (obj.Handle, key, value.Handle, policy);
			// Keeps the managed wrapper, and with it the native object, alive until the native
			// call has returned.
			GC.KeepAlive (value);
		}
		
		public static NSObject GetAssociatedObject (this NSObject obj, IntPtr key)
		{
			// Returns null when nothing is stored under key.
			return Runtime.GetNSObject (objc_getAssociatedObject (obj.Handle, key));
		}

		// None of this was neccessary *IF* IViewObjectBase did not exist. The fact that it does breaks inheritance chains,
		// so we need to work around the problem (manually) since MTouch doesn't "go the fully way."
		public static void RemoveOverride (this Type type, Selector sel)
		{
			// Throws when the type's native class, including its ancestors, has no instance method
			// for the selector.
			var klass = new Class (type);
			var initialMethod = class_getInstanceMethod (klass.Handle, sel.Handle);
			if (initialMethod == IntPtr.Zero)
				throw new MissingMethodException (string.Format ("Class '{0}' doesn't have instance method '{1}'", klass.Name, sel.Name));

			// Managed and native hierarchies are climbed in step until the first ancestor declared
			// in the platform assembly; that ancestor's native class supplies the implementation.
			do {
				type = type.BaseType;
				klass = new Class (klass.SuperClass);
			} while (!type.IsDeclaredInMonoTouch ());
			var frameworkMethod = class_getInstanceMethod (klass.Handle, sel.Handle);

			// Nothing changes when the ancestor lacks the method, or when both lookups resolve to
			// the same method because the type never overrode it.
			if (frameworkMethod == IntPtr.Zero || frameworkMethod == initialMethod)
				return;

			// The override's method now runs the ancestor's code for every instance of that class.
			method_setImplementation (initialMethod, method_getImplementation (frameworkMethod));
		}
		#endregion

		#region Method Swizzling
		// we could create this dynamically, but we'd rather have AOT support
		// and code that we actually understand!!

		static void SwizzleCore (IntPtr methodHandle, ReplacementMethod0 replacement)
		{
			// The closure reads original at call time, so it sees the previous implementation that
			// method_setImplementation returns below.
			IMP0 original = null;
			IMP0 swizzled = (id, sel) => replacement (original, id, sel);
			// The handle is never freed, which keeps the delegate, and so the native function
			// pointer, alive for the life of the process; the swap is permanent.
			GCHandle.Alloc (swizzled, GCHandleType.Normal);
			original = method_setImplementation (methodHandle, swizzled);
		}

		static void SwizzleCore (IntPtr methodHandle, ReplacementMethod0CGSize replacement)
		{
			IMP0CGSize original = null;
			IMP0CGSize swizzled = (id, sel) => replacement (original, id, sel);
			GCHandle.Alloc (swizzled, GCHandleType.Normal);
			original = method_setImplementation (methodHandle, swizzled);
		}

		static void SwizzleCore (IntPtr methodHandle, ReplacementMethod1 replacement)
		{
			IMP1 original = null;
			IMP1 swizzled = (id, sel, arg1) => replacement (original, id, sel, arg1);
			GCHandle.Alloc (swizzled, GCHandleType.Normal);
			original = method_setImplementation (methodHandle, swizzled);
		}

		static void SwizzleCore (IntPtr methodHandle, ReplacementMethod3 replacement)
		{
			IMP3 original = null;
			IMP3 swizzled = (id, sel, arg1, arg2, arg3) => replacement (original, id, sel, arg1, arg2, arg3);
			GCHandle.Alloc (swizzled, GCHandleType.Normal);
			original = method_setImplementation (methodHandle, swizzled);
		}

		/// <summary>
		/// Returns false and changes nothing when the class has no class method for the selector;
		/// the other overloads follow the same pattern for their delegate shapes.
		/// </summary>
		public static bool SwizzleClassMethod (this Class klass, IntPtr sel, ReplacementMethod1 replacement)
		{
			var methodHandle = class_getClassMethod (klass.Handle, sel);
			if (methodHandle != IntPtr.Zero) {
				SwizzleCore (methodHandle, replacement);
				return true;
			}
			return false;
		}

		public static bool SwizzleClassMethod (this Class klass, IntPtr sel, ReplacementMethod3 replacement)
		{
			var methodHandle = class_getClassMethod (klass.Handle, sel);
			if (methodHandle != IntPtr.Zero) {
				SwizzleCore (methodHandle, replacement);
				return true;
			}
			return false;
		}

		public static bool SwizzleInstanceMethod (this Class klass, IntPtr sel, ReplacementMethod0 replacement)
		{
			// Inherited methods are found too, so a swap here can change an ancestor's
			// implementation for every class that shares it.
			var methodHandle = class_getInstanceMethod (klass.Handle, sel);
			if (methodHandle != IntPtr.Zero) {
				SwizzleCore (methodHandle, replacement);
				return true;
			}
			return false;
		}

		public static bool SwizzleInstanceMethod (this Class klass, IntPtr sel, ReplacementMethod0CGSize replacement)
		{
			var methodHandle = class_getInstanceMethod (klass.Handle, sel);
			if (methodHandle != IntPtr.Zero) {
				SwizzleCore (methodHandle, replacement);
				return true;
			}
			return false;
		}

		public static bool SwizzleInstanceMethod (this Class klass, IntPtr sel, ReplacementMethod1 replacement)
		{

			var methodHandle = class_getInstanceMethod (klass.Handle, sel);
			if (methodHandle != IntPtr.Zero) {
				SwizzleCore (methodHandle, replacement);
				return true;
			}
			return false;
		}

		public static bool SwizzleInstanceMethod (this Class klass, IntPtr sel, ReplacementMethod3 replacement)
		{
			var methodHandle = class_getInstanceMethod (klass.Handle, sel);
			if (methodHandle != IntPtr.Zero) {
				SwizzleCore (methodHandle, replacement);
				return true;
			}
			return false;
		}
		#endregion
	}
}
