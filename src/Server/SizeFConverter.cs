/*
 * Converts a SizeF to designer text and parses it back with the string helper ToDesignerSize.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.ComponentModel;

using Foundation;

namespace MonoTouch.Design.Server
{
    public class SizeFConverter : BaseUIKitTypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The value must be a string; any other type fails this cast with
            // InvalidCastException.
            return ((string)value).ToDesignerSize();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return ((SizeF)value).ToDesignerString();
        }
    }
}
