using System;
using System.Globalization;
using System.Windows;
using MiraLor.Utils.ValueConverters;

namespace MiraLor
{
    /// <summary>
    /// Sizes a list that stands inside an outer scroll viewer so that it scrolls itself instead of
    /// growing the outer one: from the outer viewer's extent and viewport and the list itself, it gives
    /// the room that the viewport leaves the list beside the rest of the outer content.
    /// </summary>
    public class NestedScrollViewersConverter : BaseMultiValueConverter
    {
        /// <summary>
        /// Widths instead of heights: the list's ActualWidth against the outer viewer's horizontal extent.
        /// </summary>
        public bool WidthInstaedOfHeight { get; set; }

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Without an outer viewer (or before layout) nothing limits the list: no cap on a height, an
            // automatic width.
            if (values.Length < 3 || !(values[0] is double extent) || !(values[1] is double viewport)
                || !(values[2] is FrameworkElement list) || double.IsInfinity(viewport))
            {
                return WidthInstaedOfHeight ? double.NaN : double.PositiveInfinity;
            }

            double listSize = WidthInstaedOfHeight ? list.ActualWidth : list.ActualHeight;
            double otherContent = Math.Max(0, extent - listSize);
            return Math.Max(0, viewport - otherContent);
        }
    }
}
