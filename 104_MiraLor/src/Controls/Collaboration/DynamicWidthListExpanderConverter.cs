/*
 * Computes a width as the first value minus the values between it and the last, floored at the
 * last value; for 500, 80, 60, 200 it returns max(360, 200) = 360.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using QuareFen.Wpf.Converters;
using MiraLor.Utils;

namespace MiraLor.Controls.Collaboration
{
  internal class DynamicWidthListExpanderConverter : BaseMultiValueConverter
  {
    public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Fewer than three values, or any non-double, yields UnsetValue.
      if (values.Length < 3 ||
          values.Any(v => v is not double))
        return DependencyProperty.UnsetValue;

      var items = values.Cast<double>();
      double viewportWidth = items.First();
      double buttonsWidth = items.Skip(1).SkipLast().Sum();
      double minimumWidth = items.Last();

      return Math.Max(viewportWidth - buttonsWidth, minimumWidth);
    }
  }
}
