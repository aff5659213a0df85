/*
 * Unpacks a 0xRRGGBB uint into an opaque Color, so 0xFF8000 becomes R 255, G 128, B 0. Bits above
 * 24 are ignored.
 */
using System;
using System.Windows.Media;
using MiraLor.Utils.ValueConverters;

namespace PDFApp.Converters
{
  public class UIntToColorConverter : BaseValueConverter
  {
    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      uint val = (uint)value;
      return Color.FromRgb((byte)((val >> 16) & 0xFF), (byte)((val >> 8) & 0xFF), (byte)((val) & 0xFF));
    }

    public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      Color val = (Color)value;
      // On a little-endian machine, the bytes B, G, R, 0 read as 0x00RRGGBB. Alpha is dropped.
      byte[] bytes = new byte[] { val.B, val.G, val.R, 0 };
      return (uint)BitConverter.ToInt32(bytes, 0);
    }
  }
}
