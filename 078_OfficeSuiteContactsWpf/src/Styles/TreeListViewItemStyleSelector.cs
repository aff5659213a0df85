/*
 * Chooses the style for each account tree item by looking at the Model of the AccountItemNode it
 * wraps. Folder view models get FolderItemDataStyle and account item view models get
 * RootItemDataStyle. Items that are not AccountItemNode, or whose Model is null, fall through to
 * null.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Contacts.Wpf.Styles
{
    /// <summary>
    /// Selects the style of account tree items.
    /// </summary>
    public class TreeListViewItemStyleSelector : StyleSelector
    {
        /// <summary>
        /// Style for folder items in tree view.
        /// </summary>
        public Style FolderItemDataStyle { get; set; }

        public Style RootItemDataStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            var accountNode = item as AccountItemNode;
            var itemViewModel = accountNode?.Model;

            if (itemViewModel is Controls.TreeView.ContactsFolderViewModel)
            {
                return FolderItemDataStyle;
            }
            else if (itemViewModel is Controls.TreeView.ContactsAccountItemViewModel)
            {
                return RootItemDataStyle;
            }

            // Returning null means no style is selected for this container.
            return null;
        }
    }
}
