/*
 * Chooses where an element's context menu opens based on how it was triggered. A mouse press sets
 * the placement to the pointer position, while the Apps key sets it to the mode stored in the
 * attached AppKeyPlacementMode property. Both handlers run in the preview phase, before the menu
 * opens, and write the placement onto the element through ContextMenuService.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MiraLor.Utils.AttachedBehaviors
{
    public class ContextMenuPlacementBehavior
    {
        public static readonly DependencyProperty AppKeyPlacementModeProperty = 
            DependencyProperty.RegisterAttached(
            "AppKeyPlacementMode", typeof (PlacementMode),
            typeof (ContextMenuPlacementBehavior),
            new PropertyMetadata(PlacementMode.Center, OnAppKeyPlacementModeChanged));

        public static PlacementMode GetAppKeyPlacementMode(DependencyObject obj)
        {
            return (PlacementMode) obj.GetValue(AppKeyPlacementModeProperty);
        }

        public static void SetAppKeyPlacementMode(DependencyObject obj, PlacementMode value)
        {
            obj.SetValue(AppKeyPlacementModeProperty, value);
        }

        private static void OnAppKeyPlacementModeChanged(object sender, 
            DependencyPropertyChangedEventArgs e)
        {
            var el = sender as UIElement;
            if (el != null)
            {
                // Removing before adding keeps exactly one subscription per element when the
                // property changes more than once; the handlers are never detached.
                el.PreviewKeyDown -= Item_PreviewKeyDown;
                el.PreviewKeyDown += Item_PreviewKeyDown;

                el.PreviewMouseDown -= Item_PreviewMouseDown;
                el.PreviewMouseDown += Item_PreviewMouseDown;
            }
        }

        private static void Item_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var el = sender as UIElement;
            if (el != null)
            {
                // The placement persists, so after a mouse press the element keeps MousePoint
                // until the next Apps key press replaces it.
                ContextMenuService.SetPlacement(el, PlacementMode.MousePoint);
            }
        }

        private static void Item_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Apps)
            {
                var el = sender as UIElement;
                if (el != null)
                {
                    var placement = GetAppKeyPlacementMode(el);
                    ContextMenuService.SetPlacement(el, placement);
                }
            }
        }
    }
}
