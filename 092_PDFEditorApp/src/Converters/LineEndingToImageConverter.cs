/*
 * Picks the image for a line ending from a multi-binding of two values, the LineEnding and a bool.
 * Either value having the wrong type yields Binding.DoNothing. At least two values must be bound,
 * or the indexing throws.
 */
using QuareFen.Wpf.Converters;
using PDF;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PDFEditorApp.Converters
{
  public class LineEndingToImageConverter : BaseMultiValueConverter
  {
    private const string selectedSuffix = "Selected";
    public bool SelectedImageNeeded { get; set; }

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

      string selectedSufx = SelectedImageNeeded ? selectedSuffix : string.Empty;
      string imageFile;
      // Names are "Line" plus the enum name, with "Left" added when the bool is false and
      // "Selected" appended when SelectedImageNeeded is set. For a value named E with false and
      // selection on, that gives LineELeftSelected, while LineEndingNone maps to LineNone plus the
      // optional suffix.
      if (leftLineEnding == LineEnding.LineEndingNone)
      {
        imageFile = "LineNone" + selectedSufx;
      }
      else if (isExtra)
      {
        imageFile = "Line" + leftLineEnding.ToString() + selectedSufx;
      }
      else
      {
        imageFile = "Line" + leftLineEnding.ToString() + "Left" + selectedSufx;
      }
      return MiraLor.DpiAwareImageTools.LoadImage(imageFile, "png");
    }
  }
}
