/*
 * Picks a brush from used and maximum size: the almost-full brush once usage reaches the
 * configured percentage, otherwise the default brush.
 */
namespace SynchronizerApp.ValueConverters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Media;
    using MiraLor.Utils.ValueConverters;

    public class SpaceUsageToBrushConverter : BaseMultiValueConverter
    {
        public Brush DefaultBrush { get; set; }

        public Brush AlmostFullBrush { get; set; }

        /// <summary>
        /// A 0–100 percentage, not a fraction: 90 means 90%.
        /// </summary>
        public double PercentageBoundery { get; set; }

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both values must be set and boxed as double, since they are unboxed directly.
            if (values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue)
            {
                double size = (double)values[0];
                double max = (double)values[1];

                // Example: 9.5 of 10 gives 95, which with a boundary of 90 picks AlmostFullBrush.
                // A max of 0 gives Infinity or NaN, and both fail the test below.
                double percentage = (size / max) * 100;

                if (percentage < this.PercentageBoundery)
                {
                    return this.DefaultBrush;
                }

                return this.AlmostFullBrush;
            }

            return this.DefaultBrush;
        }
    }
}
