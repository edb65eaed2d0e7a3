/*
 * Converts a RectangleF to and from the text "x, y, width, height", each number in designer format
 * and in the same order both ways.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.ComponentModel;
using Foundation;

namespace MonoTouch.Design.Server
{
    public class RectangleConverter : BaseUIKitTypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var rect = (RectangleF)value;
            return String.Format("{0}, {1}, {2}, {3}", 
                rect.X.ToDesignerString(), 
                rect.Y.ToDesignerString(),
                rect.Width.ToDesignerString(),
                rect.Height.ToDesignerString());
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The split needs a comma followed by a space, so "1,2,3,4" yields one part and any
            // count other than four gives an empty rectangle instead of an error; a null value
            // throws NullReferenceException.
            var vals = value.ToString().Split(new [] {", "}, StringSplitOptions.RemoveEmptyEntries);
            if (vals == null || vals.Length != 4)
                return default(RectangleF);
            return new RectangleF(vals[0].ToDesignerFloat(), vals[1].ToDesignerFloat(),
                                  vals[2].ToDesignerFloat(), vals[3].ToDesignerFloat());
        }
    }
}
