/*
 * Represents a thread row in the mail list by aggregating its messages. children holds every
 * message in messageComparer order. dependencyChildren is the subset marked as belonging to the
 * query list; only that subset is watched for PropertyChanged and feeds the thread's subject,
 * senders, recipients, date, size, flags and counts in RecalculateAllProperties. Other children
 * count only toward MessageCount. Removal relies on BinarySearch, so children must stay sorted by
 * the same comparer for a message to be found again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using QuareFen;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Framework;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class MailThreadListItemViewModel : MailListItemViewModel
    {
        private readonly IComparer<MailMessageListItemViewModel> messageComparer;
        private int dependencyMessageCount;
        private int unreadCount;
        private bool isDraft;

        private readonly List<MailMessageListItemViewModel> children = new List<MailMessageListItemViewModel>();
        private readonly HashSet<MailMessageListItemViewModel> dependencyChildren = new HashSet<MailMessageListItemViewModel>();

        /// <summary>
        /// The base gets empty strings, DateTime.MinValue and zero size as placeholders. They are
        /// replaced only once at least one dependency message exists, so a thread built with no
        /// dependency messages keeps them.
        /// </summary>
        public MailThreadListItemViewModel(ILogger logger, TitleDisplayMode titleDisplayMode, ListItemId id, IEnumerable<MailMessageListItemViewModel> dependencyMessages, IComparer<MailMessageListItemViewModel> messageComparer)
            : base(titleDisplayMode, id, string.Empty, string.Empty, string.Empty, string.Empty, 0, DateTime.MinValue, false, 0, MailImportance.Normal, ClientFlags.None, logger)
        {
            this.messageComparer = messageComparer;

            foreach (var dependencyMessage in dependencyMessages)
            {
                AddMessage(dependencyMessage, true);
            }

            RecalculateAllProperties();
        }

        public int DependencyMessageCount
        {
            get => dependencyMessageCount;
            set => SetProperty(ref dependencyMessageCount, value, nameof(DependencyMessageCount));
        }

        public IEnumerable<MailMessageListItemViewModel> AllMailMessages => children;

        /// <summary>
        /// Filters children rather than enumerating the set, so dependency messages come out in
        /// comparer order; "first" in RecalculateAllProperties therefore means first by that order.
        /// </summary>
        private IEnumerable<MailMessageListItemViewModel> DependencyMessages => children.Where(c => dependencyChildren.Contains(c));

        /// <summary>
        /// Calls SetBelongToQueryList only when the message was not already in the set, and returns
        /// whether membership changed.
        /// </summary>
        private bool AddToDependencyChildren(MailMessageListItemViewModel message)
        {
            var added = dependencyChildren.Add(message);

            if (added)
            {
                SetBelongToQueryList(message, true);
            }

            return added;
        }

        /// <summary>
        /// Mirrors AddToDependencyChildren. It clears the query-list mark only when the message was
        /// actually in the set.
        /// </summary>
        private bool RemoveFromDependencyChildren(MailMessageListItemViewModel message)
        {
            var removed = dependencyChildren.Remove(message);

            if (removed)
            {
                SetBelongToQueryList(message, false);
            }

            return removed;
        }

        /// <summary>
        /// Finds the message by Id with a linear scan and returns false, changing nothing, when the
        /// thread does not contain it. Otherwise it copies the fields from data, moves the message
        /// into or out of the dependency set as dependencyChild says, and recalculates once.
        /// </summary>
        public bool UpdateMessage<T>(T data, bool dependencyChild)
            where T: IHasFlags, IHasUid, IHasUtcDeliveryDate, IHasSubject, IHasFolderId,
                     ISupportAttachments, IHasSenderCache, IHasToCache, IHasImportance, IHasClientFlags, IHasAccount
        {
            var messageViewModel = children.FirstOrDefault(m => m.Id == data.Id);

            if (messageViewModel != null)
            {
                // Detached while fields are written, so each assignment does not trigger its own
                // recalculation; it is reattached whenever the message is a dependency child.
                messageViewModel.PropertyChanged -= MailMessageViewModel_PropertyChanged;

                messageViewModel.Subject = data.Subject;
                messageViewModel.ToCache = data.ToCache;
                messageViewModel.SenderCache = data.SenderCache;
                messageViewModel.HasAttachments = data.HasAttachments;
                messageViewModel.Importance = data.Importance;
                messageViewModel.ModifiedFlagsBits = data.ModifiedFlagsBits;
                messageViewModel.OriginalFlags = data.OriginalFlags;
                messageViewModel.ClientFlags = data.ClientFlags;
                messageViewModel.FolderId = data.FolderId;

                // A message can switch roles here. A demoted message stays detached from the
                // handler, while a promoted or still-dependent one is reattached exactly once,
                // since it was detached above.
                if (dependencyChild)
                {
                    AddToDependencyChildren(messageViewModel);
                    messageViewModel.PropertyChanged += MailMessageViewModel_PropertyChanged;
                }
                else
                {
                    RemoveFromDependencyChildren(messageViewModel);
                }

                RecalculateAllProperties();
            }

            return messageViewModel != null;
        }

        /// <summary>
        /// Inserts with the same comparer that RemoveMessageInternal searches with, which keeps the
        /// list sorted for BinarySearch.
        /// </summary>
        public bool AddMessageInternal(MailMessageListItemViewModel mailMessageViewModel)
        {
            return children.AddSorted(mailMessageViewModel, messageComparer);
        }

        /// <summary>
        /// BinarySearch returns a non-negative index only when the comparer finds an equal element.
        /// In that case it removes whatever element sits at that index, judged by the comparer, not
        /// by reference.
        /// </summary>
        public bool RemoveMessageInternal(MailMessageListItemViewModel mailMessageViewModel)
        {
            var removedIndex = children.BinarySearch(mailMessageViewModel, messageComparer);

            if (removedIndex >= 0)
            {
                children.RemoveAt(removedIndex);
            }

            return removedIndex >= 0;
        }

        /// <summary>
        /// A dependency message is marked, observed and fully re-aggregated. Any other message is
        /// marked as outside the query list and only updates MessageCount, leaving the thread's
        /// displayed fields alone.
        /// </summary>
        public void AddMessage(MailMessageListItemViewModel mailMessageViewModel, bool dependencyChild)
        {
            AddMessageInternal(mailMessageViewModel);

            if (dependencyChild)
            {
                AddToDependencyChildren(mailMessageViewModel);
                mailMessageViewModel.PropertyChanged += MailMessageViewModel_PropertyChanged;
                RecalculateAllProperties();
            }
            else
            {
                MailListItemViewModel.SetBelongToQueryList(mailMessageViewModel, false);
                MessageCount = children.Count;
            }
        }

        /// <summary>
        /// Recounts only what changed. "Unread" and "Flagged" are recomputed from CombinedFlags
        /// across all dependency messages, for example three messages with one lacking Seen gives
        /// UnreadCount 1, and a FolderId change triggers the full recalculation.
        /// </summary>
        private void MailMessageViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Unread")
            {
                var unreadCount = 0;
                foreach (var message in DependencyMessages)
                {
                    if (!message.CombinedFlags.HasFlag(MailMessageFlags.Seen))
                    {
                        unreadCount++;
                    }
                }
                UnreadCount = unreadCount;
            }
            else if (e.PropertyName == "Flagged")
            {
                var flaggedCount = 0;
                foreach (var message in DependencyMessages)
                {
                    if (message.CombinedFlags.HasFlag(MailMessageFlags.Flagged))
                    {
                        flaggedCount++;
                    }
                }
                Flagged = flaggedCount > 0;
            }
            else if (e.PropertyName == nameof(MailMessageListItemViewModel.FolderId))
            {
                RecalculateAllProperties();
            }
        }

        /// <summary>
        /// isDependencyChild is true only when the message was found and was in the dependency set.
        /// When nothing is found, both results are false and no state changes.
        /// </summary>
        public bool RemoveMessage(MailMessageListItemViewModel mailMessageViewModel, out bool isDependencyChild)
        {
            isDependencyChild = false;

            var messageRemoved = false;

            if (RemoveMessageInternal(mailMessageViewModel))
            {
                messageRemoved = true;

                // Dependency membership is checked by set equality on the passed instance, while
                // removal from children above was decided by the comparer.
                isDependencyChild = RemoveFromDependencyChildren(mailMessageViewModel);

                if (isDependencyChild)
                {
                    mailMessageViewModel.PropertyChanged -= MailMessageViewModel_PropertyChanged;
                    RecalculateAllProperties();
                }
                else
                {
                    MessageCount = children.Count;
                }

            }

            return messageRemoved;
        }

        /// <summary>
        /// Raises Unread as well, but only when the count actually changes, since Unread is derived
        /// from it.
        /// </summary>
        public int UnreadCount
        {
            get => unreadCount;
            set
            {
                if (SetProperty(ref unreadCount, value, nameof(UnreadCount)))
                {
                    RaisePropertyChanged(nameof(Unread));
                }
            }
        }

        /// <summary>
        /// The thread's read state is derived. Callers must set UnreadCount, and any direct
        /// assignment throws.
        /// </summary>
        public override bool Unread
        {
            get => UnreadCount > 0;
            set => throw new NotSupportedException("Set UnreadCount");
        }

        /// <summary>
        /// A thread always reports not answered and not forwarded; assigning either flag throws.
        /// </summary>
        public override bool Answered
        {
            get => false;
            set => throw new NotSupportedException("Cannot set answered flag to a thread.");
        }

        public override bool Forwarded
        {
            get => false;
            set => throw new NotSupportedException("Cannot set forwarded flag to a thread.");
        }

        public override bool IsDraft
        {
            get => isDraft;
            protected set => SetProperty(ref isDraft, value, nameof(IsDraft));
        }

        public override IEnumerable<MailListItemViewModel> MailMessages => DependencyMessages;

        /// <summary>
        /// With no dependency messages this returns without touching any property, MessageCount and
        /// DependencyMessageCount included, so previous values stay. Otherwise each property is
        /// rebuilt from scratch in one pass.
        /// </summary>
        private void RecalculateAllProperties()
        {
            if (DependencyMessages.Any())
            {
                string subject = null;
                var senders = new List<string>();
                var to = new List<string>();
                var messageFolders = new List<ulong>();
                DateTime? utcDeliveryDate = null;
                var hasAttachments = false;
                ulong size = 0;
                MailImportance? importance = null;
                int unreadCount = 0;
                int flaggedCount = 0;
                bool? isDraft = null;
                ClientFlags? clientFlags = null;
                bool initializedFolderId = false;

                foreach (MailMessageListItemViewModel message in DependencyMessages)
                {
                    // FolderId, subject, delivery date, importance, draft state and client flags
                    // are all taken from the first dependency message in comparer order; later
                    // messages do not override them.
                    if (!initializedFolderId)
                    {
                        initializedFolderId = true;
                        FolderId = message.FolderId;
                    }

                    if (subject == null)
                    {
                        subject = ThreadHelper.ProcessSubject(message.Subject);
                    }

                    ThreadHelper.ProcessSenderCache(message.SenderCache, senders);
                    ThreadHelper.ProcessToCache(message.ToCache, to);

                    if (!messageFolders.Contains(message.FolderId))
                    {
                        messageFolders.Add(message.FolderId);
                    }

                    if (utcDeliveryDate == null)
                    {
                        utcDeliveryDate = message.UtcDeliveryDate;
                    }

                    // Attachments are OR-ed and sizes summed. For example, messages of 1200 and
                    // 800 bytes, one with an attachment, give Size 2000 and HasAttachments true.
                    hasAttachments |= message.HasAttachments;
                    size += message.Size;

                    if (importance == null)
                    {
                        importance = message.Importance;
                    }

                    if (!message.CombinedFlags.HasFlag(MailMessageFlags.Seen))
                    {
                        unreadCount++;
                    }

                    if (message.CombinedFlags.HasFlag(MailMessageFlags.Flagged))
                    {
                        flaggedCount++;
                    }

                    if (isDraft == null)
                    {
                        isDraft = message.CombinedFlags.HasFlag(MailMessageFlags.Draft);
                    }

                    if (clientFlags == null)
                    {
                        clientFlags = message.ClientFlags;
                    }
                }

                Subject = subject;
                SenderCache = string.Join("; ", senders);
                ToCache = string.Join("; ", to);
                // Title shows senders or recipients depending on the thread's TitleDisplayMode.
                Title = TitleDisplayMode == TitleDisplayMode.Senders ? SenderCache : ToCache;
                UtcDeliveryDate = utcDeliveryDate.Value;
                HasAttachments = hasAttachments;
                Size = size;
                // Importance, draft state and client flags were set on the first loop pass, which
                // always runs here, so .Value has a value.
                Importance = importance.Value;
                UnreadCount = unreadCount;
                Flagged = flaggedCount > 0;
                IsDraft = isDraft.Value;
                ClientFlags = clientFlags.Value;
                MessageCount = children.Count;
                DependencyMessageCount = dependencyChildren.Count;
            }
        }
    }
}
