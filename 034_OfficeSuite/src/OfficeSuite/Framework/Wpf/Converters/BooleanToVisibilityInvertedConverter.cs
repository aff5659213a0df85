/*
 * Uses the same boolean converter base as the non-inverted converter, with Collapsed and Visible
 * passed in reversed order.
 */
using System.Windows;

namespace OfficeSuite.Framework.Wpf.Converters;

public sealed class BooleanToVisibilityInvertedConverter : BooleanConverter<Visibility>
{
    public BooleanToVisibilityInvertedConverter()
        : base(Visibility.Collapsed, Visibility.Visible)
    {
    }
}
