using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.DragAndDrop.Wpf.Utilities
{
    public static class ItemsControlExtensions
    {
        /// <summary>The item container under <paramref name="position"/> (relative to the control), or null.</summary>
        public static UIElement GetItemContainerAt(this ItemsControl itemsControl, Point position)
            => itemsControl.InputHitTest(position) is DependencyObject hit
                ? itemsControl.ContainerFromElement(hit) as UIElement
                : null;
    }
}
