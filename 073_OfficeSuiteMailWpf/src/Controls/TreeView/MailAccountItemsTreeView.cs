using System;
using CommonServiceLocator;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Mail.Wpf.Controls.TreeView
{
    /// <summary>
    /// The mail flavour of the account tree: it follows the tree events registered under the name
    /// of AccountType.Mail and, when nothing is selected once an account has loaded, selects its
    /// inbox.
    /// </summary>
    public class MailAccountItemsTreeView : AccountItemsTreeView
    {
        public MailAccountItemsTreeView() : base(
            ServiceLocator.Current.GetInstance<IObservable<TreeEventArgs>>(AccountType.Mail.ToString()),
            ServiceLocator.Current.GetInstance<ILayoutSettings>(),
            MainLayoutType.Mail)
        {
        }

        /// <summary>
        /// The inbox, falling back to the data source's root when the account has none.
        /// </summary>
        protected override void SelectDefaultItem(AccountItemsDataSource dataSource)
        {
            var defaultItem = (OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode)dataSource.GetNodeByFolderFlags(FolderFlags.Inbox) ?? dataSource.Root;

            if (defaultItem != null)
            {
                defaultItem.IsSelected = true;
                FocusNode(defaultItem);
            }
        }
    }
}
