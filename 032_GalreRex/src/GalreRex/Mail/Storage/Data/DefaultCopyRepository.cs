using OfficeSuite.Mail.Storage.Events;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Storage.Data;
using System;

namespace OfficeSuite.Mail.Storage.Data
{
    /// <summary>
    /// A <see cref="BaseCopyRepository" />, used for copying the <see cref="MailMessageSummary" />, <see cref="MailMessageSummaryAddress" />, <see cref="MailMessagePart" /> and <see cref="MailMessagePartHeader" />.
    /// </summary>
    public class DefaultCopyRepository : BaseCopyRepository
    {
        /// <summary>
        /// Creates a new instance of the <see cref="DefaultCopyRepository"/> class.
        /// </summary>
        public DefaultCopyRepository (IDbQueryExecutor queryExecutor, IGlobalSettings settings, IObserver<MailMessagesEventArgs> mailMessagesObserver)
            : base(queryExecutor, settings, mailMessagesObserver)
        { }

        /// <summary>
        /// Creates a new instance of the <see cref="CopyCommandPreparer" />.
        /// </summary>
        protected override CopyCommandPreparer CreateCopyCommandPreparer()
        {
            // Copies made through this repository never ask the preparer to rebuild search data.
            return new CopyCommandPreparer(queryExecutor, settings, rebuildSearch: false);
        }
    }
}
