/*
 * Maps a bool to a vertical alignment: true gives Top and false gives Bottom. Any non-bool input,
 * including null, gives Stretch. Converting back throws NotSupportedException, so bind it one way
 * only.
 */
using QuareFen.Wpf.Converters;
using System;
using System.Globalization;
using System.Windows;

namespace PDFEditorApp.Converters
{
  public class BooleanToVerticalAlignmentConverter : BaseValueConverter
  {
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value is bool)
      {
        bool alignTop = (bool)value;

        if (alignTop)
          return VerticalAlignment.Top;
        else
          return VerticalAlignment.Bottom;
      }
      return VerticalAlignment.Stretch; // when "value" is something wrong
    }

    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
