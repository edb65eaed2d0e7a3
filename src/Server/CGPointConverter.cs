/*
 * Writes a CGPoint as designer text by way of its PointF form; reading from text is not supported
 * and always throws NotSupportedException.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using CoreGraphics;

namespace MonoTouch.Design.Server
{
    public class CGPointConverter : BaseUIKitTypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            throw new NotSupportedException();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A value that is not a boxed CGPoint fails this unboxing cast.
            return ((CGPoint)value).ToPointF().ToDesignerString();
        }
    }
}
