// Stand-in for the iOS SDK: the Objective-C method table, (class, selector) -> IMP, which swizzling changes.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using CoreGraphics;
using Foundation;

namespace ObjCRuntime {
	internal static unsafe class MethodTable {
		internal sealed class Method {
			public IntPtr Handle;
			public Type Type;
			public IntPtr Imp;
			// The method whose original implementation Imp runs; null once a replacement was set.
			public Method Owner;
		}

		// Native methods that the platform classes have without a managed [Export] member: class name -> selectors.
		static readonly Dictionary<string, string []> builtinInstanceMethods = new Dictionary<string, string []> {
			{ "NSObject", new [] { "init" } },
			{ "UIView", new [] { "engine:willBreakConstraint:dueToMutuallyExclusiveConstraints:" } },
			{ "UIWindow", new [] { "engine:willBreakConstraint:dueToMutuallyExclusiveConstraints:" } },
			{ "UIImage", new [] { "initWithContentsOfFile:" } },
		};
		static readonly Dictionary<string, string []> builtinClassMethods = new Dictionary<string, string []> {
			{ "UIImage", new [] { "fromBundle:", "imageNamed:", "imageWithContentsOfFile:" } },
		};
		// Selectors whose implementation answers a CGSize.
		static readonly HashSet<string> sizeSelectors = new HashSet<string> { "intrinsicContentSize" };

		static readonly object gate = new object ();
		static readonly Dictionary<(Type, IntPtr, bool), Method> methods = new Dictionary<(Type, IntPtr, bool), Method> ();
		static readonly Dictionary<IntPtr, Method> methodsByHandle = new Dictionary<IntPtr, Method> ();
		// The method whose implementation method_getImplementation answered last, per original entry point.
		static readonly Dictionary<IntPtr, Method> lastRead = new Dictionary<IntPtr, Method> ();

		// Calls in progress through a replaced implementation; an original implementation runs the innermost one's builtin.
		sealed class Frame {
			public IntPtr Self;
			public IntPtr Selector;
			public Delegate Builtin;
		}
		[ThreadStatic] static List<Frame> frames;

		// The original implementations: one real entry point per signature.
		static readonly IntPtr original0 = (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr>) &Original0;
		static readonly IntPtr original1 = (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr>) &Original1;
		static readonly IntPtr original2 = (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) &Original2;
		static readonly IntPtr original3 = (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) &Original3;
		static readonly IntPtr originalSize = (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, CGSize>) &OriginalSize;

		static bool Declares (Type type, string selector, bool classSide)
		{
			var builtins = classSide ? builtinClassMethods : builtinInstanceMethods;
			if (type.Assembly == typeof (NSObject).Assembly && builtins.TryGetValue (Class.GetName (type), out var names) && Array.IndexOf (names, selector) >= 0)
				return true;
			return Dispatcher.FindDeclared (type, selector, classSide) != null;
		}

		// The method a class has or inherits for the selector; null when none.
		internal static Method Find (Type type, IntPtr sel, bool classSide)
		{
			var name = ObjCRuntime.Selector.GetName (sel);
			if (name == null)
				return null;
			for (var t = type; t != null; t = t.BaseType) {
				if (!Declares (t, name, classSide))
					continue;
				lock (gate) {
					var key = (t, sel, classSide);
					if (!methods.TryGetValue (key, out var m)) {
						m = new Method { Handle = Runtime.NewHandle (), Type = t };
						m.Imp = OriginalFor (name);
						m.Owner = m;
						methods [key] = m;
						methodsByHandle [m.Handle] = m;
					}
					return m;
				}
			}
			return null;
		}

		static IntPtr OriginalFor (string selector)
		{
			if (sizeSelectors.Contains (selector))
				return originalSize;
			int colons = 0;
			foreach (var c in selector)
				if (c == ':')
					colons++;
			switch (colons) {
			case 0: return original0;
			case 1: return original1;
			case 2: return original2;
			case 3: return original3;
			}
			throw new NotSupportedException ("Selectors with more than three arguments: " + selector);
		}

		static bool IsOriginal (IntPtr imp)
		{
			return imp == original0 || imp == original1 || imp == original2 || imp == original3 || imp == originalSize;
		}

		internal static Method OriginalOwner (Method m)
		{
			lock (gate)
				return m.Owner;
		}

		// The entry points of the native shim (class_get*Method, method_get/setImplementation).
		internal static IntPtr GetInstanceMethod (IntPtr cls, IntPtr sel)
		{
			var type = Class.Lookup (cls);
			return type == null ? IntPtr.Zero : Find (type, sel, false)?.Handle ?? IntPtr.Zero;
		}

		internal static IntPtr GetClassMethod (IntPtr cls, IntPtr sel)
		{
			var type = Class.Lookup (cls);
			return type == null ? IntPtr.Zero : Find (type, sel, true)?.Handle ?? IntPtr.Zero;
		}

		internal static IntPtr GetImplementation (IntPtr method)
		{
			lock (gate) {
				if (!methodsByHandle.TryGetValue (method, out var m))
					return IntPtr.Zero;
				if (m.Owner != null)
					lastRead [m.Imp] = m.Owner;
				return m.Imp;
			}
		}

		internal static IntPtr SetImplementation (IntPtr method, IntPtr imp)
		{
			lock (gate) {
				if (!methodsByHandle.TryGetValue (method, out var m))
					return IntPtr.Zero;
				var old = m.Imp;
				m.Imp = imp;
				// An original entry point is shared by all methods of one signature; the one it stands for
				// is the method whose implementation was last read through it.
				m.Owner = IsOriginal (imp) ? (lastRead.TryGetValue (imp, out var owner) ? owner : m) : null;
				return old;
			}
		}

		// A replaced implementation for (receiver's class, selector); Zero when the platform's own runs.
		static IntPtr Replacement (INativeObject self, string selector)
		{
			var cls = self as Class;
			var type = cls != null ? cls.Type : self.GetType ();
			var m = Find (type, ObjCRuntime.Selector.GetHandle (selector), cls != null);
			if (m == null)
				return IntPtr.Zero;
			lock (gate)
				return m.Owner == null ? m.Imp : IntPtr.Zero;
		}

		// Runs the builtin, or the replaced implementation for (receiver's class, selector), whose original runs the builtin.
		static T Call<T> (INativeObject self, string selector, Func<T> builtin, Func<IntPtr, IntPtr, T> callImp)
		{
			var imp = Replacement (self, selector);
			if (imp == IntPtr.Zero)
				return builtin ();
			var sel = ObjCRuntime.Selector.GetHandle (selector);
			(frames ??= new List<Frame> ()).Add (new Frame { Self = self.Handle, Selector = sel, Builtin = builtin });
			try {
				return callImp (imp, sel);
			} finally {
				frames.RemoveAt (frames.Count - 1);
				ThrowPending ();
			}
		}

		internal static void Call0 (NSObject self, string selector, Action builtin)
		{
			Call0IntPtr (self, selector, () => {
				builtin ();
				return IntPtr.Zero;
			});
		}

		internal static IntPtr Call0IntPtr (NSObject self, string selector, Func<IntPtr> builtin)
		{
			return Call (self, selector, builtin, (imp, sel) => ((delegate* unmanaged<IntPtr, IntPtr, IntPtr>) imp) (self.Handle, sel));
		}

		internal static CGSize Call0CGSize (NSObject self, string selector, Func<CGSize> builtin)
		{
			return Call (self, selector, builtin, (imp, sel) => ((delegate* unmanaged<IntPtr, IntPtr, CGSize>) imp) (self.Handle, sel));
		}

		internal static IntPtr Call1 (INativeObject self, string selector, IntPtr arg1, Func<IntPtr> builtin)
		{
			return Call (self, selector, builtin, (imp, sel) => ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr>) imp) (self.Handle, sel, arg1));
		}

		// Calls a replaced implementation for a message sent through ObjCRuntime.Messaging.
		internal static object CallImplementation (IntPtr imp, IntPtr self, IntPtr sel, object [] args, Type returnType)
		{
			var a = new IntPtr [args.Length];
			for (int i = 0; i < args.Length; i++)
				a [i] = args [i] switch {
					IntPtr p => p,
					nint n => new IntPtr ((long) n),
					int n => new IntPtr (n),
					bool b => new IntPtr (b ? 1 : 0),
					_ => throw new NotSupportedException ("A replaced implementation can't take a " + args [i].GetType ()),
				};
			try {
				if (returnType == typeof (CGSize) && a.Length == 0)
					return ((delegate* unmanaged<IntPtr, IntPtr, CGSize>) imp) (self, sel);
				switch (a.Length) {
				case 0: return ((delegate* unmanaged<IntPtr, IntPtr, IntPtr>) imp) (self, sel);
				case 1: return ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr>) imp) (self, sel, a [0]);
				case 2: return ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) imp) (self, sel, a [0], a [1]);
				case 3: return ((delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) imp) (self, sel, a [0], a [1], a [2]);
				}
			} finally {
				ThrowPending ();
			}
			throw new NotSupportedException ("Replaced implementations with more than three arguments");
		}

		// An original implementation runs the builtin of the call in progress for (self, selector);
		// called from elsewhere, it sends the message to the [Export] member.
		static object RunOriginal (IntPtr self, IntPtr sel, object [] args, Type returnType)
		{
			if (frames != null) {
				for (int i = frames.Count - 1; i >= 0; i--) {
					var f = frames [i];
					if (f.Self != self || f.Selector != sel)
						continue;
					switch (f.Builtin) {
					case Func<IntPtr> func:
						return func ();
					case Func<CGSize> size:
						return size ();
					}
				}
			}
			var classType = Class.Lookup (self);
			var type = classType ?? Runtime.GetObjectType (self);
			var m = type == null ? null : Find (type, sel, classType != null);
			var start = m == null ? type : (OriginalOwner (m) ?? m).Type;
			return Dispatcher.Convert (Dispatcher.Invoke (start, self, ObjCRuntime.Selector.GetName (sel), classType != null, args, returnType), returnType);
		}

		// An exception can't leave an unmanaged entry point: it is kept and thrown again when the call comes back.
		[ThreadStatic] static ExceptionDispatchInfo pendingError;

		static T Guard<T> (Func<T> run)
		{
			try {
				return run ();
			} catch (Exception e) {
				pendingError = ExceptionDispatchInfo.Capture (e);
				return default (T);
			}
		}

		static void ThrowPending ()
		{
			var error = pendingError;
			pendingError = null;
			error?.Throw ();
		}

		[UnmanagedCallersOnly]
		static IntPtr Original0 (IntPtr self, IntPtr sel) => Guard (() => (IntPtr) RunOriginal (self, sel, new object [0], typeof (IntPtr)));

		[UnmanagedCallersOnly]
		static IntPtr Original1 (IntPtr self, IntPtr sel, IntPtr a1) => Guard (() => (IntPtr) RunOriginal (self, sel, new object [] { a1 }, typeof (IntPtr)));

		[UnmanagedCallersOnly]
		static IntPtr Original2 (IntPtr self, IntPtr sel, IntPtr a1, IntPtr a2) => Guard (() => (IntPtr) RunOriginal (self, sel, new object [] { a1, a2 }, typeof (IntPtr)));

		[UnmanagedCallersOnly]
		static IntPtr Original3 (IntPtr self, IntPtr sel, IntPtr a1, IntPtr a2, IntPtr a3) => Guard (() => (IntPtr) RunOriginal (self, sel, new object [] { a1, a2, a3 }, typeof (IntPtr)));

		[UnmanagedCallersOnly]
		static CGSize OriginalSize (IntPtr self, IntPtr sel) => Guard (() => (CGSize) RunOriginal (self, sel, new object [0], typeof (CGSize)));
	}
}
