// Stand-in for the watch's view generator (SPGenerateViewHierarchyFromPlist): builds UIKit views from an interface plist and stacks them on a 38 mm screen.
using System;
using System.Globalization;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace UIKit {
	// The cell a table row's group sits in; src/ finds it by its class name.
	[Register ("PUICTableViewCell")]
	class PUICTableViewCell : UIView {
	}

	static class WatchViewHierarchy {
		const float ScreenWidth = 136, ScreenHeight = 170, StatusBarHeight = 19, DefaultSpacing = 4, ButtonHeight = 38, DefaultFontSize = 16;

		// plist: { controllers = { id = controller plist }, root = id }; the answer maps NSValue (item plist) to its view,
		// plus ROOT_CONTROLLER, ROOT_VIEW (a scroll view holding the controller's items) and STATUS_BAR.
		internal static IntPtr Generate (IntPtr plist, IntPtr fileName, IntPtr unknown1, IntPtr rootControllerId, IntPtr unknown2, long deviceVariant)
		{
			var controllers = (NSDictionary) Runtime.GetNSObject<NSDictionary> (plist) ["controllers"];
			var controller = (NSDictionary) controllers [Runtime.GetNSObject (rootControllerId)];
			var result = new NSMutableDictionary ();
			var scroll = new UIScrollView (new CGRect (0, 0, ScreenWidth, ScreenHeight));
			var content = Stack (Items (controller), Number (controller, "spacing"), scroll, ScreenWidth, ScreenHeight, true, false, result);
			scroll.ContentSize = new CGSize (ScreenWidth, content.Height);
			result ["ROOT_CONTROLLER"] = new UIViewController { View = scroll };
			result ["ROOT_VIEW"] = scroll;
			result ["STATUS_BAR"] = new UIView (new CGRect (0, 0, ScreenWidth, StatusBarHeight));
			return result.Handle;
		}

		// Lays the views of the item plists out in `container`, one after the other (each in a table cell if `cells`),
		// and answers the size they take.
		static CGSize Stack (NSObject [] items, double? spacing, UIView container, double width, double height, bool vertical, bool cells, NSMutableDictionary result)
		{
			double along = 0, across = 0;
			foreach (var item in items) {
				var view = Build ((NSDictionary) item, width, height, result);
				var size = view.Frame.Size;
				if (cells) {
					var cell = new PUICTableViewCell { Frame = view.Frame };
					cell.AddSubview (view);
					view = cell;
				}
				if (item != items [0])
					along += spacing ?? DefaultSpacing;
				var free = vertical ? width - size.Width : height - size.Height;
				var align = Text (item, vertical ? "alignment" : "verticalAlignment");
				var offset = align == "center" ? free / 2 : align == "right" || align == "bottom" ? free : 0;
				view.Frame = vertical ? new CGRect ((nfloat) offset, (nfloat) along, size.Width, size.Height) : new CGRect ((nfloat) along, (nfloat) offset, size.Width, size.Height);
				container.AddSubview (view);
				along += vertical ? size.Height : size.Width;
				across = Math.Max (across, vertical ? size.Width : size.Height);
			}
			return vertical ? new CGSize ((nfloat) across, (nfloat) along) : new CGSize ((nfloat) along, (nfloat) across);
		}

		// The view of one item plist, sized in a container of width x height; a width or height up to 1 is a share of it.
		static UIView Build (NSDictionary item, double width, double height, NSMutableDictionary result)
		{
			var type = Text (item, "type");
			var color = item ["color"] as UIColor;
			var w = Number (item, "width");
			var h = Number (item, "height");
			w = w <= 1 ? w * width : w;
			h = h <= 1 ? h * height : h;
			UIView view;
			CGSize content;
			switch (type) {
			case "label":
			case "date":
			case "timer":
				var font = UIFont.SystemFontOfSize ((nfloat) (Number (item, "fontSize") ?? DefaultFontSize));
				var text = Text (item, "text") ?? "";
				view = new UILabel { Text = text, Font = font, TextColor = color ?? UIColor.White };
				content = new NSString (text).StringSize (font, new CGSize ((nfloat) (w ?? width), (nfloat) (h ?? height)));
				break;
			case "group":
			case "image":
				var image = item ["image"] as UIImage;
				view = new UIImageView { Image = image, BackgroundColor = color };
				content = Stack (Items (item), Number (item, "spacing"), view, w ?? width, h ?? height, Text (item, "layout") == "vertical", false, result);
				if (image != null)
					content = image.Size;
				break;
			case "button":
				view = new UIButton { BackgroundColor = color ?? UIColor.DarkGray };
				var group = item ["content"];
				content = group == null ? new CGSize ((nfloat) width, ButtonHeight) : Stack (new [] { group }, null, view, w ?? width, h ?? height, true, false, result);
				break;
			case "table":
				view = new UIView ();
				var rows = item ["rows"] is NSDictionary table ? table.entries.ConvertAll (row => row.Value).ToArray () : new NSObject [0];
				content = Stack (rows, null, view, w ?? width, h ?? height, true, true, result);
				break;
			default:
				view = new UIView { BackgroundColor = color ?? UIColor.LightGray };
				content = new CGSize ((nfloat) width, 1);
				break;
			}
			view.Frame = new CGRect (0, 0, (nfloat) (w ?? content.Width), (nfloat) (h ?? content.Height));
			result [NSValue.FromNonretainedObject (item)] = view;
			return view;
		}

		static NSObject [] Items (NSDictionary plist)
		{
			return (plist ["items"] as NSArray)?.items.ToArray () ?? new NSObject [0];
		}

		static double? Number (NSObject plist, string key)
		{
			return ((NSDictionary) plist) [key] is NSNumber n ? Convert.ToDouble (n.Value, CultureInfo.InvariantCulture) : null;
		}

		static string Text (NSObject plist, string key)
		{
			return ((NSDictionary) plist) [key]?.ToString ();
		}
	}
}
