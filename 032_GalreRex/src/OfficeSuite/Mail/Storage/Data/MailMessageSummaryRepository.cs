/*
 * Loads, updates and deletes mail message summaries for one account and reports each change to an
 * observer as a MailMessagesEventArgs. Updates run as a pair of hooks: OnUpdating captures the
 * entity's dirty values into a field, and OnUpdated publishes them as OldValues and then clears
 * the field, so the two must be called in that order for each update. Query deletes read the
 * matching summaries inside a transaction before removing them, so the Deleted event can carry the
 * removed entities. The GetWith methods load one summary and attach its addresses and message
 * parts from two helper repositories that share the same query executor.
 */
namespace OfficeSuite.Mail.Storage.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using OfficeSuite.Organizer.Common.Data;
    using OfficeSuite.Storage.Data;

    using Storage.Entities;
    using Storage.Events;
    using Storage.Enums;

    public class MailMessageSummaryRepository : BaseDbRepository<MailMessageSummary>
    {
        #region Fields

        private readonly MailMessagePartRepository partsRepository;

        private readonly MailMessageSummaryAddressRepository summaryAddressRepository;

        private readonly IObserver<MailMessagesEventArgs> mailMessagesObserver;

        private readonly Account account;

        /// <summary>
        /// Holds the old values captured between OnUpdating and OnUpdated; the instance is shared,
        /// so overlapping updates on one repository would overwrite each other's values.
        /// </summary>
        private Dictionary<string, object> dirtyPropertyValues = new Dictionary<string, object>();
        #endregion

        #region Constructors

        public MailMessageSummaryRepository(IDbQueryExecutor queryExecutor, IObserver<MailMessagesEventArgs> mailMessagesObserver, Account account)
            : base(queryExecutor)
        {
            this.partsRepository = new MailMessagePartRepository(queryExecutor);
            this.summaryAddressRepository = new MailMessageSummaryAddressRepository(queryExecutor);
            this.mailMessagesObserver = mailMessagesObserver;
            this.account = account;
        }
        #endregion

        #region Protected Methods

        protected override MailMessageSummary CreateInstance()
        {
            // Stamps the repository's account onto every summary the base class materialises.
            return new MailMessageSummary { Account = account };
        }

        protected override void OnUpdating(OfficeSuite.Storage.Data.BaseDbEntity entity)
        {
            // Replaces the dictionary rather than merging into it, so only the current update's
            // values are kept.
            this.dirtyPropertyValues = this.GetDirtyPropertyValues(entity);
        }

        protected override void OnUpdated(MailMessageSummary entity, HashSet<string> updatedProperties)
        {
            // Raised before OldFolderId is synced, so observers can still compare OldFolderId with
            // the new FolderId to detect a move.
            this.mailMessagesObserver.OnNext(
                    new MailMessagesEventArgs
                        {
                            EventType = MailMessageEventType.Updated,
                            Messages = new[] { entity },
                            UpdatedProperties = updatedProperties,
                            OldValues = this.dirtyPropertyValues
                        });

            entity.OldFolderId = entity.FolderId;
            // A new dictionary is assigned instead of clearing the old one, because the published
            // event still refers to the old one as OldValues.
            this.dirtyPropertyValues = new Dictionary<string, object>();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Deletes the row through the base query delete, which raises no event; this overload
        /// then raises the one Deleted event for the entity.
        /// </summary>
        public override void Delete(MailMessageSummary entity)
        {
            Query<MailMessageSummary> query = new Query<MailMessageSummary>().Where(x => x.Id == entity.Id);
            // Calls the base query delete directly, so this class's query overload and its Deleted
            // event are skipped and only the event below is raised.
            base.Delete(query);

            this.mailMessagesObserver.OnNext(new MailMessagesEventArgs { EventType = MailMessageEventType.Deleted, Messages = new[] { entity } });
        }

        public override MailMessageSummary Get(int id)
        {
            Query<MailMessageSummary> query = new Query<MailMessageSummary>().Where(m => m.Id == id);
            return this.FirstOrDefault(query);
        }

        public override void Delete(IQuery<MailMessageSummary> query)
        {
            IEnumerable<MailMessageSummary> messages = Enumerable.Empty<MailMessageSummary>();
            using (DbContextTransaction transaction = this.queryExecutor.BeginTransaction())
            {
                // The matches are read before the delete and in the same transaction, so the event
                // lists exactly the rows that were removed.
                messages = this.Get(query);
                base.Delete(query);
                transaction.Commit();
            }

            // The event is raised only after a successful commit and only when something matched;
            // an exception inside the transaction skips it.
            if (messages.Any())
            {
                this.mailMessagesObserver.OnNext(
                    new MailMessagesEventArgs { EventType = MailMessageEventType.Deleted, Messages = messages });
            }
        }

        public MailMessageSummary GetWithAddresses(int summaryId)
        {
            // Returns null when no summary has this Id, and no related data is loaded then.
            MailMessageSummary messageSummary = this.Get(summaryId);
            if (messageSummary != null)
            {
                IEnumerable<MailMessageSummaryAddress> addresses = this.summaryAddressRepository.GetBySummary(summaryId);
                // An empty address result leaves the summary's Addresses untouched rather than
                // setting an empty list.
                if (addresses.Any())
                {
                    messageSummary.Addresses = addresses.ToList();
                }
            }

            return messageSummary;
        }

        public MailMessageSummary GetWithAddressesAndBodies(int summaryId)
        {
            MailMessageSummary messageSummary = this.Get(summaryId);
            if (messageSummary != null)
            {
                IEnumerable<MailMessageSummaryAddress> addresses = this.summaryAddressRepository.GetBySummary(summaryId);
                if (addresses.Any())
                {
                    messageSummary.Addresses = addresses.ToList();
                }

                // Same pattern as GetWithAddresses, plus body parts; empty results leave
                // MessageParts untouched.
                IEnumerable<MailMessagePart> parts = this.partsRepository.GetBodies(summaryId);
                if (parts.Any())
                {
                    messageSummary.MessageParts = parts.ToList();
                }
            }

            return messageSummary;
        }

        public MailMessageSummary GetWithAddressesAndParts(int summaryId)
        {
            MailMessageSummary messageSummary = this.Get(summaryId);
            if (messageSummary != null)
            {
                IEnumerable<MailMessageSummaryAddress> addresses = this.summaryAddressRepository.GetBySummary(summaryId);
                if (addresses.Any())
                {
                    messageSummary.Addresses = addresses.ToList();
                }

                // Differs from GetWithAddressesAndBodies only in loading parts through GetParts
                // instead of GetBodies.
                IEnumerable<MailMessagePart> parts = this.partsRepository.GetParts(summaryId);
                if (parts.Any())
                {
                    messageSummary.MessageParts = parts.ToList();
                }
            }

            return messageSummary;
        }
        #endregion
    }
}
