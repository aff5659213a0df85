/*
 * Returns whether the bound value equals the converter parameter; a null value makes Equals throw,
 * which is caught and gives false.
 */
using QuareFen.Wpf.Converters;
using System;
using System.Globalization;


namespace PDFEditorApp.Converters
{
  public class IsEqualConverter : BaseValueConverter
  {
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      try
      {
        return value.Equals(parameter);
      }
      catch (Exception) { return false; }
    }
  }
}
