/*
 * Maps between character positions on a ruler and screen coordinates, taking the width of the
 * digit zero in the configured font as one character unit. The converter builds its mapper on
 * first use, so Font and FontSize are read only then.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Spreadsheet.ValueConverters
{
    public class RulerCharPosToScreenConverter : IValueConverter
    {
        RulerCoordMapper mapper = null;

        public string Font { get; set; }
        public double FontSize { get; set; }

        /// <summary>
        /// True turns a position into the centre of its character cell; false turns a count into a
        /// plain width.
        /// </summary>
        public bool UseOffset { get; set; } = true;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            EnsureMapper();
            if (UseOffset)
                return mapper.AsCoord((int)value);
            else
                return mapper.AsSize((int)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            EnsureMapper();
            return mapper.AsCharPos((double)value);
        }

        private void EnsureMapper()
        {
            if (mapper == null)
            {
                mapper = new RulerCoordMapper()
                {
                    FontName = Font,
                    FontSize = FontSize,
                };
            }
        }
    }

    public class RulerCoordMapper
    {
        public string FontName { get; set; }
        public double FontSize { get; set; }

        /// <summary>
        /// Inverse of AsCoord: with a 7 px unit, x = 24 gives (24 - 3.5) / 7 = 2.93, rounded to 3;
        /// negative results clamp to 0.
        /// </summary>
        public int AsCharPos(double x)
        {
            double unit = Unit;
            return (int)Math.Round(Math.Round(Math.Max(0, (x - unit / 2) / unit)));
        }

        public double AsCoord(int charPos)
        {
            double unit = Unit;
            // Centre of the cell: position 3 with a 7 px unit gives 21 + 3.5 = 24.5.
            return charPos * unit + unit / 2;
        }

        public double AsSize(int charPos)
        {
            double unit = Unit;
            return charPos * unit;
        }

        /// <summary>
        /// Measured anew on each read with en-us culture and the main window's horizontal DPI
        /// scale, so Application.Current.MainWindow must exist.
        /// </summary>
        public double Unit
        {
            get
            {
                Typeface typeface = new Typeface(FontName);

                CultureInfo culture = CultureInfo.GetCultureInfo("en-us");
                FormattedText ft = new FormattedText(
                    "0",
                    culture,
                    FlowDirection.LeftToRight,
                    typeface,
                    FontSize,
                    Application.Current.Resources["InputControlForegroundBrush"] as SolidColorBrush,
                    VisualTreeHelper.GetDpi(Application.Current.MainWindow).DpiScaleX);
                return ft.Width;
            }
        }
    }
}
