/*
 * Presents mail message summaries as a grouped list of lazily created view models, and applies
 * flag changes to the messages it holds. Item view models come from the given factory. Grouping
 * and ordering are handled by a GroupCollectionView built over the same list, comparer and
 * grouping. A flag change goes through the group view's item update only when it touches the flag
 * the current sort type depends on; the new flags are always written onto the message afterwards.
 * The selection, add, remove and contains interface members forward to the base class.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Mail.Wpf.CollectionView
{
    internal sealed class MailMessagesBridgeGroupCollectionView<TGroup> : LazyLoadingViewModelGroupCollectionView<MailMessageSummaryViewModel, MailMessageSummaryLight, TGroup>, IMailMessagesBridgeGroupCollectionView, IEntityCollectionView<MailMessageSummaryLight>
        where TGroup : MailMessageSummaryLight, IGroup<MailMessageSummaryLight>
    {
        /// <summary>
        /// Decides which flag changes force a message to move; see RequiresMessageMove.
        /// </summary>
        private readonly SortType mailMessagesSortType;
        
        public MailMessagesBridgeGroupCollectionView(
            IMailMessageSummaryViewModelFactory2 mailMessageSummaryViewModelFactory,
            List<MailMessageSummaryLight> list,
            IComparer<MailMessageSummaryLight> comparer,
            SortType mailMessagesSortType,
            IGrouping<TGroup, MailMessageSummaryLight> grouping) :
            base(
                item => mailMessageSummaryViewModelFactory.Create(item),
                list,
                grouping,
                new GroupCollectionView<MailMessageSummaryLight, TGroup>(list, comparer, grouping))
        {
            this.mailMessagesSortType = mailMessagesSortType;
        }

        public void Update(MailMessageSummaryLight entity)
        {
            UpdateMessage(entity.Account, entity.Id, entity.CombinedFlags, entity.ModifiedFlagsBits, entity.ClientFlags);
        }
        
        public void UpdateMessage(Account account, int messageId, MailMessageFlags flags, int modifiedFlagsBits, ClientFlags clientFlags)
        {
            // Messages this view does not hold, looked up by account and id, are ignored.
            if (!accountItemCollection.TryGetValue(account, messageId, out MailMessageSummaryLight message)) return;

            var context = new UpdateItemContext(flags, modifiedFlagsBits, clientFlags);

            // The group view's UpdateItem is given the context and OnUpdateItem, which copies the
            // context's flags onto the message.
            if (RequiresMessageMove(message, mailMessagesSortType, flags, modifiedFlagsBits))
            {
                ((ISupportItemUpdates<MailMessageSummaryLight>)groupCollectionView).UpdateItem(
                    message, 
                    context,
                    OnUpdateItem);
            }
            
            // Flags are always copied onto the message; the view model is updated only when it exists.
            message.ModifiedFlagsBits = modifiedFlagsBits;
            message.OriginalFlags = flags;
            message.ClientFlags = clientFlags;

            if (itemViewModelMap.TryGetValue(message, out MailMessageSummaryViewModel messageViewModel))
            {
                messageViewModel.UpdateFlags(flags, modifiedFlagsBits);
                messageViewModel.ClientFlags = clientFlags;
            }
        }

        private void OnUpdateItem(MailMessageSummaryLight message, UpdateItemContext context)
        {
            message.ModifiedFlagsBits = context.ModifiedFlagsBits;
            message.OriginalFlags = context.Flags;
            message.ClientFlags = context.ClientFlags;
        }
        
        /// <summary>
        /// XOR of the old and new combined flags leaves set only the bits that changed. For
        /// example, marking an unread message read under SortType.Unread sets Read in the
        /// difference, so this returns true. A Flagged change under a Read sort returns false, and
        /// any other sort type never forces a move.
        /// </summary>
        private bool RequiresMessageMove(MailMessageSummaryLight message, SortType sortType, MailMessageFlags flags, int modifiedFlagsBits)
        {
            bool requiresMove = false;
            
            var newCombinedFlags = MailMessageSummaryFlagsHelper.CalculateCombinedFlags(flags, modifiedFlagsBits);
            if (newCombinedFlags != message.CombinedFlags)
            {
                var flagsDifference = newCombinedFlags ^ message.CombinedFlags;
                requiresMove = sortType switch
                {
                    SortType.Flagged => flagsDifference.HasFlag(MailMessageFlags.Flagged),
                    SortType.Read => flagsDifference.HasFlag(MailMessageFlags.Read),
                    SortType.Unread => flagsDifference.HasFlag(MailMessageFlags.Read),
                    _ => false
                };
            }
            
            return requiresMove;
        }

        /// <summary>
        /// These explicit interface members only forward to the base implementations.
        /// </summary>
        void IMailMessagesBridgeGroupCollectionView.SetSelectedItemId(Account account, int messageId)
        {
            base.SetSelectedItemId(account, messageId);
        }

        void IEntityCollectionView<MailMessageSummaryLight>.Add(MailMessageSummaryLight entity)
        {
            base.Add(entity);
        }

        void IEntityCollectionView<MailMessageSummaryLight>.Remove(Account account, int id)
        {
            base.Remove(account, id);
        }

        bool IEntityCollectionView<MailMessageSummaryLight>.Contains(Account account, int id)
        {
            return base.Contains(account, id);
        }

        /// <summary>
        /// Carries the new flag values through the group view update into OnUpdateItem.
        /// </summary>
        private struct UpdateItemContext
        {
            public MailMessageFlags Flags;
            public int ModifiedFlagsBits;
            public ClientFlags ClientFlags;

            public UpdateItemContext(MailMessageFlags flags, int modifiedFlagsBits, ClientFlags clientFlags)
            {
                Flags = flags;
                ModifiedFlagsBits = modifiedFlagsBits;
                ClientFlags = clientFlags;
            }
        }

    }
}
