// Stand-in for the iOS SDK: INativeObject, anything that has a native handle.
using System;

namespace ObjCRuntime {
	public partial interface INativeObject {
		IntPtr Handle { get; }
	}
}
