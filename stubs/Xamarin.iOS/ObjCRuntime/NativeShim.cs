// Stand-in for the iOS SDK: connects the native shim (libiosshim.so) to the managed runtime, and maps the iOS library paths to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Loader;

namespace ObjCRuntime {
	internal static unsafe class NativeShim {
		const string LibraryName = "libiosshim.so";

		static IntPtr library;

		static readonly object gate = new object ();
		static readonly Dictionary<(IntPtr, IntPtr), IntPtr> associated = new Dictionary<(IntPtr, IntPtr), IntPtr> ();

#pragma warning disable CA2255 // the stand-in must hook the native libraries before src/ calls into them
		[ModuleInitializer]
#pragma warning restore CA2255
		internal static void Initialize ()
		{
			var dir = Path.GetDirectoryName (typeof (NativeShim).Assembly.Location);
			var path = Path.Combine (string.IsNullOrEmpty (dir) ? AppContext.BaseDirectory : dir, LibraryName);
			library = NativeLibrary.Load (path);

			var register = (delegate* unmanaged<byte*, IntPtr, int>) NativeLibrary.GetExport (library, "shim_register");
			void Register (string name, IntPtr fn)
			{
				var bytes = System.Text.Encoding.ASCII.GetBytes (name + "\0");
				fixed (byte* p = bytes)
					register (p, fn);
			}
			Register ("objc_setAssociatedObject", (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr, int, void>) &SetAssociatedObject);
			Register ("objc_getAssociatedObject", (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr>) &GetAssociatedObject);
			Register ("method_setImplementation", (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr>) &SetImplementation);
			Register ("method_getImplementation", (IntPtr) (delegate* unmanaged<IntPtr, IntPtr>) &GetImplementation);
			Register ("class_getClassMethod", (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr>) &GetClassMethod);
			Register ("class_getInstanceMethod", (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr>) &GetInstanceMethod);
			Register ("_UICreateScreenUIImage", (IntPtr) (delegate* unmanaged<IntPtr>) &CreateScreenImage);
			Register ("CGFontRetain", (IntPtr) (delegate* unmanaged<IntPtr, IntPtr>) &Retain);
			Register ("CGDataProviderRetain", (IntPtr) (delegate* unmanaged<IntPtr, IntPtr>) &Retain);
			Register ("asl_new", (IntPtr) (delegate* unmanaged<uint, IntPtr>) &AslNew);
			Register ("asl_set_query", (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr, uint, void>) &AslSetQuery);
			Register ("asl_search", (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr>) &AslSearch);
			Register ("asl_get", (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr>) &AslGet);
			Register ("aslresponse_next", (IntPtr) (delegate* unmanaged<IntPtr, IntPtr>) &AslResponseNext);
			Register ("aslresponse_free", (IntPtr) (delegate* unmanaged<IntPtr, void>) &AslFree);
			Register ("asl_free", (IntPtr) (delegate* unmanaged<IntPtr, void>) &AslFree);
			Register ("SPGenerateViewHierarchyFromPlist", (IntPtr) (delegate* unmanaged<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, long, IntPtr>) &GenerateViewHierarchyFromPlist);

			AssemblyLoadContext.Default.ResolvingUnmanagedDll += Resolve;
		}

		// The libraries that src/ imports from exist only on iOS; the shim stands in for all of them.
		static IntPtr Resolve (Assembly assembly, string name)
		{
			if (name == "/usr/lib/libobjc.dylib" || name == "libSystem.dylib" || name.StartsWith ("/System/Library/", StringComparison.Ordinal))
				return library;
			return IntPtr.Zero;
		}

		// An exception must not unwind through the C frames of the shim: it is reported and the call answers zero.
		static T Guard<T> (Func<T> run)
		{
			try {
				return run ();
			} catch (Exception e) {
				Console.Error.WriteLine ("Unhandled exception in a native entry point: {0}", e);
				return default (T);
			}
		}

		/// <summary>
		/// Unlike objc_setAssociatedObject, which retains or copies the value according to the
		/// policy and drops associations when the object is deallocated, this stub ignores the
		/// policy and holds only the raw pointer. It keeps the entry until a zero value is set for
		/// the same object and key.
		/// </summary>
		[UnmanagedCallersOnly]
		static void SetAssociatedObject (IntPtr obj, IntPtr key, IntPtr value, int policy)
		{
			lock (gate) {
				if (value == IntPtr.Zero)
					associated.Remove ((obj, key));
				else
					associated [(obj, key)] = value;
			}
		}

		[UnmanagedCallersOnly]
		static IntPtr GetAssociatedObject (IntPtr obj, IntPtr key)
		{
			lock (gate)
				return associated.TryGetValue ((obj, key), out var value) ? value : IntPtr.Zero;
		}

		[UnmanagedCallersOnly]
		static IntPtr SetImplementation (IntPtr method, IntPtr imp) => Guard (() => MethodTable.SetImplementation (method, imp));

		[UnmanagedCallersOnly]
		static IntPtr GetImplementation (IntPtr method) => Guard (() => MethodTable.GetImplementation (method));

		[UnmanagedCallersOnly]
		static IntPtr GetClassMethod (IntPtr cls, IntPtr sel) => Guard (() => MethodTable.GetClassMethod (cls, sel));

		[UnmanagedCallersOnly]
		static IntPtr GetInstanceMethod (IntPtr cls, IntPtr sel) => Guard (() => MethodTable.GetInstanceMethod (cls, sel));

		// There is no screen to capture.
		[UnmanagedCallersOnly]
		static IntPtr CreateScreenImage () => IntPtr.Zero;

		/// <summary>
		/// The real CGFontRetain and CGDataProviderRetain add a reference. This stub counts nothing
		/// and hands the same pointer back.
		/// </summary>
		[UnmanagedCallersOnly]
		static IntPtr Retain (IntPtr obj) => obj;

		// The system log: queries and responses are handles, and a search finds no messages.
		[UnmanagedCallersOnly]
		static IntPtr AslNew (uint type) => Runtime.NewHandle ();

		/// <summary>
		/// In the real library asl_set_query adds a condition to the query. Here every argument is
		/// ignored.
		/// </summary>
		[UnmanagedCallersOnly]
		static void AslSetQuery (IntPtr msg, IntPtr key, IntPtr value, uint op)
		{
		}

		[UnmanagedCallersOnly]
		static IntPtr AslSearch (IntPtr client, IntPtr query) => Runtime.NewHandle ();

		[UnmanagedCallersOnly]
		static IntPtr AslGet (IntPtr msg, IntPtr key) => IntPtr.Zero;

		[UnmanagedCallersOnly]
		static IntPtr AslResponseNext (IntPtr response) => IntPtr.Zero;

		[UnmanagedCallersOnly]
		static void AslFree (IntPtr obj)
		{
		}

		[UnmanagedCallersOnly]
		static IntPtr GenerateViewHierarchyFromPlist (IntPtr plist, IntPtr fileName, IntPtr unknown1, IntPtr rootControllerId, IntPtr unknown2, long deviceVariant)
		{
			return Guard (() => UIKit.WatchViewHierarchy.Generate (plist, fileName, unknown1, rootControllerId, unknown2, deviceVariant));
		}
	}
}
