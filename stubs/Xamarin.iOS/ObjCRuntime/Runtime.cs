// Stand-in for the iOS SDK: the object table behind native handles (handle <-> managed instance).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Foundation;

namespace ObjCRuntime {
	public static partial class Runtime {
		static readonly object gate = new object ();
		static long lastHandle = 0x10000;
		// Handle -> managed instance.
		static readonly Dictionary<IntPtr, NSObject> objects = new Dictionary<IntPtr, NSObject> ();
		// Handles made by "alloc" that have no managed instance yet, with the type they were allocated as.
		static readonly Dictionary<IntPtr, Type> allocated = new Dictionary<IntPtr, Type> ();

		// Handles of objects, classes, selectors and methods come from one counter, so they never collide.
		internal static IntPtr NewHandle ()
		{
			return new IntPtr (Interlocked.Add (ref lastHandle, 16));
		}

		internal static IntPtr Alloc (Type type)
		{
			var handle = NewHandle ();
			lock (gate)
				allocated [handle] = type;
			return handle;
		}

		internal static void Register (NSObject obj, IntPtr handle)
		{
			lock (gate) {
				objects [handle] = obj;
				allocated.Remove (handle);
			}
		}

		internal static void Unregister (IntPtr handle)
		{
			lock (gate)
				objects.Remove (handle);
		}

		// The type an object handle belongs to, also when "alloc" made it and no instance exists yet.
		internal static Type GetObjectType (IntPtr handle)
		{
			lock (gate) {
				if (objects.TryGetValue (handle, out var obj))
					return obj.GetType ();
				if (allocated.TryGetValue (handle, out var type))
					return type;
			}
			return null;
		}

		public static NSObject GetNSObject (IntPtr ptr)
		{
			if (ptr == IntPtr.Zero)
				return null;
			Type type;
			lock (gate) {
				if (objects.TryGetValue (ptr, out var obj))
					return obj;
				if (!allocated.TryGetValue (ptr, out type))
					return null;
			}
			// An allocated handle gets its managed instance through the type's handle constructor.
			return (NSObject) Activator.CreateInstance (type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object [] { ptr }, null);
		}

		public static T GetNSObject<T> (IntPtr ptr) where T : NSObject
		{
			return GetNSObject (ptr) as T;
		}

		// The stand-in keeps no retain counts, so taking over the caller's reference changes nothing.
		public static T GetNSObject<T> (IntPtr ptr, bool owns) where T : NSObject
		{
			return GetNSObject<T> (ptr);
		}
	}

	// Handles interned per key (a class's type, a selector's name), looked up both ways.
	sealed class HandleTable<T> {
		readonly Dictionary<T, IntPtr> handles = new Dictionary<T, IntPtr> ();
		readonly Dictionary<IntPtr, T> keys = new Dictionary<IntPtr, T> ();

		public IntPtr GetHandle (T key)
		{
			lock (handles) {
				if (!handles.TryGetValue (key, out var handle)) {
					handle = Runtime.NewHandle ();
					handles [key] = handle;
					keys [handle] = key;
				}
				return handle;
			}
		}

		// The key of a handle; null when the handle is not one of this table's.
		public T Lookup (IntPtr handle)
		{
			lock (handles)
				return keys.TryGetValue (handle, out var key) ? key : default (T);
		}
	}
}
