/*
 * Builds a view hierarchy dictionary from an interface plist through a native framework function.
 * FromPlist takes the root controller entry from the plist and derives an interface file name from
 * the controller type. It passes both, with the plist's own handle, to the native call and wraps
 * the pointer that comes back as an NSDictionary.
 */
using Foundation;
using ObjCRuntime;
using System;
using System.Runtime.InteropServices;

namespace MonoTouch.Design
{
    public class SPViewHierarchy
    {
        public static readonly NSString RootKey = new NSString("root");
        public static readonly NSString RootViewKey = new NSString("ROOT_VIEW");
        public static readonly NSString RootControllerKey = new NSString("ROOT_CONTROLLER");
        public static readonly NSString StatusBarKey = new NSString("STATUS_BAR");

        /// <summary>
        /// FromPlist passes only the plist, the file name and the root controller id; the remaining
        /// parameters keep their zero defaults.
        /// </summary>
        [DllImport(NativeExtensions.SockPuppetGizmoFramework, EntryPoint = "SPGenerateViewHierarchyFromPlist")]
        extern static IntPtr SPGenerateViewHierarchyFromPlist_Xcode7(IntPtr plist, IntPtr plistFileName, IntPtr unknown1 = default(IntPtr), IntPtr rootViewControllerId = default(IntPtr), IntPtr unknown2 = default(IntPtr), long deviceVariant = 0);

        public static NSDictionary FromPlist(NSDictionary plist, WKControllerType controllerType)
        {
            NSObject rootViewController;
            // A plist without the root entry is rejected before the native call is made.
            if (!plist.TryGetValue(SPViewHierarchy.RootKey, out rootViewController))
                throw new ArgumentException("plist expected to contain 'root' key");
            
            // Default gives "Interface.plist"; any other member's name is lowercased and appended
            // after a dash, so a member named Xyz gives "Interface-xyz.plist".
            var variant = "";
            if (controllerType != WKControllerType.Default)
                variant = "-"+controllerType.ToString().ToLowerInvariant();

            var plistFileName = new NSString(String.Format("Interface{0}.plist", variant));
            // The root entry's native handle is passed as the root view controller id.
            var result = SPGenerateViewHierarchyFromPlist_Xcode7(plist.Handle, plistFileName.Handle, rootViewControllerId: rootViewController.Handle);
            return Runtime.GetNSObject<NSDictionary>(result);
        }
    }
}
