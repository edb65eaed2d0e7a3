/*
 * Converts an NSDate to and from its seconds since the Foundation reference date, written as
 * designer number text; null maps to null in both directions.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Foundation;

namespace MonoTouch.Design.Server
{
    public class NSDateConverter : BaseUIKitTypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null)
                return null;
            // The value is read through ToString, so a boxed number works as well as a string.
            var timestamp = value.ToString().ToDesignerDouble();
            return NSDate.FromTimeIntervalSinceReferenceDate(timestamp);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return (value == null) ? null : ((NSDate)value).SecondsSinceReferenceDate.ToDesignerString();
        }
    }
}
