/*
 * Orders account tree nodes for sorting: special folders come first, in the order Inbox, Sent,
 * Trash, Drafts, Junk, Archive, and account roots share Inbox's rank. Every other item ranks last.
 * Ties fall back to Name and then to Id.
 */
using System.Collections.Generic;

namespace OfficeSuite.Mail.Wpf.Controls.TreeView
{
    public class AccountItemNodeComparer : IComparer<OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode>
    {
        public int Compare(OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode x, OfficeSuite.Controls.Wpf.SharpTreeView.SharpTreeNode y)
        {
            // Stays 0 unless both nodes are MailAccountItemNode, so any other pairing compares as
            // equal.
            int result = 0;

            if (x is MailAccountItemNode mailAccountItemViewModelX && y is MailAccountItemNode mailAccountItemViewModelY)
            {
                if (GetSpecialFolderIndexOf(mailAccountItemViewModelX.ViewModel) > GetSpecialFolderIndexOf(mailAccountItemViewModelY.ViewModel))
                {
                    result = 1;
                }
                else if (GetSpecialFolderIndexOf(mailAccountItemViewModelX.ViewModel) < GetSpecialFolderIndexOf(mailAccountItemViewModelY.ViewModel))
                {
                    result = -1;
                }
                else
                {
                    result = mailAccountItemViewModelX.ViewModel.Name.CompareTo(mailAccountItemViewModelY.ViewModel.Name);
                }

                // The Id comparison gives two items with the same rank and name a definite order.
                if (result == 0)
                {
                    result = mailAccountItemViewModelX.ViewModel.Id.CompareTo(mailAccountItemViewModelY.ViewModel.Id);
                }
            }

            return result;
        }

        /// <summary>
        /// Flags are tested in a fixed order and the first match wins, so a folder marked both
        /// Inbox and Archive ranks 0.
        /// </summary>
        private int GetSpecialFolderIndexOf(MailAccountItemViewModel accountItem)
        {
            if (accountItem is MailFolderViewModel)
            {
                MailFolderViewModel mailFolderViewModel = accountItem as MailFolderViewModel;
                if (mailFolderViewModel.IsInbox)
                {
                    return 0;
                }
                if (mailFolderViewModel.IsSent)
                {
                    return 1;
                }
                if (mailFolderViewModel.IsTrash)
                {
                    return 2;
                }
                if (mailFolderViewModel.IsDrafts)
                {
                    return 3;
                }
                if (mailFolderViewModel.IsJunk)
                {
                    return 4;
                }
                if (mailFolderViewModel.IsArchive)
                {
                    return 5;
                }
            }
            else if (accountItem is MailAccountRootViewModel)
            {
                return 0;
            }

            // A custom folder ranks 6 here, so it sorts after Sent (rank 1) and is then ordered by
            // name among the other rank-6 items.
            return 6;
        }
    }
}
