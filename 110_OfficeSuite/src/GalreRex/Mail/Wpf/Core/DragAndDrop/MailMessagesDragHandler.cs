/*
 * Packs the mail message view models being dragged into transfer records for the drag-and-drop
 * library. Only StartDrag does real work; the other callbacks accept every drag, ignore cancel,
 * finish and drop, and report every exception as not handled.
 */
using GalreRex.Mail.Common.DataTransfer;
using GalreRex.Mail.Wpf.ViewModels;
using GalreRex.DragAndDrop.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace GalreRex.Mail.Wpf.Core.DragAndDrop
{
    public class MailMessagesDragHandler : IDragSource
    {
        public bool CanStartDrag(IDragInfo dragInfo)
        {
            return true;
        }
                public void DragCancelled()
        {
        }

        public void DragDropOperationFinished(DragDropEffects operationResult, IDragInfo dragInfo)
        {
        }

        public void Dropped(IDropInfo dropInfo)
        {
        }

        public void StartDrag(IDragInfo dragInfo)
        {
            var mailMessages = new List<MailMessagesInfo>();
            // OfType skips items of any other type in the selection, so a mixed selection yields
            // records only for the mail messages it contains.
            var mailMessageSummaryViewModels = dragInfo.SourceItems.OfType<MailMessageSummaryViewModel>().ToArray();
            foreach (var item in mailMessageSummaryViewModels)
            {
                mailMessages.Add(new MailMessagesInfo()
                {
                    AccountId = item.MailAccount.Account.Id,
                    MailAccountType = item.MailAccount.MailAccountType,
                    MessageId = item.Id,
                    FolderId = item.FolderId,
                    FolderFlags = item.FolderFlags
                });
            }
            // Data is the list just built, so even an empty selection leaves it non-null and
            // Effects becomes Copy | Move.
            dragInfo.Data = mailMessages;
            dragInfo.Effects = dragInfo.Data != null ? DragDropEffects.Copy | DragDropEffects.Move : DragDropEffects.None;
        }

        public bool TryCatchOccurredException(Exception exception)
        {
            return false;
        }
    }
}
