/*
 * Attached property that, when set true on a ListBox, moves the selection with the arrow keys as
 * if the items sat in a wrapped grid. Left and Right step one item. Up and Down step a whole row,
 * which is the wrap panel's width divided by the selected container's width. On any element other
 * than a ListBox the property has no effect.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuareFen.Wpf.Controls;

namespace MiraLor.Context
{
    public static class ArrowNavigationBehaviour
    {
        public static readonly DependencyProperty ArrowNavigationProperty =
            DependencyProperty.RegisterAttached("ArrowNavigation", typeof(bool), typeof(ArrowNavigationBehaviour),
                new PropertyMetadata(false, OnArrowNavigationChanged));

        public static bool GetArrowNavigation(DependencyObject obj)
        {
            return (bool)obj.GetValue(ArrowNavigationProperty);
        }

        public static void SetArrowNavigation(DependencyObject obj, bool value)
        {
            obj.SetValue(ArrowNavigationProperty, value);
        }

        private static void OnArrowNavigationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListBox list)
            {
                // Unsubscribing first stops a repeated true from attaching the handler twice, and
                // a false value leaves it detached.
                list.PreviewKeyDown -= List_PreviewKeyDown;
                if ((bool)e.NewValue)
                    list.PreviewKeyDown += List_PreviewKeyDown;
            }
        }

        private static void setSelectedIndex(ListBox list, int item_idx)
        {
            // Targets out of range are ignored, so moving past the first or last item keeps the
            // current selection instead of wrapping.
            if (item_idx < 0 || item_idx >= list.Items.Count)
                return;
            list.SelectedItem = list.Items[item_idx];
        }

        private static void List_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is ListBox list))
                return;

            object selected = list.SelectedItem;
            if (e.Handled || selected == null || list.Items == null || list.Items.Count < 2)
                return;

            int index = list.Items.IndexOf(selected);
            var container = (ListBoxItem)list.ItemContainerGenerator.ContainerFromItem(selected);
            // Without a generated container for the selection there is no item width, so the key
            // is left unhandled.
            if (container == null)
                return;

            double itemWidth = container.ActualWidth;
            double panelWidth = GetListPanelWidth(list);

            // The key is marked handled in advance so the ListBox's own arrow handling is skipped.
            // Keys not matched by the switch reach the reset to false below.
            e.Handled = true;
            switch (e.Key)
            {
                case Key.Right:
                    setSelectedIndex(list, index + 1);
                    return;
                case Key.Left:
                    setSelectedIndex(list, index - 1);
                    return;
                case Key.Up:
                    if (itemWidth > 0)
                        setSelectedIndex(list, index - (int)(panelWidth / itemWidth));
                    return;
                case Key.Down:
                    if (itemWidth > 0)
                        setSelectedIndex(list, index + (int)(panelWidth / itemWidth));
                    return;
            }
            e.Handled = false;
        }

        private static double GetListPanelWidth(ListBox list)
        {
            double width = 0;
            // A plain wrap panel is preferred, with the virtualizing panel as the fallback. If
            // neither is found, the width stays 0.
            MSWrapPanel wrapPanel = list.FindChildByType<MSWrapPanel>();
            if (wrapPanel != null)
            {
                width = wrapPanel.ActualWidth;
            }
            else
            {
                MSVirtualizingWrapPanel virtualizingPanel = list.FindChildByType<MSVirtualizingWrapPanel>();
                if (virtualizingPanel != null)
                    width = virtualizingPanel.ActualWidth;
            }
            return width;
        }
    }
}
