/*
 * Helpers that edit an NSMutableDictionary in place: one swaps a string value for an image made
 * from it, and the other adds a value only where the key is still missing.
 */
using UIKit;
using Foundation;

namespace MonoTouch.Design
{
    public static class NSDictionaryExtensions
    {
        public static void TryConvertImage(this NSMutableDictionary self, string key, System.Func<NSString, UIImage> converter)
        {
            var nskey = (NSString)key;
            UIImage converted = null;
            var presentValue = ((NSString)self[nskey]);
            if (presentValue != null)
                converted = converter(presentValue);

            // A missing key and a converter that returns null both remove the key, so the entry
            // ends up as an image or gone.
            if (converted == null)
                self.Remove(nskey);
            else
                self[nskey] = converted;
        }

        public static void TrySetValue(this NSMutableDictionary self, string key, NSObject value)
        {
            var nskey = (NSString)key;
            if (!self.ContainsKey(nskey))
                self[nskey] = value;
        }
    }
}
