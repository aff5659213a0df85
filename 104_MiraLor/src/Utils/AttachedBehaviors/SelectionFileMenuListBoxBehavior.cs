/*
 * Coordinates a ListBox of file-menu items so that only selectable items stay selected. Selecting
 * a selectable item scrolls it into view, runs its ActivateCommand and runs DeactivateCommand on
 * the items that lost selection. Clicking a non-selectable item, or pressing Space or Enter on it,
 * runs its ActivateCommand and marks the event handled, so the ListBox does not select it. If
 * selection still lands on a non-selectable item, the behavior moves it back to the last selected
 * index or to the first selectable one. The isResetting flag keeps that programmatic change from
 * activating anything. Focus moves to the selected item's container when the list loads or becomes
 * visible.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using MiraLor.Controls.FileMenuWindow.ViewModels;

namespace MiraLor.Utils.AttachedBehaviors;

public class SelectionFileMenuListBoxBehavior : Behavior<ListBox>
{
    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command",
        typeof(ICommand),
        typeof(SelectionFileMenuListBoxBehavior));

    /// <summary>
    /// The index of the last accepted selection, or -1 when there is none. It is only checked
    /// against the bounds of Items, not against which item now sits there.
    /// </summary>
    private int lastSelectedIndex;
    /// <summary>
    /// True from a programmatic revert until the SelectionChanged that revert raises; that call
    /// clears it.
    /// </summary>
    private bool isResetting;

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    protected override void OnAttached()
    {
        base.OnAttached();

        lastSelectedIndex = -1;
        AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
        AssociatedObject.PreviewMouseDown += AssociatedObject_PreviewMouseDown;
        AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        AssociatedObject.IsVisibleChanged += AssociatedObject_IsVisibleChanged;
        AssociatedObject.Loaded += AssociatedObject_Loaded;
        InitializeSelectedItemIfNeeded();
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
        AssociatedObject.PreviewMouseDown -= AssociatedObject_PreviewMouseDown;
        AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        AssociatedObject.IsVisibleChanged -= AssociatedObject_IsVisibleChanged;
        AssociatedObject.Loaded -= AssociatedObject_Loaded;
    }

    private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Matches only when the focused container itself raised the key, which is the case during
        // keyboard navigation.
        if (e.OriginalSource is ListBoxItem item)
        {
            if (e.Key == Key.Space || e.Key == Key.Enter)
            {
                if (item.DataContext is IFileMenuItem menuItem)
                {
                    if (!menuItem.IsSelectable)
                    {
                        menuItem.ActivateCommand.Execute(null);
                        e.Handled = true;
                    }

                    // Runs for selectable and non-selectable items alike.
                    menuItem.OnUserInteraction();
                }
            }
        }
    }

    private void AssociatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if (e.OriginalSource is not FrameworkElement elementClicked)
            return;

        // Elements inside an item template inherit the item's DataContext, so a click on any inner
        // element reaches this branch.
        if (elementClicked.DataContext is IFileMenuItem menuItem)
        {
            if (!menuItem.IsSelectable)
            {
                menuItem.ActivateCommand.Execute(null);
                e.Handled = true;
            }

            menuItem.OnUserInteraction();
        }
    }

    private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (sender is not ListBox listBox)
            return;

        SelectionChangedCore(listBox, e.RemovedItems);
    }

    private void SelectionChangedCore(ListBox listBox, IList removedItems)
    {
        // Nothing is selected. Removed items are deactivated only if the user caused this, and not
        // if it came from a revert.
        if (listBox.SelectedIndex == -1)
        {
            if (!isResetting)
                DeactivatePreviousSelection(removedItems);

            isResetting = false;
            lastSelectedIndex = listBox.SelectedIndex;
            return;
        }

        if (listBox.SelectedItem is IFileMenuItem selectedFileMenuItem && selectedFileMenuItem.IsSelectable)
        {
            if (!isResetting)
            {
                listBox.ScrollIntoView(selectedFileMenuItem);
                selectedFileMenuItem.ActivateCommand.Execute(null);
                DeactivatePreviousSelection(removedItems);
            }

            isResetting = false;
            lastSelectedIndex = listBox.SelectedIndex;
            return;
        }

        //revert to a selectable index
        int newSelectedIndex = lastSelectedIndex >= 0 && lastSelectedIndex < listBox.Items.Count ? lastSelectedIndex : FirstSelectableIndex(listBox);
        if (listBox.SelectedIndex != newSelectedIndex)
        {
            isResetting = true;
            listBox.SelectedIndex = newSelectedIndex;
        }
    }

    private static int FirstSelectableIndex(ListBox listBox)
    {
        // Returns -1 when no item is selectable.
        for (int i = 0; i < listBox.Items.Count; i++)
        {
            if (listBox.Items[i] is IFileMenuItem item && item.IsSelectable)
                return i;
        }

        return -1;
    }

    private void DeactivatePreviousSelection(IList removedItems)
    {
        // Items that are not IFileMenuItem are skipped.
        var itemsToDeactivate = removedItems.OfType<IFileMenuItem>();
        foreach (var itemToDeactivate in itemsToDeactivate)
        {
            itemToDeactivate.DeactivateCommand.Execute(null);
        }
    }

    private void AssociatedObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        //when switching between ribbon and file menu, we set focus to selected item
        if (sender is ListBox listBox && (bool)e.NewValue && listBox.IsLoaded)
        {
            FocusSelectedItem(listBox);
        }
    }

    private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
    {
        FocusSelectedItem((ListBox)sender);
    }

    private void FocusSelectedItem(ListBox listBox)
    {
        if (listBox.SelectedItem != null)
        {
            // The container can be null when it has not been generated yet; in that case nothing
            // is focused.
            var container = (ListBoxItem)listBox.ItemContainerGenerator.ContainerFromItem(listBox.SelectedItem);
            if (container != null && container.IsLoaded)
            {
                if (container.IsVisible)
                {
                    container.Focus();
                }
                else
                {
                    // Focus is deferred until the container becomes visible. A disabled container
                    // also waits for IsEnabledChanged, which focuses it and selects it again.
                    container.IsVisibleChanged += Item_IsVisibleChanged;
                    if (!container.IsEnabled)
                    {
                        container.IsEnabledChanged += Item_IsEnabledChanged;
                    }
                }
            }
        }
    }

    private void Item_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is UIElement container)
        {
            if ((bool)e.NewValue)
            {
                container.Focus();
            }

            // The handler removes itself on the first change, whether that change showed or hid
            // the item.
            container.IsVisibleChanged -= Item_IsVisibleChanged;
        }
    }

    private void Item_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is UIElement container)
        {
            if ((bool)e.NewValue)
            {
                container.Focus();
                ((ListBoxItem)container).IsSelected = true;
            }

            // Like the visibility handler, this one fires once, and it selects the container only
            // when it became enabled.
            container.IsEnabledChanged -= Item_IsEnabledChanged;
        }
    }

    /// <summary>
    /// From Microsoft source: If AssociatedObject.SelectedIndex is != -1 at attachment its AssociatedObject.SelectionChanged method will not be called.
    /// </summary>
    private void InitializeSelectedItemIfNeeded()
    {
        // When the ListBox already has a selection at attach time, the same activation path runs
        // for it, so its ActivateCommand runs without any user action.
        if (AssociatedObject.SelectedIndex != -1)
        {
            //there is no removed item, so we don't pass removedItems
            SelectionChangedCore(AssociatedObject, new Collection<object>());
        }
    }
}
