/*
 * Code-behind for the address book grid. It links the view model's delete-confirmation and meeting
 * requests to dialog actions. It copies the grid selection into the view model and changes how two
 * columns sort. The checkbox column keeps the grid's normal sort, while the icon column uses a
 * custom comparer that only moves group entries to the top or bottom. Pressing Enter in the search
 * box moves focus from the selected row onward.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OfficeSuite.Contacts.Wpf.ViewModels.Addressbook;
using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Contacts.Wpf.Views;

/// <summary>
/// Interaction logic for AddressbookView.xaml
/// </summary>
public partial class AddressbookView : UserControlBase
{
    public AddressbookView()
    {
        InitializeComponent();
        // A delete asks first; a new meeting with the checked entries opens the event creator.
        InteractionTriggers.Follow<AddressbookViewModel>(this,
            (viewModel => viewModel.ConfirmDeleteContactInteraction, new OfficeSuite.Organizer.Wpf.Actions.ShowSimpleMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNo }),
            (viewModel => viewModel.CreateMeeting, InteractionTriggers.CreateEventAction()));
    }

    /// <summary>
    /// Defaults to Collapsed. IconColumnVisibility has no initializer, so it starts as Visible,
    /// which is the enum's zero value.
    /// </summary>
    public Visibility CheckboxColumnVisibility { get; set; } = Visibility.Collapsed;
    public Visibility IconColumnVisibility { get; set; }

    /// <summary>
    /// Builds a new list from the grid's selected items on every change rather than editing the old
    /// one, and casts each item to AddressbookEntryViewModel.
    /// </summary>
    private void AddressbookGrid_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        ((AddressbookViewModel)DataContext).SelectedEntries =
            AddressBookGrid.SelectedItems
                .Cast<AddressbookEntryViewModel>()
                .ToList();
    }

    private void AddressbookGrid_OnSorting(object sender, DataGridSortingEventArgs e)
    {
        if (e.Column.SortMemberPath == "IsChecked")
        {
            // The direction is only set when the column has none yet. The event is not marked
            // handled, so the grid's normal sort still runs after this.
            if (e.Column.SortDirection == null)
                e.Column.SortDirection = ListSortDirection.Descending;
        }
        else if (e.Column == IconColumn)
        {
            // Handled stops the grid's normal sort, so the direction is toggled here: Ascending
            // becomes Descending, and Descending or null becomes Ascending.
            e.Handled = true;
            e.Column.SortDirection = e.Column.SortDirection == ListSortDirection.Ascending
                ? ListSortDirection.Descending
                : ListSortDirection.Ascending;

            // Setting CustomSort on the default view replaces any SortDescriptions on it, so
            // sorting by this column drops earlier column sorts.
            var collectionView = (ListCollectionView)CollectionViewSource.GetDefaultView(AddressBookGrid.ItemsSource);

            collectionView.CustomSort = Comparer<AddressbookEntryViewModel>.Create(
                (entry1, entry2) =>
                {
                    // The comparer reads the column's direction on each call and only separates
                    // group entries from other entries. For example, with Ascending, a group
                    // compared to a contact gives -1, so groups come first; with Descending,
                    // groups go last.
                    if (entry1.GetType() == entry2.GetType()) return 0;

                    if (entry1 is GroupEntryViewModel)
                    {
                        return e.Column.SortDirection == ListSortDirection.Ascending ? -1 : 1;
                    }

                    if (entry2 is GroupEntryViewModel)
                    {
                        return e.Column.SortDirection == ListSortDirection.Ascending ? 1 : -1;
                    }

                    // Two entries of different types where neither is a group count as equal.
                    return 0;
                });
        }
    }

    private void SearchTextBox_OnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            // Without a selected row, Enter does nothing except get marked handled below.
            if (AddressBookGrid.SelectedItem != null)
            {
                AddressBookGrid.ScrollIntoView(AddressBookGrid.SelectedItem);
                ((DataGridRow)AddressBookGrid.ItemContainerGenerator.ContainerFromItem(
                    AddressBookGrid.SelectedItem)).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }

            // Enter is always consumed here, whether or not a row was selected.
            e.Handled = true;
        }
    }
}
