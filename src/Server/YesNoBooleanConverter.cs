/*
 * Converts bool to the strings YES and NO; reading treats only YES, in any letter case, as true
 * and every other text as false.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace MonoTouch.Design.Server
{
    public class YesNoBooleanConverter : BaseUIKitTypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // A null value throws NullReferenceException.
            return value.ToString().Equals("YES", StringComparison.OrdinalIgnoreCase);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            return ((bool)value) ? "YES" : "NO";
        }
    }
}
