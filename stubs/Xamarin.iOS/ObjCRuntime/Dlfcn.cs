// Stand-in for the iOS SDK: Dlfcn, the dynamic loader; on this machine the iOS frameworks are not found.
using System;
using System.Runtime.InteropServices;
using Foundation;

namespace ObjCRuntime {
	public static partial class Dlfcn {
		public static IntPtr dlopen (string path, int mode)
		{
			return NativeLibrary.TryLoad (path, out var handle) ? handle : IntPtr.Zero;
		}

		public static IntPtr dlsym (IntPtr handle, string symbol)
		{
			if (handle == IntPtr.Zero)
				return IntPtr.Zero;
			return NativeLibrary.TryGetExport (handle, symbol, out var address) ? address : IntPtr.Zero;
		}

		// The NSString that a library's exported constant points at; null when the symbol is missing.
		public static NSString GetStringConstant (IntPtr handle, string symbol)
		{
			var address = dlsym (handle, symbol);
			if (address == IntPtr.Zero)
				return null;
			return Runtime.GetNSObject (Marshal.ReadIntPtr (address)) as NSString;
		}
	}
}
