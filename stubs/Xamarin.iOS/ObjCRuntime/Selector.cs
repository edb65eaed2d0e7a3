// Stand-in for the iOS SDK: Selector, an interned native selector handle.
using System;

namespace ObjCRuntime {
	public partial class Selector : INativeObject {
		static readonly HandleTable<string> handles = new HandleTable<string> ();

		readonly IntPtr handle;

		public Selector (string name)
		{
			handle = GetHandle (name);
		}

		public IntPtr Handle => handle;

		public string Name => GetName (handle);

		public static IntPtr GetHandle (string name) => handles.GetHandle (name);

		internal static string GetName (IntPtr handle) => handles.Lookup (handle);
	}
}
