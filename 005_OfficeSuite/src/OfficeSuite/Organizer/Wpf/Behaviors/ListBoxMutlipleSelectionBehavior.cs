/*
 * Mirrors a ListBox's selection into a HashSet exposed as the SelectedItems dependency property,
 * so the selection can be bound. On each SelectionChanged, deselected items leave the internal set
 * and newly selected ones join it, and then that set is assigned to SelectedItems.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Xaml.Behaviors;

namespace OfficeSuite.Organizer.Wpf.Behaviors;

public class ListBoxMutlipleSelectionBehavior
    : Behavior<ListBox>
{
    public HashSet<object> SelectedItems
    {
        get => (HashSet<object>)GetValue(SelectedItemsProperty);
        set => SetValue(SelectedItemsProperty, value);
    }

    public static readonly DependencyProperty SelectedItemsProperty =
        DependencyProperty.Register(nameof(SelectedItems), typeof(HashSet<object>),
            typeof(ListBoxMutlipleSelectionBehavior), new FrameworkPropertyMetadata(OnSelectedItemsChanged));

    /// <summary>
    /// One set instance lives as long as the behavior and is updated in place. Anyone holding the
    /// reference sees later changes.
    /// </summary>
    private readonly HashSet<object> selectedItemsInternal = new();

    private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    protected override void OnAttached()
    {
        AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        base.OnAttached();
    }

    private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Removals are applied before additions, so an item listed in both ends up in the set.
        foreach (var removedItem in e.RemovedItems)
        {
            selectedItemsInternal.Remove(removedItem);
        }

        foreach (var selectedItem in e.AddedItems)
        {
            selectedItemsInternal.Add(selectedItem);
        }

        SelectedItems = selectedItemsInternal;
    }

    protected override void OnDetaching()
    {
        AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        base.OnDetaching();
    }
}
