/*
 * Multi-value binding converter that blends a container brush and a background brush into one
 * solid brush with the alpha byte passed as the parameter. The colour comes from ColorUtils, and
 * the result is cached in a static dictionary so that repeated input returns the same frozen
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Media;

namespace OfficeSuite.Organizer.Controls.ScheduleView.Converters;

public class BrushOpacityConverter : IMultiValueConverter
{
    /// <summary>
    /// Cache key. Record equality compares the two brushes with their own Equals, so the same brush
    /// objects with the same alpha hit the same entry.
    /// </summary>
    private record MapEntry(SolidColorBrush ContainerBrush, SolidColorBrush BackgroundBrush, byte AlphaChannel);

    /// <summary>
    /// Static, so it is shared by every converter instance. Nothing in this class removes entries,
    /// so each new key adds one for good.
    /// </summary>
    private static readonly Dictionary<MapEntry, SolidColorBrush> map = [];

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Input must be exactly two SolidColorBrush values and a parameter that is already a byte.
        // Anything else, such as an int or string parameter, returns null.
        if (values.Length == 2 &&
            values[0] is SolidColorBrush cb && values[1] is SolidColorBrush bb &&
            parameter is byte alphaChannel)
        {
            var entry = new MapEntry(cb, bb, alphaChannel);
            if (!map.TryGetValue(entry, out var brush))
            {
                var (r, g, b) = ColorUtils.GetARGBWithSameColor(
                    cb.Color.R, cb.Color.G, cb.Color.B, alphaChannel,
                    bb.Color.R, bb.Color.G, bb.Color.B);

                // The cached brush copies the container brush's opacity and transforms, so only
                // its colour differs from the source.
                brush = new SolidColorBrush(Color.FromArgb(alphaChannel, r, g, b))
                {
                    Opacity = cb.Opacity,
                    Transform = cb.Transform,
                    RelativeTransform = cb.RelativeTransform
                };

                // Freezing makes the shared cached brush immutable, so one consumer can't change
                // what every later binding receives.
                if (brush.CanFreeze)
                {
                    brush.Freeze();
                }

                map.Add(entry, brush);
            }

            return brush;
        }

        return null;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}
