/*
 * Converts values of one given enum type: reading parses a member name without regard to letter
 * case, and writing gives the underlying number as text.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Foundation;

namespace MonoTouch.Design.Server
{
    public class UIKitEnumConverter : BaseUIKitTypeConverter
    {
        readonly Type enumType;

        public UIKitEnumConverter(Type enumType)
        {
            this.enumType = enumType;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Enum.Parse also accepts numeric text, so the number written by ConvertTo reads back
            // to the same value.
            return Enum.Parse(enumType, value.ToString(), true);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // An enum value outside the int range throws OverflowException here.
            int ivalue = Convert.ToInt32(value);
            return ivalue.ToString();
        }
    }
}
