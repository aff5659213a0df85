/*
 * Stores the address rows that belong to message summaries and supports delete by entity Id and
 * lookup of all addresses of one summary. Get by id throws NotImplementedException, so reads go by
 * summary.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Storage.Data
{
    public class MailMessageSummaryAddressRepository : BaseDbRepository<MailMessageSummaryAddress>
    {
        #region cTor

        public MailMessageSummaryAddressRepository ( IDbQueryExecutor queryExecutor )
            : base(queryExecutor) { }

        #endregion

        #region BaseDbRepository<MailMessageSummaryAddress>

        protected override MailMessageSummaryAddress CreateInstance()
        {
            return new MailMessageSummaryAddress();
        }

        public override void Delete(MailMessageSummaryAddress entity)
        {
            Query<MailMessageSummaryAddress> query = new Query<MailMessageSummaryAddress>().Where(x => x.Id == entity.Id);
            Delete(query);
        }

        public override MailMessageSummaryAddress Get(int id)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Matches on SummaryId alone, so every address row of the summary is returned with no
        /// further filter.
        /// </summary>
        public IEnumerable<MailMessageSummaryAddress> GetBySummary(int summaryId)
        {
            Query<MailMessageSummaryAddress> query = new Query<MailMessageSummaryAddress>().Where(m => m.SummaryId == summaryId);
            return Get(query);
        }

        #endregion
    }
}
