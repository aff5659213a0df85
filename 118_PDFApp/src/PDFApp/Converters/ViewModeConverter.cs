/*
 * Answers whether the current column count and scroll mode match the ViewMode given as the
 * converter parameter. Unset inputs give false. An unknown ViewMode throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Microsoft.Practices.Unity;
using OfficeSuite;
using PDF.Controls;
using PDFApp.Controls.PagesList;

namespace PDFApp.Converters
{
  internal class ViewModeConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      if (values[0] == DependencyProperty.UnsetValue)
      {
        return false;
      }
      if (values[1] == DependencyProperty.UnsetValue)
      {
        return false;
      }
      int columns = (int)values[0];
      PageScrollMode mode = (PageScrollMode)values[1];

      // Only 1 or 2 columns can match. For 2 columns in Continuous mode, only TwoPagesContinuous
      // is true. Any other column count is false for every mode.
      switch ((ViewMode)parameter)
      {
        case ViewMode.SinglePage:
          return (columns == 1 && mode != PageScrollMode.Continuous);

        case ViewMode.TwoPages:
          return (columns == 2 && mode != PageScrollMode.Continuous);

        case ViewMode.Continuous:
          return (columns == 1 && mode == PageScrollMode.Continuous);

        case ViewMode.TwoPagesContinuous:
          return (columns == 2 && mode == PageScrollMode.Continuous);

        default:
          throw new NotImplementedException();
      }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
