/*
 * Writes a batch of message summaries, with their addresses and parts, into the temporary database
 * inside one transaction.
 */
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core
{
    public class TempMessageUtils
    {
        private readonly OfficeSuite.Storage.Interfaces.IDbContextFactory<TempDbContext> tempStorageFactory;

        public TempMessageUtils(OfficeSuite.Storage.Interfaces.IDbContextFactory<TempDbContext> tempStorageFactory)
        {
            this.tempStorageFactory = tempStorageFactory;
        }

        public void SaveCacheMessagesWithAddressesAndParts(IEnumerable<MailMessageSummary> cacheMessages)
        {
            using (var db = tempStorageFactory.Create())
            {
                using (var tx = db.BeginTransaction())
                {
                    foreach (var messageSummary in cacheMessages)
                    {
                        // Each summary is inserted before its children, and the Id read after this
                        // insert is copied onto each address and part as SummaryId.
                        db.TempMailMessageSummaries.Insert(messageSummary);

                        foreach (var address in messageSummary.Addresses)
                        {
                            address.SummaryId = messageSummary.Id;

                            db.TempMailMessageAddresses.Insert(address);
                        }

                        foreach (var part in messageSummary.MessageParts)
                        {
                            part.SummaryId = messageSummary.Id;

                            db.TempMailMessageParts.Insert(part);
                        }
                    }

                    // Commit is reached only after every message is written, so an exception
                    // partway through the loop leaves nothing committed.
                    tx.Commit();
                }
            }
        }
    }
}
