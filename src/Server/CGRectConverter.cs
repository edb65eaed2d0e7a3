/*
 * Writes a CGRect as designer text by way of its RectangleF form; reading from text is not
 * supported and always throws NotSupportedException.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using CoreGraphics;

namespace MonoTouch.Design.Server
{
    public class CGRectConverter : BaseUIKitTypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            throw new NotSupportedException();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A value that is not a boxed CGRect fails this unboxing cast.
            return ((CGRect)value).ToRectangleF().ToDesignerString();
        }
    }
}
