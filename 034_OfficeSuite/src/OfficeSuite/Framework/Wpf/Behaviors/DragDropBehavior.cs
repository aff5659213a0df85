/*
 * Attached property that lets a FrameworkElement scroll its first nested ScrollViewer while a drag
 * hovers near its top or bottom edge. Setting the property adds or removes a PreviewDragOver
 * handler. That handler looks up the ScrollViewer on every event and nudges its vertical offset.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace OfficeSuite.Framework.Wpf.Behaviors;

public static class DragDropBehavior
{
    public static readonly DependencyProperty ScrollOnDragDropProperty =
        DependencyProperty.RegisterAttached("ScrollOnDragDrop", typeof(bool), typeof(DragDropBehavior),
            new PropertyMetadata(false, HandleScrollOnDragDropChanged));

    public static bool GetScrollOnDragDrop(DependencyObject element)
    {
        if (element == null) throw new ArgumentNullException(nameof(element));
        return (bool)element.GetValue(ScrollOnDragDropProperty);
    }

    public static void SetScrollOnDragDrop(DependencyObject element, bool value)
    {
        if (element == null) throw new ArgumentNullException(nameof(element));

        element.SetValue(ScrollOnDragDropProperty, value);
    }

    private static void HandleScrollOnDragDropChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not FrameworkElement container) return;

        // Removing before adding keeps at most one handler per element, even when true is set
        // repeatedly; setting false leaves none, and elements that are not a FrameworkElement are
        // ignored.
        Unsubscribe(container);
        if (e.NewValue.Equals(true))
        {
            Subscribe(container);
        }
    }

    private static void Subscribe(FrameworkElement container)
    {
        container.PreviewDragOver += OnContainerPreviewDragOver;
    }

    private static void OnContainerPreviewDragOver(object sender, DragEventArgs e)
    {
        if (sender is not FrameworkElement container) return;

        var sv = GetFirstVisualChild<ScrollViewer>(container);
        if (sv == null)
        {
            return;
        }

        // Edge zones are 40 units tall, with a 12-unit inner zone that scrolls three times as far
        // per event. For a container 300 high: Y=20 scrolls up 1, Y=5 up 3, Y=270 down 1, Y=295
        // down 3, and Y from 40 to 260 does nothing.
        var barHeight = 40.0;
        var baseAmount = 12.0;
        var current = e.GetPosition(container).Y;

        var multipliyer = 1.0;
        var multipliyerMax = 3.0;

        if (current < barHeight)
        {
            if (current < baseAmount)
            {
                multipliyer = multipliyerMax;
            }

            sv.ScrollToVerticalOffset(sv.VerticalOffset - multipliyer);
        }
        else if (current > container.ActualHeight - barHeight)
        {
            if (current > container.ActualHeight - baseAmount)
            {
                multipliyer = multipliyerMax;
            }

            sv.ScrollToVerticalOffset(sv.VerticalOffset + multipliyer);
        }
    }

    private static void Unsubscribe(FrameworkElement container)
    {
        container.PreviewDragOver -= OnContainerPreviewDragOver;
    }

    /// <summary>
    /// Level-order BFS traversal to find first child that can be case to type T.
    /// </summary>
    /// <typeparam name="T">Type of the child.</typeparam>
    /// <param name="depObj">The container to traverse.</param>
    /// <returns>Found child or null.</returns>
    public static T? GetFirstVisualChild<T>(DependencyObject? depObj) where T : DependencyObject
    {
        if (depObj == null) return null;
        // Search is depth-first in pre-order: each child is tested, then searched recursively
        // before its next sibling, so the first match in that order wins; depObj itself is never
        // tested.
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
        {
            var child = VisualTreeHelper.GetChild(depObj, i);
            if (child is {} && child is T t)
                return t;

            var childItem = GetFirstVisualChild<T>(child);

            if (childItem != null) return childItem;
        }

        return null;
    }
}
