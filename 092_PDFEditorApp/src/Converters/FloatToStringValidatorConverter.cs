/*
 * Turns a float into text for display and validates text typed back. Null stays null and strings
 * pass through unchanged; any other value is converted to a float with Convert.ChangeType and
 * formatted.
 */
using MiraLor;
using OfficeSuite.Localization;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PDFEditorApp.Converters
{
  public class FloatToStringValidatorConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null)
        return null;
      if (value is string)
        return value;

      float val = 0;
      val = (float)System.Convert.ChangeType(value, typeof(float));
      return val.ToString();
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null)
        return null;

      float val = Single.NaN;
      string valStr = value as string;

      if (String.IsNullOrEmpty(valStr))
        return null;

      // Text longer than 20 characters, or text that fails to parse as a float under the current
      // culture, shows the localized error through GaldeTix.Show and yields NaN. Empty text yields
      // null instead.
      if (value == null || valStr.Length > 20 || !Single.TryParse(value as string, out val))
      {
        GaldeTix.Show(LocalizersRegistry.Localize("ErrorNotValidNumber"), LocalizersRegistry.Localize("ErrorTitle"));
        return Single.NaN;
      }

      return val;
    }
  }
}
