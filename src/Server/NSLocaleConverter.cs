/*
 * Maps an NSLocale to its identifier string and back by constructing a new locale from that
 * identifier.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Foundation;

namespace MonoTouch.Design.Server
{
    public class NSLocaleConverter : BaseUIKitTypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null)
                return null;
            return new NSLocale(value.ToString());
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Null does not round-trip: writing null gives the current locale's identifier, while
            // reading null gives null.
            return ((value == null) ? NSLocale.CurrentLocale : (NSLocale)value).LocaleIdentifier;
        }
    }
}
