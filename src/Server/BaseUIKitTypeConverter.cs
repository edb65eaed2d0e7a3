/*
 * Base for the designer's string converters and a registry that picks one converter per type.
 * Types in the static table use the dedicated converters listed there. Any other enum gets a
 * UIKitEnumConverter, and everything else falls back to the standard TypeDescriptor converter. The
 * static ToString and FromString helpers route through that lookup using the invariant culture,
 * and every subclass reports that it can convert from and to string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using CoreGraphics;
using Foundation;
using UIKit;

namespace MonoTouch.Design.Server
{
    public abstract class BaseUIKitTypeConverter : TypeConverter
    {
        #region converters

        /// <summary>
        /// Filled once by the static constructor; each listed type maps to a single converter
        /// instance shared by every lookup, so any state a converter keeps is shared by all
        /// callers.
        /// </summary>
        static readonly Dictionary<Type, TypeConverter> converters;
        static BaseUIKitTypeConverter()
        {
            // Lookup is by exact type, so a managed subclass of a listed type, such as a UIColor
            // subclass, misses its entry and takes the fallback branch.
            converters = new Dictionary<Type, TypeConverter>
            {
                {typeof(CGPoint),                                          new CGPointConverter()},
                {typeof(CGRect),                                           new CGRectConverter()},
                {typeof(CGSize),                                           new CGSizeConverter()},
                {typeof(UIColor),                                          new UIColorConverter()},
                {typeof(bool),                                             new YesNoBooleanConverter()},
                {typeof(UIFont),                                           new UIFontConverter()},
                {typeof(System.Drawing.SizeF),                             new SizeFConverter()},
                {typeof(System.Drawing.RectangleF),                        new RectangleConverter()},
                {typeof(Foundation.NSDate),                                new NSDateConverter()},
                {typeof(Foundation.NSLocale),                              new NSLocaleConverter()},
                {typeof(UIEdgeInsets),                                     new UIEdgeInsetsConverter()}
            };
        }

        /// <summary>
        /// Uses the runtime type, which can differ from the declared type that the generic helpers
        /// use; a null obj throws NullReferenceException.
        /// </summary>
        public static TypeConverter GetConverter(object obj)
        {
            return GetConverter(obj.GetType());
        }

        public static TypeConverter GetConverter(Type type)
        {
            TypeConverter typeConverter;
            if (!converters.TryGetValue(type, out typeConverter))
            {
                // Enums missing from the table get a new converter on each call; it is not cached.
                if (type.IsEnum)
                    typeConverter = new UIKitEnumConverter(type);
                else
                    typeConverter = TypeDescriptor.GetConverter(type);
            }
            return typeConverter;
        }

        public static string ToString<TInput>(TInput obj)
        {
            return ToString(typeof(TInput), obj);
        }

        /// <summary>
        /// Formats with the invariant culture; for bool the table's converter gives YES or NO
        /// rather than True or False.
        /// </summary>
        public static string ToString(Type type, object obj)
        {
            return GetConverter(type).ConvertToInvariantString(obj);
        }

        /// <summary>
        /// FromString&lt;bool&gt;("yes") is true, since the registered bool converter compares
        /// without regard to letter case.
        /// </summary>
        public static TOutput FromString<TOutput>(string val)
        {
            return (TOutput)GetConverter(typeof(TOutput)).ConvertFromInvariantString(val);
        }

        #endregion

        /// <summary>
        /// Only string is added here; every other source type defers to TypeConverter's defaults.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;
            return base.CanConvertTo(context, destinationType);
        }
    }

}
