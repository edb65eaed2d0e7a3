/*
 * Picks a UI mode from the VIEW_AS environment variable, then starts UIKit with the class
 * registered as AppDelegate.
 */
using System;
using UIKit;
using ObjCRuntime;
using CoreFoundation;
using Foundation;

namespace MonoTouch.Design.Server
{
	public static class Application
	{
		static void Main (string[] args)
		{
			ViewAs viewAs;
			// Parsing ignores case; when the variable is missing or unrecognized, viewAs keeps the
			// enum's default value.
			Enum.TryParse (Environment.GetEnvironmentVariable ("VIEW_AS"), true, out viewAs);
			switch (viewAs) {
			case ViewAs.Legacy:
				NativeExtensions.ApplicationUsesLegacyUI = true;
				break;
			case ViewAs.iOS8:
				Dlfcn.dlopen ("/System/Library/PrivateFrameworks/CarouselUIServices.framework/CarouselUIServices", 0);
				break;
			}
			UIApplication.Main (args, null, "AppDelegate");
		}
	}
}
