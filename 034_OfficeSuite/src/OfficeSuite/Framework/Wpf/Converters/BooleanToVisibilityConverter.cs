/*
 * Passes Visibility.Visible and then Visibility.Collapsed to the shared boolean converter base as
 * its two result values.
 */
using System.Windows;

namespace OfficeSuite.Framework.Wpf.Converters
{
    public sealed class BooleanToVisibilityConverter : BooleanConverter<Visibility>
    {
        public BooleanToVisibilityConverter()
            : base(Visibility.Visible, Visibility.Collapsed)
        {
        }
    }
}
