/*
 * Extends ParseContext for WK objects with a map from native handles to proxied model objects and
 * an item property list. Every WKParseContext created from another one shares its parent's map, so
 * entries added anywhere in that chain are visible to all of it. Create is the path that fills the
 * map, registering the model under its plist's handle.
 */
using System;
using System.Collections.Generic;
using Foundation;
using MonoTouch.Design.Server;
using UIKit;

namespace MonoTouch.Design
{
	public class WKParseContext : ParseContext
	{
		public Dictionary<IntPtr, ProxiedUiKitObject> NativeViewMap { get; set; }

		public NSMutableDictionary ItemPlist { get; set; }

		public WKParseContext (ParseContext parent)
			: base (parent, parent.XObject)
		{
			var wkParent = parent as WKParseContext;
			// The parent's dictionary is shared by reference; a new map is started only where the
			// parent is not a WKParseContext.
			NativeViewMap = wkParent != null ? wkParent.NativeViewMap : new Dictionary<IntPtr, ProxiedUiKitObject> ();
		}

		public static WKParseContext Create (ParseContext parent, ProxiedUiKitObject model, NSMutableDictionary itemPlist = null)
		{
			var wkContext = new WKParseContext (parent) {
				ModelObject = model,
				ItemPlist = itemPlist ?? new NSMutableDictionary (),
			};
			// The key is the native handle of ItemPlist, and the indexer replaces any model
			// already stored under that handle.
			wkContext.NativeViewMap [wkContext.ItemPlist.Handle] = model;
			return wkContext;
		}

		public UIImage GetImage (NSString imageName)
		{
			return GetImage ((string)imageName);
		}
		
		public UIImage GetImage (string imageName)
		{
			// Both overloads resolve images through Controller.ImageResources.
			return Controller.ImageResources.GetImage (imageName);
		}
	}
}
