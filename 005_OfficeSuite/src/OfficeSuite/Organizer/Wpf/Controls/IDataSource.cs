/*
 * Source behind a list control: focused item, selected items and groups, and a selection-change
 * notifier.
 */
namespace OfficeSuite.Organizer.Wpf.Controls
{
    using System.Collections;

    internal interface IDataSource
    {
        IListViewDataItem FocusedItem { get; set; }

        IList SelectedItem { get; }

        IList SelectedGroups { get; }

        void NotifyForSelectionChange();
    }
}
