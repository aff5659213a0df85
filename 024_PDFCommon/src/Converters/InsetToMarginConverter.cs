/*
 * Builds a Thickness from an inset value. The alignment properties set on the converter instance
 * decide which side gets the inset and which sides get a large negative margin.
 */
using QuareFen.Wpf.Converters;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PDFCommon.Converters
{
    class InsetToMarginConverter: BaseValueConverter
    {
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment   VerticalAlignment   { get; set; }

        /// <summary>
        /// Used on the sides that should not constrain the element, pushing those edges far outside
        /// the layout slot.
        /// </summary>
        private readonly double negativeMargin = -5000;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Text that does not parse as a double returns Binding.DoNothing.
            if (double.TryParse(value.ToString(), out var inset ))
            {
                // Horizontal alignment is checked first. Left, Right and Center each return, so
                // only Stretch reaches the vertical switch.
                switch (HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        // E.g. an inset of 10 with Left gives (10, -5000, 0, -5000).
                        return new Thickness(inset, negativeMargin, 0, negativeMargin);
                    case HorizontalAlignment.Right:
                        return new Thickness(0, negativeMargin, inset, negativeMargin);
                    case HorizontalAlignment.Center:
                        // Horizontal Center ignores the inset entirely.
                        return new Thickness(negativeMargin, 0, negativeMargin, 0);
                    default:
                        // Top and Bottom put the inset on that edge and vertical Center ignores
                        // it. Vertical Stretch breaks out to DoNothing.
                        switch (VerticalAlignment)
                        {
                            case VerticalAlignment.Top:
                                return new Thickness(negativeMargin, inset, negativeMargin, 0);
                            case VerticalAlignment.Bottom:
                                return new Thickness(negativeMargin, 0, negativeMargin, inset);
                            case VerticalAlignment.Center:
                                return new Thickness(0, negativeMargin, 0, negativeMargin);
                        }

                        break;
                }
            }

            return Binding.DoNothing;
        }
    }
}
