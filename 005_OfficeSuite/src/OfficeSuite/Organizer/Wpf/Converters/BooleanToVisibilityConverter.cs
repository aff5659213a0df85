/*
 * Two fixed-value subclasses of the generic BooleanConverter: one passes Visible and Collapsed,
 * the other passes opacities 0.5 and 1.0 to its constructor.
 */
using System.Windows;
using OfficeSuite.Framework.Wpf.Converters;

namespace OfficeSuite.Organizer.Wpf.Converters
{
    public sealed class BooleanToVisibilityConverter : BooleanConverter<Visibility>
    {
        public BooleanToVisibilityConverter() : base(Visibility.Visible, Visibility.Collapsed)
        {
        }
    }
    public class BoolToHalfOpacityConverter : BooleanConverter<double> {
        public BoolToHalfOpacityConverter() : base(0.5d, 1.0d) { } }
}
