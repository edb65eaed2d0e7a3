/*
 * Writes a CGSize as designer text by way of its SizeF form; reading from text is not supported
 * and always throws NotSupportedException.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using CoreGraphics;

namespace MonoTouch.Design.Server
{
    public class CGSizeConverter : BaseUIKitTypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            throw new NotSupportedException();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A value that is not a boxed CGSize fails this unboxing cast.
            return ((CGSize)value).ToSizeF().ToDesignerString();
        }
    }
}
