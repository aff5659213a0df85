/*
 * Describes a linq2db data context for one mail account database, exposing its message summary
 * table for queries.
 */
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Linq;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Mail.Storage
{
    public interface IMailAccountDbContext : IDataContext, ILinqToDbContext
    {
        ITable<MailMessageSummaryLight> MailMessageSummaryLights { get; }
    }
}
