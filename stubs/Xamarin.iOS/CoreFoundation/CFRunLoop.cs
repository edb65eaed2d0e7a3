// Stand-in for the iOS SDK: CoreFoundation, whose run loop here is Foundation.MainLoop; src/ only imports the namespace.
namespace CoreFoundation {
	static class CFRunLoop {
	}
}
