/*
 * Serves substitute images in place of UIKit image loads. The static constructor swizzles four
 * UIImage loading selectors onto SwizzledImageLoader. That loader asks the instance chosen by
 * SetCurrent for an image by name and falls back to the original implementation when the manager
 * has none. Images are added by RegisterResource (drawn placeholders), RegisterAssembly (prefixed
 * manifest resources) or SetImage. SetImage also fills a reverse map that TryGetName reads.
 * DrawPlaceholder and DrawWKInterfaceGroupPlaceholder render images in scale-1 bitmap contexts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text;

using ObjCRuntime;
using Foundation;
using UIKit;
using CoreGraphics;

namespace MonoTouch.Design.Server
{
	public class ImageResourceManager
	{
		const string ASM_RESOURCE_PREFIX = "__monotouch_content_";

		/// <summary>
		/// Drawn once at 150 by 150 in the static constructor; it is null if DrawPlaceholder found
		/// no graphics context.
		/// </summary>
		internal static UIImage defaultPlaceholder;

		/// <summary>
		/// Only SetImage writes both maps, so placeholders added by RegisterResource have no entry
		/// for TryGetName.
		/// </summary>
		Dictionary<string, UIImage> imageResources = new Dictionary<string, UIImage>();
		Dictionary<UIImage, string> reverseImageResources = new Dictionary<UIImage, string>();
		
		/// <summary>
		/// Read by every swizzled load; it stays null until SetCurrent runs, and the swizzled
		/// loader then throws on any named load.
		/// </summary>
		static ImageResourceManager current;
		
		static ReplacementMethod1 originalFromBundleIMP;
		static ReplacementMethod1 originalImageNamedIMP;
		static ReplacementMethod1 originalWithContentsOfFileIMP;
		static ReplacementMethod1 originalInitWithContentsOfFileIMP;
		
		/// <summary>
		/// The swizzles are installed process-wide the first time the type is used, before any
		/// instance exists.
		/// </summary>
		static ImageResourceManager ()
		{
			defaultPlaceholder = DrawPlaceholder ((CGSize) new SizeF (150, 150));
			
			var imageClass = new Class ("UIImage");

			imageClass.SwizzleClassMethod (Selector.GetHandle ("fromBundle:"), SwizzledImageLoader);
			imageClass.SwizzleClassMethod (Selector.GetHandle ("imageNamed:"), SwizzledImageLoader);
			imageClass.SwizzleClassMethod (Selector.GetHandle ("imageWithContentsOfFile:"), SwizzledImageLoader);
			imageClass.SwizzleInstanceMethod (Selector.GetHandle ("initWithContentsOfFile:"), SwizzledImageLoader);
		}

		public ImageResourceManager ()
		{
		}

		public bool DuplicateImages { get; set; }
		
		/// <summary>
		/// The name argument is an NSString handle whose text is looked up through current. For
		/// example, imageNamed: with "icon" returns the registered "icon" or "icon.png" image, if
		/// either exists.
		/// </summary>
		static IntPtr SwizzledImageLoader (IMP1 original, IntPtr id, IntPtr sel, IntPtr name)
		{
			UIImage replacementImage = null;
		
			// A zero name pointer skips the lookup and goes straight to the original
			// implementation.
			if (name != IntPtr.Zero) {
				var stringObject = (NSObject)Runtime.GetNSObject (name);
				replacementImage = current.GetImage (stringObject.ToString ());
			}
			
			// The handle of the manager's own image is returned, so the manager keeps that image
			// alive. An init hands its caller an owned object, so the image is retained for it.
			if (replacementImage != null && sel == Selector.GetHandle ("initWithContentsOfFile:"))
				replacementImage.DangerousRetain ();
			return replacementImage != null ? replacementImage.Handle : original (id, sel, name);
		}

		public void SetCurrent ()
		{
			current = this;
		}

		public void RegisterResource (string name, SizeF size)
		{
			// The first registration of a name wins; later sizes for the same name are ignored.
			if (!imageResources.ContainsKey (name)) {
				imageResources.Add (name, DrawPlaceholder ((CGSize) size));
			}
		}
		
		public void RegisterAssembly (Assembly asm)
		{
			foreach (var name in asm.GetManifestResourceNames ()) {
				if (!name.StartsWith (ASM_RESOURCE_PREFIX))
					continue;

				// For example, "__monotouch_content_Images_fbg.png" becomes "Images/bg.png". An
				// unknown escape throws here, outside the try, and ends the loop.
				string storyboardName = UnescapeMangledResource (name.Substring (ASM_RESOURCE_PREFIX.Length));
				
				using (var s = asm.GetManifestResourceStream (name)) {
					var img = s.ToImage ();

					// Failures to store an image are logged and the loop moves on to the next
					// resource.
					try {
						if (img != null)
							SetImage (storyboardName, img);
						else
							LoggingService.LogError ("Could not register resource '{0}' because no image exists for storyboardName '{1}' and stream '{2}'", name, storyboardName, s);
					}
					catch {
						LoggingService.LogError ("Could not register resource '{0}' with storyboardName '{1}' and stream '{2}' and image '{3}'", name, storyboardName, s, img);
					}
				}
			}
		}

		public UIImage GetImage (string name)
		{
			UIImage image;
			
			// The ".png" retry lets "logo" find an image registered as "logo.png".
			if (!imageResources.TryGetValue (name, out image))
				imageResources.TryGetValue (name + ".png", out image);

			// With DuplicateImages set, each caller gets a fresh UIImage that shares the stored
			// CGImage, not the stored instance itself.
			return image != null && DuplicateImages ? new UIImage (image.CGImage) : image;
		}

		public void SetImage (string name, UIImage value)
		{
			// Re-setting a name overwrites the forward entry but leaves the old image's reverse
			// entry in place.
			imageResources[name] = value;
			reverseImageResources[value] = name;
		}

		public bool TryGetName (UIImage image, out string name)
		{
			return reverseImageResources.TryGetValue (image, out name);
		}
		
		static string UnescapeMangledResource (string mangled)
		{
			var builder = new StringBuilder (mangled.Length);
			
			for (int i = 0; i < mangled.Length; i++) {
				char ch = mangled[i];

				if (ch == '_') {
					// An underscore consumes the next character as its escape, so a trailing
					// underscore indexes past the end and throws.
					i++;
					char escaped = mangled[i];
					
					switch (escaped) {
					case '_': builder.Append ('_'); break;
					case 'f': builder.Append ('/'); break;
					case 'b': builder.Append ('\\'); break;
					default:
						throw new Exception ("Unknown resource escape char '" + escaped + "'");
					}
				} else {
					builder.Append (ch);
				}
			}

			return builder.ToString ();
		}


		public static UIImage DrawPlaceholder (CGSize size)
		{
			// The context is opaque at scale 1, so pixel sizes equal the requested point sizes.
			UIGraphics.BeginImageContextWithOptions (size, true, 1);

			try {
				CGContext g = UIGraphics.GetCurrentContext ();
				
				// Returning here still runs the finally block, so the context is ended and the
				// result is null.
				if (g == null)
					return null;

				PlaceholderView.DrawPlaceholderBackground (g, new CGRect (CGPoint.Empty, size), false);
				
				var iconSize = size;
				
				// The icon area is limited to a 2:1 ratio. For 300 by 100 it becomes 200 by 100,
				// and extraX = 50 centres it horizontally.
				if (iconSize.Height > 2 * iconSize.Width) {
					iconSize.Height = 2 * iconSize.Width;
				} else if (iconSize.Width > 2 * iconSize.Height) {
					iconSize.Width = 2 * iconSize.Height;
				}
	
				var extraX = (nfloat) Math.Abs ((double) (size.Width - iconSize.Width)) / 2;
	
				// draw mountains
				var p = new CGPath ();
				p.AddLines (new[] { new CGPoint (2 + extraX,                     iconSize.Height - 2), 
				                    new CGPoint (iconSize.Width / 4 + extraX,     iconSize.Height / 4),
				                    new CGPoint (2 * iconSize.Width / 4 + extraX, 3 * iconSize.Height / 4),
				                    new CGPoint (3 * iconSize.Width / 4 + extraX, 2 * iconSize.Height / 4),
				                    new CGPoint (iconSize.Width - 4 + extraX,     iconSize.Height - 2)
				                   });
				p.CloseSubpath ();
				
				var gradient = new CGGradient (CGColorSpace.CreateDeviceRGB (), new[] {
					SharedStyles.ImageViewPlaceholderMountainGradientStart.ToCGColor (),
					SharedStyles.ImageViewPlaceholderMountainGradientEnd.ToCGColor (),
				});
				
				// Saving and restoring the state keeps the clip from limiting the stroke and sun
				// drawn afterwards.
				g.SaveState ();
				g.AddPath (p);
				g.Clip ();
				g.DrawLinearGradient (gradient, new CGPoint (0, iconSize.Height - 2), new CGPoint (0, iconSize.Height / 4), CGGradientDrawingOptions.DrawsAfterEndLocation | CGGradientDrawingOptions.DrawsBeforeStartLocation);
				g.RestoreState ();
				
				g.AddPath (p);
				g.SetStrokeColor (SharedStyles.ImageViewPlaceholderMountainStroke.ToCGColor ());
				g.SetLineWidth (0.2f);
				g.StrokePath ();
				
				// draw sun
				var d = (nfloat) Math.Max ((double) (iconSize.Width / 8), (double) (iconSize.Height / 8));
				g.AddEllipseInRect (new CGRect (6 * iconSize.Width / 8 + extraX, iconSize.Height / 8, d, d));
				g.SetFillColor (SharedStyles.ImageViewPlaceholderSunColor.ToCGColor ());
				g.FillPath ();
				
				return UIGraphics.GetImageFromCurrentImageContext ();
			} finally {
				UIGraphics.EndImageContext ();
			}
		}

		public static UIImage DrawWKInterfaceGroupPlaceholder (CGSize size, string label = "Group")
		{
			// The context is not opaque, so the area outside the dashed rectangle stays
			// transparent.
			UIGraphics.BeginImageContextWithOptions (size, false, 1);
			
			try {
				float width = 5;
				var roundedSize = NativeExtensions.RoundToMultiples (size, width);
				// The rounded rectangle is centred by offsetting it by half the difference from
				// the full size on each axis.
				var rect = new CGRect ((size.Width - roundedSize.Width) / 2, (size.Height - roundedSize.Height) / 2, roundedSize.Width, roundedSize.Height);
				var center = rect.Center ();
				var strokeColor = new UIColor (1, 1, 1, 0.67f);

				strokeColor.SetStroke ();
				UIColor.Clear.SetFill ();

				var path = UIBezierPath.FromRect (rect);
				path.LineWidth = 3;
				// The dash pattern is 10 on and 10 off, starting 5 points into the pattern.
				path.SetLineDash (new nfloat [] { 10, 10 }, width);
				path.Fill ();
				path.Stroke ();
				
				var str = new NSString (label);
				// The label is measured within the image size, so its origin puts its centre on
				// the rectangle's centre.
				var stringSize = str.GetStringSize (UIFont.PreferredBody, size);
				
				str.DrawString (new CGPoint (
					center.X - stringSize.Width / 2, 
					center.Y - stringSize.Height / 2), 
					new UIStringAttributes { Font = UIFont.PreferredBody, ForegroundColor = strokeColor });
				
				return UIGraphics.GetImageFromCurrentImageContext ();	
			} finally {
				UIGraphics.EndImageContext ();
			}
		}
	}
}
