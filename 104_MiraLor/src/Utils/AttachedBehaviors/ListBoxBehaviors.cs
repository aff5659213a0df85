/*
 * Two attached bool switches change how list elements react to mouse presses.
 * ChangeSelectionOnClick defaults to false; when true, a left press on an element selects the
 * nearest ListBoxItem above it. ChangeSelectionOnRightClick defaults to true; setting it to false
 * swallows right presses in the tunnelling phase. Both callbacks act only on FrameworkElement
 * targets and add or remove one static handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
namespace MiraLor.Utils.AttachedBehaviors;

[CreateModuleInterface]
public static class ListBoxBehaviors
{
    public static bool GetChangeSelectionOnClick(System.Windows.DependencyObject obj)
    {
        return (bool)obj.GetValue(ChangeSelectionOnClickProperty);
    }

    public static void SetChangeSelectionOnClick(System.Windows.DependencyObject obj, bool value)
    {
        obj.SetValue(ChangeSelectionOnClickProperty, value);
    }

    public static readonly System.Windows.DependencyProperty ChangeSelectionOnRightClickProperty =
        System.Windows.DependencyProperty.RegisterAttached("ChangeSelectionOnRightClick",
            typeof(bool), typeof(ListBoxBehaviors),
            new System.Windows.PropertyMetadata(true,
                OnChangeSelectionOnRightClickChanged));

    public static bool GetChangeSelectionOnRightClick(System.Windows.DependencyObject obj)
    {
        return (bool)obj.GetValue(ChangeSelectionOnRightClickProperty);
    }

    public static void SetChangeSelectionOnRightClick(System.Windows.DependencyObject obj, bool value)
    {
        obj.SetValue(ChangeSelectionOnRightClickProperty, value);
    }

    /// <summary>
    /// The handler is added for the false value, not for true. With the default of true nothing is
    /// subscribed, and setting false and then true again removes the handler.
    /// </summary>
    private static void OnChangeSelectionOnRightClickChanged(System.Windows.DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is FrameworkElement item)
        {
            if ((bool)e.NewValue == false)
            {
                item.PreviewMouseRightButtonDown += List_PreviewMouseRightButtonDown;
            }
            else
            {
                item.PreviewMouseRightButtonDown -= List_PreviewMouseRightButtonDown;
            }
        }
    }

    /// <summary>
    /// Marking the preview event handled stops the right press from routing any further, so neither
    /// the item nor the ListBox reacts to it.
    /// </summary>
    private static void List_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
    {
        // The MouseButtonUp is not triggered if the right click is not released on the ListBoxItem.
        // The ListBox will handle the selection on right click if the click was performed inside the ListBox but not on items.
        e.Handled = true;
    }

    public static readonly System.Windows.DependencyProperty ChangeSelectionOnClickProperty =
        System.Windows.DependencyProperty.RegisterAttached("ChangeSelectionOnClick",
            typeof(bool), typeof(ListBoxBehaviors),
            new System.Windows.PropertyMetadata(false,
                OnChangeSelectionOnClickChanged));

    private static void OnChangeSelectionOnClickChanged(System.Windows.DependencyObject d,
        System.Windows.DependencyPropertyChangedEventArgs e)
    {
        if (d is FrameworkElement item)
        {
            if (((bool)e.NewValue) == true)
            {
                item.PreviewMouseLeftButtonDown += Element_MouseLeftButtonDown;
            }
            else
            {
                item.PreviewMouseLeftButtonDown -= Element_MouseLeftButtonDown;
            }
        }
    }

    /// <summary>
    /// Runs in the preview phase, before the item's own press handling. The attached element can
    /// sit anywhere inside an item, because the lookup searches its ancestors. The event is not
    /// marked handled, so the press still reaches the element.
    /// </summary>
    private static void Element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (sender is FrameworkElement item)
        {
            if (item.ParentOfType<ListBoxItem>() is { } listBoxItem)
            {
                listBoxItem.IsSelected = true;
            }
        }
    }
}
