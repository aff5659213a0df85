/*
 * Members that ArrowControlExtensions.OnOpened reads and writes to position a popup;
 * ContentControl is both the coordinate space for measuring the target and the tree searched for
 * the named arrow paths.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace OfficeSuite.Controls.Wpf.ArrowControls
{
    public interface IArrowControl
    {
        double HorizontalOffset { get; set; }

        double VerticalOffset { get; set; }

        double ArrowMargin { get; set; }

        PlacementMode Placement { get; set; }

        PlacementMode DefaultPlacement { get; set; }

        UIElement ContentControl { get; }

        double ContentControlHeight { get; }

        double ContentControlWidth { get; }

        UIElement PlacementTarget { get; }
    }
}
