/*
 * Applies the same folder and message drop checks as DragDropManager, except that message drops
 * onto local folders are not limited by account type.
 */
using GalreRex.Mail.Wpf.ViewModels;
using GalreRex.Framework;
using GalreRex.Mail.Common.Enums;


namespace GalreRex.Mail.Wpf.Core
{
    public class Pop3DragDropManager : IDragDropManager
    {
        /// <summary>
        /// Rejects nulls, the folder itself, its current parent, its descendants, an Outbox target
        /// and a special source folder. Source and target must share one account.
        /// </summary>
        public bool IsValidDropTarget(TreeViewItemViewModel source, TreeViewItemViewModel target)
        {
            return source != null
               && target != null
               && (source.Id != target.Id
               && source.MailAccount == target.MailAccount
               && source.Parent?.Id != target?.Id
               && (!IsChildOfTarget(source, target, false))
               && !target.FolderFlags.HasFlag(FolderFlags.Outbox)
               && source.IsSpecialFolder == false);
        }

        /// <summary>
        /// A message must stay within its account and leave its current folder. Outbox messages,
        /// Outbox targets and placeholder targets are refused.
        /// </summary>
        public bool IsValidDropTarget(MailMessageSummaryViewModel message, TreeViewItemViewModel target)
        {
            return message != null
               && target != null
               && message.MailAccount == target.MailAccount
               && message.FolderId != target.Id
               && !message.FolderFlags.HasFlag(FolderFlags.Outbox)
               && !target.FolderFlags.HasFlag(FolderFlags.Outbox)
               && !target.IsPlaceholder;
        }

        /// <summary>
        /// Descends recursively through source.Items. After any branch returns true, the passed-in
        /// result keeps it true for the later siblings.
        /// </summary>
        private bool IsChildOfTarget(TreeViewItemViewModelBase source, TreeViewItemViewModelBase target, bool result)
        {
            foreach (var child in source.Items)
            {
                if (child.Id == target.Id)
                {
                    return true;
                }
                result = IsChildOfTarget(child, target, result);
            }
            return result;
        }

    }
}
