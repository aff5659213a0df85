using System;
using System.Globalization;

namespace QuareFen.Wpf.Converters
{
    /// <summary>
    /// Maps a zoom factor to a zoom slider's position and back. 100% sits in the middle of the slider: its left half
    /// runs linearly from ZoomMin to 100%, its right half from 100% to ZoomMax.
    /// </summary>
    public class ZoomToSlidePositionConverter : BaseValueConverter
    {
        public double SlideMin { get; set; }

        public double SlideMax { get; set; }

        public double ZoomMin { get; set; }

        public double ZoomMax { get; set; }

        private double SlideMiddle => (SlideMin + SlideMax) / 2;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double zoom = System.Convert.ToDouble(value, culture);
            if (zoom <= 1.0)
            {
                return SlideMin + (zoom - ZoomMin) / (1.0 - ZoomMin) * (SlideMiddle - SlideMin);
            }

            return SlideMiddle + (zoom - 1.0) / (ZoomMax - 1.0) * (SlideMax - SlideMiddle);
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double position = System.Convert.ToDouble(value, culture);
            if (position <= SlideMiddle)
            {
                return ZoomMin + (position - SlideMin) / (SlideMiddle - SlideMin) * (1.0 - ZoomMin);
            }

            return 1.0 + (position - SlideMiddle) / (SlideMax - SlideMiddle) * (ZoomMax - 1.0);
        }
    }
}
