/*
 * Loads message summaries for the collection-view data manager by passing the query predicates
 * straight to the account's mail message store. It supplies only the per-account query of its base
 * loader, and the constructor hands every dependency to that base unchanged.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace OfficeSuite.Mail.Wpf.CollectionView
{
    internal class MailMessageListDataManagerDataLoader : DataManagerDataLoader<IMailAccount, MailMessageSummaryLight>
    {
        public MailMessageListDataManagerDataLoader(ILogger logger, IApplication application, QueryOptionsFactory queryOptionsFactory, IQueryExpressionBuilder<MailMessageSummaryLight> queryExpressionBuilder)
            :base(logger, application, queryOptionsFactory, queryExpressionBuilder)
        {
        }

        /// <summary>
        /// Each item in ids is a predicate over MailMessageSummaryLight and is forwarded as is. The
        /// returned list is whatever GetMailMessageSummariesLight builds from those predicates.
        /// </summary>
        protected override List<MailMessageSummaryLight> GetEntities(IMailAccount account, IEnumerable<Expression<Func<MailMessageSummaryLight, bool>>> ids)
        {
            return account.MailMessages.GetMailMessageSummariesLight(ids);
        }
    }
}
