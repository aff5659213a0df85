/*
 * Gives access to the full-text style index tables of one mail account, with a second data source
 * attached to the same connection. It builds one repository per indexed field, deletes index rows
 * for a set of summaries across all of them, and runs caller-supplied SQL that returns ids,
 * turning each id into an account-scoped ListItemId.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Repositories;
using OfficeSuite.Organizer.Data;
using System.Data;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Data.Functions;
using OfficeSuite.Organizer.Storage.Interfaces;

namespace OfficeSuite.Mail.Storage.Data;

internal class MailAccountIndexDbContext : DataContext, IMailAccountIndexDbContext
{
    /// <summary>
    /// Used only to tag ids read by ExecuteGetIdsCommand with this account.
    /// </summary>
    private readonly Account account;
    private readonly ILogger logger;

    public MailAccountIndexDbContext(IDataSource dataSource, DataConnectionOptions dataConnectionOptions,
        Account account, ILogger logger, IDataSource dataSourceToAttach) : base(dataSource,
        dataConnectionOptions, logger, Enumerable.Empty<IDbFunction>())
    {
        // The extra source is attached before any repository is created, so the repositories'
        // commands can refer to its tables.
        Attach(dataSourceToAttach);

        SubjectIndexes = new MailMessageSubjectIndexRepository(this);
        SenderIndexes = new MailMessageSenderIndexRepository(this);
        ToIndexes = new MailMessageToIndexRepository(this);
        CcIndexes = new MailMessageCcIndexRepository(this);
        BccIndexes = new MailMessageBccIndexRepository(this);
        PartFileNameIndexes = new MailMessagePartFileNameIndexRepository(this);
        PartContentIndexes = new MailMessagePartContentIndexRepository(this);
        this.account = account;
        this.logger = logger;
    }

    public IIndexEntityRepository<MailMessageSubjectIndex> SubjectIndexes { get; }
    public IIndexEntityRepository<MailMessageSenderIndex> SenderIndexes { get; }
    public IIndexEntityRepository<MailMessageToIndex> ToIndexes { get; }
    public IIndexEntityRepository<MailMessageCcIndex> CcIndexes { get; }
    public IIndexEntityRepository<MailMessageBccIndex> BccIndexes { get; }
    public IIndexEntityRepository<MailMessagePartFileNameIndex> PartFileNameIndexes { get; }
    public IIndexEntityRepository<MailMessagePartContentIndex> PartContentIndexes { get; }

    /// <summary>
    /// Passes the same id list to all seven index repositories in turn; no transaction is opened
    /// here, so a failure partway leaves the earlier deletions done.
    /// </summary>
    public void DeleteSummaryContent(IReadOnlyList<ulong> summaryIds)
    {
        SubjectIndexes.Delete(summaryIds);
        SenderIndexes.Delete(summaryIds);
        ToIndexes.Delete(summaryIds);
        CcIndexes.Delete(summaryIds);
        BccIndexes.Delete(summaryIds);
        PartFileNameIndexes.Delete(summaryIds);
        PartContentIndexes.Delete(summaryIds);
    }

    /// <summary>
    /// Runs the SQL through Read and reads only the first column of each row. Because the result is
    /// a HashSet, duplicate ids collapse: rows 7, 7 and 9 give two items.
    /// </summary>
    public HashSet<ListItemId> ExecuteGetIdsCommand(string sqlCommand, Func<Account,ulong,ListItemId> accountItemFactory)
    {
        var result = Read(executionContext =>
        {
            var ids = new HashSet<ListItemId>();
            
            using (DataCommand command = CreateCommand(executionContext, sqlCommand, 0))
            using (IDataReader reader = executionContext.ExecuteReader(command))
            {
                while (reader.Read())
                {
                    // The cast reinterprets the signed value bit for bit, so a stored -1 would
                    // become 18446744073709551615.
                    ulong id = (ulong)reader.GetInt64(0);
                    var accountItem = accountItemFactory(account, id);
                    ids.Add(accountItem);
                }
            }
            
            return ids;
        });

        return result;
    }
}
