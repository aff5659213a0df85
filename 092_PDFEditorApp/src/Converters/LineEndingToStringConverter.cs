/*
 * Localizes the label of a line ending from a multi-binding of the LineEnding and a bool,
 * returning Binding.DoNothing if either value has the wrong type.
 */
using QuareFen.Wpf.Converters;
using OfficeSuite.Localization;
using PDF;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PDFEditorApp.Converters
{
  public class LineEndingToStringConverter : BaseMultiValueConverter
  {
    public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      LineEnding leftLineEnding;
      object leftValue = values[0];
      if (leftValue is LineEnding)
      {
        leftLineEnding = (LineEnding)leftValue;
      }
      else
      {
        return Binding.DoNothing;
      }

      bool isExtra;
      object extraValue = values[1];
      if (extraValue is bool)
      {
        isExtra = (bool)extraValue;
      }
      else
      {
        return Binding.DoNothing;
      }

      string key;
      // Keys mirror the image names: LineEndingNone maps to miLineNone; otherwise the key is
      // "miLine" plus the enum name, with "Left" appended when the bool is false, so a value named
      // E with false looks up miLineELeft.
      if (leftLineEnding == LineEnding.LineEndingNone)
      {
        key = "miLineNone";
      }
      else if (isExtra)
      {
        key = "miLine" + leftLineEnding.ToString();
      }
      else
      {
        key = "miLine" + leftLineEnding.ToString() + "Left";
      }
      return LocalizersRegistry.Localize(key);
    }
  }
}
