// Stand-in for the iOS SDK: Selector, an interned native selector handle.
using System;
using System.Collections.Generic;

namespace ObjCRuntime {
	public partial class Selector : INativeObject {
		static readonly object gate = new object ();
		static readonly Dictionary<string, IntPtr> handlesByName = new Dictionary<string, IntPtr> ();
		static readonly Dictionary<IntPtr, string> namesByHandle = new Dictionary<IntPtr, string> ();

		readonly IntPtr handle;

		public Selector (string name)
		{
			handle = GetHandle (name);
		}

		public IntPtr Handle => handle;

		public string Name => GetName (handle);

		public static IntPtr GetHandle (string name)
		{
			lock (gate) {
				if (!handlesByName.TryGetValue (name, out var h)) {
					h = Runtime.NewHandle ();
					handlesByName [name] = h;
					namesByHandle [h] = name;
				}
				return h;
			}
		}

		internal static string GetName (IntPtr handle)
		{
			lock (gate)
				return namesByHandle.TryGetValue (handle, out var name) ? name : null;
		}
	}
}
