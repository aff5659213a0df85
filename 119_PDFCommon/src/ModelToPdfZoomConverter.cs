using System;
using System.Windows.Data;
using MiraLor.Utils;
using QuareFen.Wpf.Utils;

namespace PDFCommon
{
    /// <summary>
    /// Converter used to convert between model zoom and pdf zoom
    /// </summary>
    public class ModelToPdfZoomConverter : IValueConverter
    {
        /// <summary>
        /// Converter instance
        /// </summary>
        public static readonly ModelToPdfZoomConverter Converter = new ModelToPdfZoomConverter();

        #region IValueConverter Members
        /// <summary>
        /// Converts model zoom value to pdf zoom value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Model zoom is a percentage at 72 points per inch; at 96 DPI, 100 gives 100 × 96 / 72
            // / 100 ≈ 1.333.
            return ((double)value) * UIHelper.GetCurrentDPI() / 72.0 / 100.0;
        }

        /// <summary>
        /// Converts pdf zoom value to model zoom value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The inverse of Convert: at 96 DPI, 1.333 goes back to 100. The DPI is read at each
            // call.
            return ((double)value) * 72 / UIHelper.GetCurrentDPI() * 100.0;
        }
        #endregion
    }
}
