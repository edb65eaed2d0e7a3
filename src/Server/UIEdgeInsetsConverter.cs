/*
 * Converts UIEdgeInsets to and from the text "MinX=l,MinY=t,MaxX=r,MaxY=b", mapping left, top,
 * right and bottom in that order, and writes each written conversion to the debug output.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.ComponentModel;
using Foundation;
using UIKit;

namespace MonoTouch.Design.Server
{
    public class UIEdgeInsetsConverter : BaseUIKitTypeConverter
    {

        public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var s = value.ToString ();
            try {
                // Splitting on both ',' and '=' puts the numbers at odd indices:
                // "MinX=1,MinY=2,MaxX=3,MaxY=4" gives MinX,1,MinY,2,MaxX,3,MaxY,4. Key names are
                // not checked, so position alone decides which side each number sets.
                var p = s.Split (',','=');
                return new UIEdgeInsets {
                    Left = (nfloat)p[1].ToDesignerFloat(),
                    Top = (nfloat)p[3].ToDesignerFloat(),
                    Right = (nfloat)p[5].ToDesignerFloat(),
                    Bottom = (nfloat)p[7].ToDesignerFloat(),
                };
            } catch {
                // Too few parts, or any exception while parsing, gives all-zero insets; a null
                // value has already thrown at ToString before the try.
                return default(UIEdgeInsets);
            }
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var insets = (UIEdgeInsets)value;

            var converted = String.Format("MinX={0},MinY={1},MaxX={2},MaxY={3}", ((float)insets.Left).ToDesignerString(), ((float)insets.Top).ToDesignerString(), ((float)insets.Right).ToDesignerString(), ((float)insets.Bottom).ToDesignerString ());
            Debug.WriteLine ("**** {0} => {1}", insets, converted);
            return converted;
        }
    }
}
