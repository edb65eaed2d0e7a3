/*
 * Reads fonts from designer text such as "Helvetica Bold 14pt" and writes them as a
 * fontDescription XML element. Reading splits off a trailing point size and turns a trailing style
 * word into a dash suffix before looking the font up by name. Writing compares the font with the
 * system, bold system and italic system fonts at the system font size and tags any match with a
 * type attribute.
 */
using System;
using System.Globalization;
using System.ComponentModel;
using System.Xml.Linq;
using UIKit;

namespace MonoTouch.Design.Server
{
    public class UIFontConverter : BaseUIKitTypeConverter
    {
        /// <summary>
        /// Built once per converter instance and used only as references for comparison when
        /// writing.
        /// </summary>
        UIFont systemFont = UIFont.SystemFontOfSize(UIFonts.SystemFontSize);
        UIFont boldSystemFont = UIFont.BoldSystemFontOfSize(UIFonts.SystemFontSize);
        UIFont italicSystemFont = UIFont.ItalicSystemFontOfSize(UIFonts.SystemFontSize);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var sval = value as string;
            if (sval == null)
                return base.ConvertFrom(context, culture, value);

            sval = sval.Trim();
            // Empty or all-space text gives the regular system font.
            if (String.IsNullOrEmpty(sval))
                return UIFont.SystemFontOfSize(UIFonts.SystemFontSize);

            var fontName = sval;
            var pos = sval.LastIndexOf(' ');
            // Only text ending in "pt" that also contains a space is split: "Helvetica Bold 14pt"
            // gives the name "Helvetica-Bold" and the size 14.
            if (fontName.EndsWith("pt") && pos != -1)
            {
                fontName = FormatFontName(sval.Substring(0, pos));
                var size = sval.Substring(pos + 1);
                if (size.EndsWith("pt"))
                    size = size.Substring(0, size.Length - "pt".Length);
                var fsize = (nfloat)size.ToDesignerFloat();
                // A size of 0, for example from "0pt", falls back to the system font size.
                if (fsize == 0)
                    fsize = UIFonts.SystemFontSize;
                return UIFont.FromName(fontName, fsize);
            }
            else
                return UIFont.FromName(FormatFontName(fontName), UIFonts.SystemFontSize);
        }

        /// <summary>
        /// Only one trailing style word is handled: " Regular" is dropped, and " Italic" and "
        /// Bold" become "-Italic" and "-Bold", so "Helvetica Bold Italic" gives "Helvetica
        /// Bold-Italic".
        /// </summary>
        string FormatFontName(string name)
        {
            if (name.EndsWith(" Regular"))
                return name.Substring(0, name.Length - " Regular".Length);
            else if (name.EndsWith(" Italic"))
                return name.Substring(0, name.Length - " Italic".Length) + "-Italic";
            else if (name.EndsWith(" Bold"))
                return name.Substring(0, name.Length - " Bold".Length) + "-Bold";
            return name;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            UIFont font = value as UIFont;
            if (font == null)
                font = systemFont;

            string type = null;
            // Both family and name must match a reference font; any other font leaves type null.
            if (font.FamilyName == systemFont.FamilyName && font.Name == systemFont.Name)
                type = "system";
            else if (font.FamilyName == boldSystemFont.FamilyName && font.Name == boldSystemFont.Name)
                type = "boldSystem";
            else if (font.FamilyName == italicSystemFont.FamilyName && font.Name == italicSystemFont.Name)
                type = "italicSystem";

            var element = new XElement("fontDescription",
                new XAttribute("name", font.Name),
               new XAttribute("pointSize", ((float)font.PointSize).ToDesignerString()),
               new XAttribute("family", font.FamilyName));
            // SetAttributeValue with null removes the attribute, so fonts other than the three
            // system fonts are written without a type attribute.
            element.SetAttributeValue("type", type);

            return element.ToString();
        }
    }
}
