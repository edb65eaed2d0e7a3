/*
 * Exposes UIKit's standard font sizes as static pass-through properties, each returning the
 * matching UIFont value on every read with nothing cached.
 */
using System;
using ObjCRuntime;
using UIKit;

namespace MonoTouch.Design
{
    public static class UIFonts
    {
        public static nfloat ButtonFontSize
        {
            get { return UIFont.ButtonFontSize; }
        }

        public static nfloat LabelFontSize
        {
            get { return UIFont.LabelFontSize; }
        }

        public static nfloat SmallSystemFontSize
        {
            get { return UIFont.SmallSystemFontSize; }
        }

        public static nfloat SystemFontSize
        {
            get { return UIFont.SystemFontSize; }
        }

    }
}
