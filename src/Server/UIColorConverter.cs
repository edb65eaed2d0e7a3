/*
 * Converts a UIColor to and from designer text: either a system color name or a hex string.
 * Writing uses the RGBA components when the color exposes them and otherwise asks for its system
 * color name. Reading tries a system color name first, then hex, and falls back to black for empty
 * or unparseable input. A null color is written as black.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using UIKit;

namespace MonoTouch.Design.Server
{
    public class UIColorConverter : BaseUIKitTypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return StringToColor(value as string);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return ColorToString(value as UIColor);
        }

        public static string ColorToString(UIColor color, bool forceAlpha = false)
        {
            if (color == null)
                return ColorToString(DefaultColor);
            else if (color.CanGetRGBA())
            {
                nfloat r, g, b, a;
                color.GetRGBA (out r, out g, out b, out a);
                // Each 0 to 1 component is scaled by 255 and truncated, so 0.5 becomes 127, not
                // 128.
                byte ri = (byte)(255 * r);
                byte gi = (byte)(255 * g);
                byte bi = (byte)(255 * b);
                byte ai = (byte)(255 * a);
                // Packs alpha, red, green and blue from the high byte to the low byte; opaque red
                // gives 0xFFFF0000.
                int i = (ai << 24)
                    | (ri << 16)
                    | (gi << 8)
                    | (bi << 0);
                // A colour that is not opaque keeps its alpha byte, so transparent red is written
                // as "#00ff0000". An opaque colour's value is negative, so "x6" writes all eight digits.
                if (ai < 255 || forceAlpha)
                    return "#" + i.ToString("x8");
                else
                    return "#" + i.ToString("x6");
            }
            // Reached only for colors whose RGBA components cannot be read.
            return color.GetSystemColorName();
        }

        public static UIColor StringToColor(string scolor)
        {
            if (String.IsNullOrEmpty(scolor))
                return DefaultColor;
            // A system color name is checked before the leading # is stripped, so a matching name
            // wins over hex.
            var systemColor = scolor.GetSystemColor();
            if (systemColor != null)
                return systemColor;
            
            if (scolor.StartsWith("#"))
                scolor = scolor.Substring(1);

            uint i;
            // Text that is not hex, such as "#12345g", gives the default black.
            if (!UInt32.TryParse(scolor, System.Globalization.NumberStyles.HexNumber, null, out i))
                return DefaultColor;

            // Six digits mean opaque, so "ff0000" becomes 0xFFFF0000; eight digits carry alpha in
            // the first pair, and any other length keeps the parsed top byte, so "f00" is
            // 0x00000F00 with alpha 0.
            if (scolor.Length == 6) // no alpha in source
                i |= (0xFFu << 24);

            var r = ((i >> 16) & 0xFF) / 255f;
            var g = ((i >> 8) & 0xFF) / 255f;
            var b = ((i >> 0) & 0xFF) / 255f;
            var a = ((i >> 24) & 0xFF) / 255f;

            return UIColor.FromRGBA(r, g, b, a);
        }

        /// <summary>
        /// Used for null, empty and unparseable input, and when writing a null color.
        /// </summary>
        static readonly UIColor DefaultColor = UIColor.Black;
    }
}
