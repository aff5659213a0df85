/*
 * Validates a font size typed as text while keeping it a string. ConvertBack returns null for
 * blank text and returns the literal "Auto" as is. Text of at most 20 characters that parses as a
 * float is returned unchanged. Anything else shows the localized error and returns null.
 */
using QuareFen.Wpf.Converters;
using MiraLor;
using OfficeSuite.Localization;
using System;
using System.Globalization;
using System.Windows;

namespace PDFEditorApp.Converters
{
  public class FontSizeValidatorConverter : BaseValueConverter
  {
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return value as string;
    }

    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      float val = Single.NaN;
      string valStr = value as string;

      if (String.IsNullOrWhiteSpace(valStr))
        return null;

      if (valStr == "Auto")
        return valStr;

      if (value == null || valStr.Length > 20 || !Single.TryParse(value as string, out val))
      {
        GaldeTix.Show(LocalizersRegistry.Localize("ErrorNotValidNumber"), LocalizersRegistry.Localize("ErrorTitle"));
        return null;
      }

      return valStr;
    }
  }
}
