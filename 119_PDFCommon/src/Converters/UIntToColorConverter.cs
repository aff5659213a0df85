/*
 * Converts a packed uint to an opaque Color and back: bits 16 to 23 are red, 8 to 15 green, 0 to 7
 * blue, and the top byte is ignored, so 0x00FF8000 gives R 255, G 128, B 0.
 */
using MiraLor.Utils.ValueConverters;
using System;
using System.Globalization;
using System.Windows.Media;

namespace PDFCommon.Converters
{
    public class UIntToColorConverter : BaseValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            uint code = (uint)value;
            return Color.FromRgb((byte)((code >> 16) & 255), (byte)((code >> 8) & 255), (byte)(code & 255));
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Color color = (Color)value;
            // Bytes are laid out blue first, so on a little-endian machine this yields 0x00RRGGBB;
            // alpha is dropped.
            return ((uint)BitConverter.ToInt32(new byte[4] { color.B, color.G, color.R, 0 }, 0));
        }
    }
}
