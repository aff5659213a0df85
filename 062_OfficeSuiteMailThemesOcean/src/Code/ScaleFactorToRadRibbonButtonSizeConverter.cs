/*
 * Maps a DPI scale factor to a ribbon button size for use in XAML bindings. 100 percent gives
 * Small, 150 percent gives Medium and 200 percent gives Large. The markup-extension base lets the
 * converter be used inline in XAML.
 */
using System;
using System.Globalization;
using QuareFen.Wpf;
using OfficeSuite.Framework.Wpf;
using Telerik.Windows.Controls.RibbonView;

namespace OfficeSuite.Mail.Themes.Ocean.Code
{
    /// <summary>
    /// A converter that transforms a dpi scale factor to a rad ribbon button size.
    /// <seealso cref="DpiScaleFactor"/>
    /// <seealso cref="ButtonSize"/>
    /// </summary>
    public class ScaleFactorToRadRibbonButtonSizeConverter : ConverterMarkupExtension<ScaleFactorToRadRibbonButtonSizeConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Small is the fallback for null, for values that are not a DpiScaleFactor, and for
            // any other scale factor. That way every input still produces a valid size.
            ButtonSize result = ButtonSize.Small;
            if (value != null && value is DpiScaleFactor)
            {
                DpiScaleFactor scaleFactor = (DpiScaleFactor)value;
                if(scaleFactor == DpiScaleFactor.Scale100Percent)
                {
                    result = ButtonSize.Small;
                }
                else if(scaleFactor == DpiScaleFactor.Scale150Percent)
                {
                    result = ButtonSize.Medium;
                }
                else if(scaleFactor == DpiScaleFactor.Scale200Percent)
                {
                    result = ButtonSize.Large;
                }
            }
            return result;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way conversion is supported.
            throw new NotSupportedException();
        }
    }
}
