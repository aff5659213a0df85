/*
 * A WPF ListView for the organizer list whose rows are VirtualItem objects, with level-0 items
 * acting as group headers and deeper levels as their members. Setting VirtualItemsSource points
 * ItemsSource at the source's CollectionView. The two-way Selection property holds a
 * VirtualItemSelection whose SelectedItem is bound to this list, and the SelectionChanged handler
 * adds and removes items on it as WPF reports them. PreviewKeyDown handles Space, Up, Down, Home
 * and Ctrl+A. While Shift or Ctrl+A is held, expanded groups are dropped from the selection
 * through the SelectionChange reflection wrapper, batched and committed together. Focusing the
 * selected row and the selection notification are both deferred to the dispatcher, and flags
 * collapse a burst of changes into one queued call.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Extensions;

namespace OfficeSuite.Organizer.Wpf.Controls;

public class OrganizerListView2 : ListView, IOrganizerListView, IGroupItemsContainer
{
    /// <summary>
    /// Default is null. The change callback below replaces ItemsSource each time this value
    /// changes.
    /// </summary>
    public static readonly DependencyProperty VirtualItemsSourceProperty = 
        DependencyProperty.Register("VirtualItemsSource", typeof(IVirtualItemsSource), typeof(OrganizerListView2), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnVirtualItemsSourcePropertyChanged)));

    public IVirtualItemsSource VirtualItemsSource
    {
        get => (IVirtualItemsSource)GetValue(VirtualItemsSourceProperty);
        set => SetValue(VirtualItemsSourceProperty, value);
    }

    /// <summary>
    /// For a new source, SelectedIndex is reset to -1 before ItemsSource becomes its
    /// CollectionView, so no index from the old list carries over, and then the view is refreshed.
    /// A null value, or anything that is not an IVirtualItemsSource, clears ItemsSource.
    /// </summary>
    private static void OnVirtualItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is OrganizerListView2 mailListView2 && e.NewValue is IVirtualItemsSource m)
        {
            mailListView2.SelectedIndex = -1;
            mailListView2.ItemsSource = m.CollectionView;
            m.CollectionView.Refresh();
        }
        else
        {
            ((OrganizerListView2)d).ItemsSource = null;
        }
    }

    /// <summary>
    /// Two handlers are attached to SelectionChanged and run in subscription order: the first
    /// queues focusing of the selected row, the second updates Selection and group state. Items is
    /// watched so a Reset can be reacted to.
    /// </summary>
    public OrganizerListView2()
    {
        PreviewKeyDown += MailListView_PreviewKeyDown;
        SelectionChanged += MailListView_SelectionChanged;
        SelectionChanged += MailListViewSelection_SelectionChanged;
        this.selectionChange = new SelectionChange(this);
        this.navigation = new Navigation(this);

        ((INotifyCollectionChanged)Items).CollectionChanged += OrganizerListView_CollectionChanged;
    }

    private void OrganizerListView_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Only Reset is acted on, such as after a view Refresh or an ItemsSource swap. Adds,
        // removes and moves leave Items alone, and on Reset the RemoveFilterCallback extension is
        // called on Items.
        if (e.Action is NotifyCollectionChangedAction.Reset)
        {
            Items.RemoveFilterCallback();
        }
    }

    /// <summary>
    /// Every row container is an OrganizerListViewItem, which adds Left/Right expand and collapse
    /// for group header rows.
    /// </summary>
    protected override DependencyObject GetContainerForItemOverride()
    {
        return new OrganizerListViewItem();
    }

    /// <summary>
    /// True while a deferred FocusSelectedItem call is queued, so a burst of SelectionChanged
    /// events queues only one.
    /// </summary>
    private bool focusSelectedItemInvoked;

    private void MailListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (!focusSelectedItemInvoked)
        {
            focusSelectedItemInvoked = true;

            // The flag is cleared as the queued callback starts, so a change arriving while
            // FocusSelectedItem awaits queues another call. Passing false moves focus only if
            // focus is already in the list or on a Window.
            Application.Current.Dispatcher.InvokeAsync(async () =>
            {
                focusSelectedItemInvoked = false;
                await FocusSelectedItem(false);
            });
        }
    }

    private readonly Navigation navigation;

    private void MailListView_PreviewKeyDown(Object sender, KeyEventArgs e)
    {
        //Space moves to the next item if ctrl is not pressed
        if (e.Key is Key.Space && !IsCtrlPressed())
        {
            // A synthetic PreviewKeyDown for Down is raised on the focused element. Because that
            // event tunnels through this list on its way there, it comes back into this handler as
            // Down and takes the navigation path.
            Key key = Key.Down;
            Keyboard.FocusedElement.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(this), 0, key) { RoutedEvent = Keyboard.PreviewKeyDownEvent });
            e.Handled = true;
            return;
        }

        // With Alt held, WPF reports the key as Key.System, so the physical Down key state is
        // checked instead. The same applies to Up below.
        if (e.Key is Key.Down ||
            (e.Key is Key.System && Keyboard.IsKeyDown(Key.Down)))
        {
            this.navigation.NavigateToNext(e);
            e.Handled = true;
            return;
        }

        if (e.Key is Key.Up ||
            (e.Key is Key.System && Keyboard.IsKeyDown(Key.Up)))
        {
            this.navigation.NavigateToPrev(e);
            e.Handled = true;
            return;
        }

        // Items is an ItemCollection, which derives from CollectionView, so this moves the view's
        // current item to index 0. The key is marked handled so the ListView's own Home handling
        // does not run.
        if (e.Key is Key.Home)
        {
            ((System.Windows.Data.CollectionView)Items)?.MoveCurrentToFirst();
            e.Handled = true;
            return;
        }

        // When the selected item is an expanded group, current moves to the first following row
        // that is not an expanded group header. The event is not marked handled, so the ListView's
        // own select-all still runs.
        if (e.Key == Key.A && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
        {
            VirtualItem? selectedItem = SelectedItem as VirtualItem;
            if (selectedItem is not null && this.IsGroup(selectedItem) && selectedItem.IsExpanded == true && Items != null)
            {
                // FindNextItemIndex returns its start index when nothing qualifies. With no
                // focused row (-1) and no match the result is -1 and the move is skipped.
                int skipGroupsIndex = FindNextItemIndex(FocusedItemIndex, includeGroups: false, includeParent: true);

                if (skipGroupsIndex > -1)
                {
                    Items.MoveCurrentToPosition(skipGroupsIndex);
                }
            }
        }
    }

    private bool IsShiftPressed()
    {
        return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
    }

    private bool IsCtrlPressed()
    {
        return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
    }

    /// <summary>
    /// Index of item who has currently keyboard focus
    /// </summary>
    public int FocusedItemIndex
    {
        get
        {
            // The result is -1 when keyboard focus is not on a ListBoxItem, for example on a
            // control inside a row or outside the list. The container is mapped back to its data
            // item, and that item's position in Items is returned.
            var focusedItemIndex = -1;

            if (Keyboard.FocusedElement is ListBoxItem focusedItem)
            {
                var focusedData = ItemContainerGenerator.ItemFromContainer(focusedItem);
                focusedItemIndex = Items.IndexOf(focusedData);
            }
            return focusedItemIndex;
        }
    }

    /// <summary>
    /// Scans forward from currentIndex+1 and returns the first index passing both filters, or
    /// currentIndex unchanged if none does. With includeGroups false, expanded level-0 items are
    /// skipped unless they are SelectedItem. With includeParent false, expanded level-1 items are
    /// skipped. Example: rows [expanded group, item, item], currentIndex -1, includeGroups false,
    /// includeParent true: the result is 1.
    /// </summary>
    public int FindNextItemIndex(int currentIndex, bool includeGroups, bool includeParent)
    {
        for (int nextIndex = currentIndex + 1; nextIndex < Items.Count; nextIndex++)
        {
            VirtualItem? nextItem = Items[nextIndex] as VirtualItem;
            if ((includeGroups || !IsGroup(nextItem) || (IsGroup(nextItem) && !nextItem.IsExpanded) || (nextItem == SelectedItem)) &&
                (includeParent || !nextItem.IsExpanded || nextItem.Level != 1))
            {
                currentIndex = nextIndex;
                break;
            }
        }
        return currentIndex;
    }

    /// <summary>
    /// Groups are exactly the level-0 items.
    /// </summary>
    private bool IsGroup(VirtualItem? item) => item.Level == 0;

    /// <summary>
    /// Backward version of FindNextItemIndex with the same filters, returning currentIndex when
    /// nothing matches. When currentIndex is 0 or 1, prevIndex is at most 0 and the result is 0
    /// without any filter being checked. For example, from index 1 it returns 0 even when row 0 is
    /// an expanded group.
    /// </summary>
    public int FindPrevItemIndex(int currentIndex, bool includeGroups, bool includeParent)
    {
        var prevIndex = currentIndex - 1;
        if (prevIndex <= 0)
        {
            currentIndex = 0;
        }
        else
        {
            for (int i = prevIndex; i >= 0; i--)
            {
                VirtualItem? prevItem = Items[i] as VirtualItem;
                if ((includeGroups || !IsGroup(prevItem) || (IsGroup(prevItem) && !prevItem.IsExpanded) || (prevItem == SelectedItem)) &&
                    (includeParent || !prevItem.IsExpanded || prevItem.Level != 1))
                {
                    currentIndex = i;
                    break;
                }
            }
        }
        return currentIndex;
    }

    /// <summary>
    /// Focus is set at once only when the hosting window is active. Otherwise a one-shot Activated
    /// handler, which unsubscribes itself first, applies it the next time the window activates.
    /// With no hosting window nothing happens.
    /// </summary>
    public void FocusItem(IInputElement inputElement)
    {
        var window = Window.GetWindow(this);
        if (window != null)
        {
            if (window.IsActive == true)
            {
                Keyboard.Focus(inputElement);
            }
            else
            {
                EventHandler? activated = null;
                activated = (s, e) =>
                {
                    window.Activated -= activated;
                    Keyboard.Focus(inputElement);
                };
                window.Activated += activated;
            }
        }
    }

    /// <summary>
    /// Acts only when exactly one item is selected. A row with no container yet is scrolled to with
    /// the ScrollIntoViewAsync extension and looked up again; if there is still no container,
    /// nothing is focused. With forceKeyboardFocus false, focus moves only when it is already
    /// inside the list or on the window, so selection changes made elsewhere do not pull focus
    /// here.
    /// </summary>
    public async Task FocusSelectedItem(bool forceKeyboardFocus = true)
    {
        //If we have already items in the list and one of them is selected
        if (Items.Count > 0 && SelectedItems.Count == 1)
        {
            //Try to get the selected item container
            //If the container is not generated
            //Scroll the item into view so that the item container will be generated
            if (ItemContainerGenerator.ContainerFromItem(SelectedItem) is not ListBoxItem selectedItem)
            {
                await this.ScrollIntoViewAsync(SelectedItem);
                selectedItem = ItemContainerGenerator.ContainerFromItem(SelectedItem) as ListBoxItem;
            }

            //If the item is not focused
            if (selectedItem?.IsFocused == false)
            {
                if (forceKeyboardFocus)
                {
                    FocusItem(selectedItem);
                }
                else if (IsKeyboardFocusWithin || Keyboard.FocusedElement is Window)
                {
                    FocusItem(selectedItem);
                }
            }
        }
    }

    public VirtualItemSelection? Selection
    {
        get => (VirtualItemSelection?)GetValue(SelectionProperty);
        set => SetValue(SelectionProperty, value);
    }

    /// <summary>
    /// Bindings on Selection default to two-way, so a replacement object set here flows back to the
    /// bound source.
    /// </summary>
    public static readonly DependencyProperty SelectionProperty =
        DependencyProperty.Register(nameof(Selection), typeof(VirtualItemSelection),
            typeof(OrganizerListView2), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                new PropertyChangedCallback(OnSelectionPropertyChanged)));

    /// <summary>
    /// Moves the SelectGroupItemsRequested subscription from the old selection object to the new
    /// one. It then binds SelectedItem to the new object's SelectedItem; Selector.SelectedItem
    /// binds two-way by default, so both stay in step. A null new value clears that binding.
    /// </summary>
    private static void OnSelectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var newSelectionInfo = (VirtualItemSelection?)e.NewValue;
        var oldSelectionInfo = (VirtualItemSelection?)e.OldValue;
        var listView = d as OrganizerListView2;

        if (oldSelectionInfo != null)
        {
            oldSelectionInfo.SelectGroupItemsRequested -= listView.SelectionInfo_SelectGroupItemsRequested;
        }
        if (listView != null && newSelectionInfo != null)
        {
            newSelectionInfo.SelectGroupItemsRequested += listView.SelectionInfo_SelectGroupItemsRequested;

            var binding = new Binding()
            {
                Source = newSelectionInfo,
                Path = new PropertyPath(nameof(VirtualItemSelection.SelectedItem))
            };
            listView.SetBinding(SelectedItemProperty, binding);
        }
        else if (listView != null)
        {
            BindingOperations.ClearBinding(listView, SelectedItemProperty);
        }
    }

    /// <summary>
    /// Selects all group items when corresponding event is raised
    /// </summary>
    private void SelectionInfo_SelectGroupItemsRequested(object sender, VirtualItem item)
    {
        AddItemsToSelection(item);
    }

    /// <summary>
    /// Expands collapsed groups in selected group
    /// </summary>
    public void ExpandCollapsedGroupsInSelection()
    {
        Selection.ExpandSelectedGroups();
    }

    /// <summary>
    /// Selects items in selected group
    /// </summary>
    public void SelectGroupItems()
    {
        Selection.SelectGroupItems();
    }

    /// <summary>
    /// Called after OnItemsRemovedFromSelection with the items WPF just selected, and each one is
    /// added to Selection. A selected group gets a PropertyChanged subscription, so expanding it
    /// later pulls its children in. In Shift or Ctrl+A mode, an already expanded group is queued
    /// for unselecting. Overrides receive the shared sets and may add to them before they are
    /// applied.
    /// </summary>
    protected virtual void OnItemsAddedToSelection(
        IList addedItems,
        VirtualItem? currentlyFocusedItem,
        VirtualItem? lastFocusedItem,
        bool shouldUnselectGroups,
        HashSet<VirtualItem> itemsToUnselect,
        HashSet<VirtualItem> itemsToSelect)
    {
        foreach (var item in addedItems.OfType<VirtualItem>())
        {
            Selection?.Add(item);

            if (item.Level == 0)
            {
                item.PropertyChanged += Group_PropertyChanged;

                ///Unexpand the group if a user gets in single selection or make swipe selection
                if (shouldUnselectGroups && item.IsExpanded == true)
                {
                    itemsToUnselect.Add(item);
                }
            }
        }
    }

    /// <summary>
    /// Removes each item from Selection and detaches the group handler, so a deselected group no
    /// longer adds its children when it is expanded.
    /// </summary>
    protected virtual void OnItemsRemovedFromSelection(
        IList removedItems,
        VirtualItem? currentlyFocusedItem,
        VirtualItem? lastFocusedItem,
        bool shouldUnselectGroups,
        HashSet<VirtualItem> itemsToUnselect,
        HashSet<VirtualItem> itemsToSelect)
    {
        foreach (var item in removedItems.OfType<VirtualItem>())
        {
            Selection?.Remove(item);

            if (item.Level == 0)
            {
                item.PropertyChanged -= Group_PropertyChanged;
            }
        }
    }

    /// <summary>
    /// selectionChangeRaised collapses NotifyForSelectionChanged calls the way
    /// focusSelectedItemInvoked collapses focus calls. lastFocusedItem is the row that had focus at
    /// the previous Shift or Ctrl+A change; it is only updated in that mode.
    /// </summary>
    private bool selectionChangeRaised;
    private VirtualItem? lastFocusedItem;
    /// <summary>
    /// Wraps the base Selector's non-public selection batch, so changes made outside WPF's own
    /// selection logic can be grouped and committed.
    /// </summary>
    private readonly SelectionChange selectionChange;

    private void MailListViewSelection_SelectionChanged(Object sender, SelectionChangedEventArgs e)
    {
        HashSet<VirtualItem> itemsToUnselect = new HashSet<VirtualItem>();
        HashSet<VirtualItem> itemsToSelect = new HashSet<VirtualItem>();
        ListBoxItem? focusedContainer = Keyboard.FocusedElement as ListBoxItem;
        VirtualItem? currentlyFocusedItem = null;

        bool shouldUnselectGroups = ShouldUnselectGroups();

        // Newly selected items whose Data is still null are passed to the source for loading
        // before the bookkeeping below runs.
        VirtualItemsSource?.LoadItemsData(e.AddedItems.OfType<VirtualItem>().Where(item => item.Data == null));

        if (focusedContainer != null)
        {
            currentlyFocusedItem = ItemContainerGenerator.ItemFromContainer(focusedContainer) as VirtualItem;
        }

        // Removal is processed before addition. The finally block still queues the group
        // adjustments and advances lastFocusedItem if an override throws.
        try
        {
            OnItemsRemovedFromSelection(e.RemovedItems, currentlyFocusedItem, this.lastFocusedItem, shouldUnselectGroups, itemsToUnselect, itemsToSelect);

            OnItemsAddedToSelection(e.AddedItems, currentlyFocusedItem, this.lastFocusedItem, shouldUnselectGroups, itemsToUnselect, itemsToSelect);
        }
        finally
        {
            // In Shift or Ctrl+A mode three adjustments are made. A previously focused expanded
            // group that focus has left is unselected unless it is SelectedItem. A focused group
            // is kept selected, except on Ctrl+A. On Ctrl+A, every expanded selected group is
            // unselected.
            if (shouldUnselectGroups)
            {
                if (this.lastFocusedItem != currentlyFocusedItem)
                {
                    if (this.lastFocusedItem?.Level == 0)
                    {
                        if (this.lastFocusedItem?.IsExpanded == true && this.lastFocusedItem != SelectedItem)
                        {
                            itemsToUnselect.Add(this.lastFocusedItem);
                        }
                    }
                }

                bool isSelectingAll = IsSelectingAll();

                if (currentlyFocusedItem?.Level == 0 && !isSelectingAll)
                {
                    itemsToSelect.Add(currentlyFocusedItem);
                }

                if (isSelectingAll && Selection != null)
                {
                    foreach (var group in Selection.GetSelectedGroups())
                    {
                        if (group.IsExpanded)
                        {
                            itemsToUnselect.Add(group);
                        }
                    }
                }

                this.lastFocusedItem = currentlyFocusedItem;

                // Queued at Send, the highest dispatcher priority, so it runs after this handler
                // returns and ahead of lower-priority work. An item in both sets is dropped from
                // both. Example: select {G} and unselect {G, H} selects nothing and unselects only
                // H.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    MakeSelection(itemsToSelect.Except(itemsToUnselect), itemsToUnselect.Where(item => !itemsToSelect.Contains(item)));
                }, System.Windows.Threading.DispatcherPriority.Send);
            }
        }

        // Only one notification is queued per burst of changes, and the flag is cleared when it
        // runs.
        if (!selectionChangeRaised)
        {
            selectionChangeRaised = true;
            //Raise the event after all bindings has been updated
            //so that we can trigger changes over updated collections
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                selectionChangeRaised = false;
                Selection?.NotifyForSelectionChanged();
            });
        }
    }

    /// <summary>
    /// Selects first, then unselects, and commits once, so every change lands in one Begin/End
    /// batch. With both sequences empty, no batch is started and Commit does nothing.
    /// </summary>
    protected void MakeSelection(IEnumerable<object> itemsToAddToSelection, IEnumerable<object> itemsToRemoveFromSelection)
    {
        foreach (var item in itemsToAddToSelection)
        {
            selectionChange.Select(item);
        }

        foreach (var item in itemsToRemoveFromSelection)
        {
            selectionChange.Unselect(item);
        }

        selectionChange.Commit();
    }

    /// <summary>
    /// Reads the live keyboard state rather than the event that caused the change. It is therefore
    /// true for any selection change made while Ctrl and A are down.
    /// </summary>
    private bool IsSelectingAll()
    {
        return Keyboard.IsKeyDown(Key.A) && Keyboard.Modifiers.HasFlag(ModifierKeys.Control);
    }

    /// <summary>
    /// True while Shift is held or during Ctrl+A, so it covers every case IsSelectingAll does.
    /// </summary>
    private bool ShouldUnselectGroups()
    {
        return Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) ||
            (Keyboard.Modifiers.HasFlag(ModifierKeys.Control) && Keyboard.IsKeyDown(Key.A));
    }

    /// <summary>
    /// Null or non-group input is ignored. The group's children from the source are selected in one
    /// batch. Commit sits in finally so the wrapper is not left mid-batch if GetGroupChildren or a
    /// select throws.
    /// </summary>
    private void AddItemsToSelection(VirtualItem group)
    {
        if (group?.Level == 0)
        {
            try
            {
                selectionChange.Select(VirtualItemsSource.GetGroupChildren(group));
            }
            finally
            {
                selectionChange.Commit();
            }
        }
    }

    /// <summary>
    /// Only selected groups are subscribed, so this fires when a selected group's IsExpanded
    /// changes. On expand, the children are added unless the selection is single and its item is
    /// level 0. Collapsing removes nothing here.
    /// </summary>
    private void Group_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(VirtualItem.IsExpanded))
        {
            var item = sender as VirtualItem;
            if (item?.IsExpanded == true)
            {
                if (Selection?.IsSingleSelection != true || Selection.SelectedItem.Level > 0)
                {
                    AddItemsToSelection(item);
                }
            }
        }
    }

    public void MakeSingleSelection(ListBoxItem item)
    {
        selectionChange.MakeSingleSelection(item);
    }

    /// <summary>
    /// Sets the ListBox anchor used for range selection to Items[index] once that item has a
    /// container. Otherwise it waits for a StatusChanged that reports ContainersGenerated with a
    /// container for the item, then unsubscribes. The task completes only then, so it stays pending
    /// while the item has no container.
    /// </summary>
    protected async Task SetAnchorItemAsync(int index)
    {
        var tcs = new TaskCompletionSource<object?>();

        var anchorItem = Items[index];

        EventHandler? statusChangedHandler = null;
        statusChangedHandler = (ss, ee) =>
        {
            if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
            {
                if (ItemContainerGenerator.ContainerFromItem(anchorItem) != null)
                {
                    ItemContainerGenerator.StatusChanged -= statusChangedHandler;
                    AnchorItem = anchorItem;
                    tcs.SetResult(null);
                }
            }
        };

        if (ItemContainerGenerator.ContainerFromItem(anchorItem) == null)
        {
            ItemContainerGenerator.StatusChanged += statusChangedHandler;
            //Wait until AnchorItem is set
            await tcs.Task;
        }
        else
        {
            AnchorItem = anchorItem;
            tcs.SetResult(null);
        }
    }

    /// <summary>
    /// Explicit implementation that exposes the base ItemCollection through IOrganizerListView.
    /// </summary>
    System.Windows.Controls.ItemCollection IOrganizerListView.Items => Items;
}
