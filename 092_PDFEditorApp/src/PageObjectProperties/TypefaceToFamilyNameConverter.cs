/*
 * Turns a WPF Typeface into a display name built from its en-us family name. Input that is not a
 * Typeface, null included, yields null, and ConvertBack always throws, so only one-way bindings
 * work.
 */
namespace PDFEditorApp.PageObjectProperties
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Windows.Media;

    public class TypefaceToFamilyNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is Typeface typeface))
            {
                return null;
            }
            
            var language = XmlLanguage.GetLanguage("en-us");
            var name = typeface.FontFamily.FamilyNames[language];
            // The face name is added only for unusual weights or stretches. For example, a
            // SemiBold face gets its en-us face name appended, while a Bold, Normal or italic
            // normal-stretch face shows the family name alone, because style is not checked.
            if ((typeface.Weight != FontWeights.Normal && typeface.Weight != FontWeights.Bold)
                || typeface.Stretch != FontStretches.Normal)
            {
                name += " " + typeface.FaceNames[language];
            }

            return name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
