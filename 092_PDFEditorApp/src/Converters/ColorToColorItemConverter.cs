/*
 * Wraps a Color in a ColorItem and unwraps the item's Color when converting back. Input that is
 * not a Color yields null. Anything that is not a ColorItem on the way back yields
 * Binding.DoNothing, which leaves the source unchanged.
 */
using QuareFen.Wpf.Converters;
using MiraLor;
using QuareFen.Wpf.Controls;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace PDFEditorApp.Converters
{
  public class ColorToColorItemConverter : BaseValueConverter
  {
    public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      Color color;
      if (value is System.Windows.Media.Color)
      {
        color = (Color)value;
      }
      else
      {
        return null;
      }

      return new ColorItem(color);
    }

    public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (!(value is ColorItem colorItem))
      {
        return Binding.DoNothing;
      }

      return colorItem.Color;
    }
  }
}
