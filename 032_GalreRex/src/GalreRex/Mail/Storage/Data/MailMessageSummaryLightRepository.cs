/*
 * Exposes lighter mail summary objects for one account. Insert, Update, Delete and Get by id all
 * throw NotImplementedException, so of the overrides here only instance creation does work.
 */
using System;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Storage.Data
{
    public class MailMessageSummaryLightRepository : BaseDbRepository<IMailMessageSummaryLight>
    {
        #region fields

        /// <summary>
        /// The account given at construction. Every instance made by CreateInstance has its Account
        /// set to it, so one repository serves a single account.
        /// </summary>
        private readonly Account account;

        #endregion

        #region cTor

        public MailMessageSummaryLightRepository(IDbQueryExecutor queryExecutor, Account account)
            : base(queryExecutor)
        {
            this.account = account;
        }

        #endregion

        #region IDbRepository<T>

        protected override IMailMessageSummaryLight CreateInstance()
        {
            return new MailMessageSummaryLight() { Account = account };
        }

        public override void Insert(IMailMessageSummaryLight summary)
        {
            throw new NotImplementedException();
        }

        public override void Update(IMailMessageSummaryLight summary)
        {
            throw new NotImplementedException();
        }

        public override void Delete(IMailMessageSummaryLight summary)
        {
            throw new NotImplementedException();
        }

        public override IMailMessageSummaryLight Get(int summaryId)
        {
            throw new NotImplementedException();
        }

        #endregion

    }
}
