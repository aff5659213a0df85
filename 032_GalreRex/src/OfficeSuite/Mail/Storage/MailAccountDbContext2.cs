/*
 * Opens a linq2db context over a mail account database and writes the owning account onto each
 * message summary it materializes, so loaded rows carry their account without a join.
 */
using LinqToDB;
using LinqToDB.Mapping;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Storage.Interfaces;
using System;

namespace OfficeSuite.Mail.Storage
{
    public class MailAccountDbContext2 : LinqToDbBaseDbContext, IMailAccountDbContext
    {
        private readonly Account account;
        private static MappingSchema mappingSchema;
        public MailAccountDbContext2(Func<IConnectionReleaseHandle> connectionReleaseHandleFactory, Account account)
            : base(connectionReleaseHandleFactory, mappingSchema)
        {
            // The hook is in place before any query can run, so every MailMessageSummaryLight this
            // context creates receives the constructor's account.
            OnEntityCreated = OnEntityCreatedAction;
            this.account = account;
        }

        private void OnEntityCreatedAction(EntityCreatedEventArgs args)
        {
            if (args.Entity is MailMessageSummaryLight mailMessageSummaryLight)
            {
                mailMessageSummaryLight.Account = account;
            }
        }

        public ITable<MailMessageSummaryLight> MailMessageSummaryLights => GetTable<MailMessageSummaryLight>();
    }
}
