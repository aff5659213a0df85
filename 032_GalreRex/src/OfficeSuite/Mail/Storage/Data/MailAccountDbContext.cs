using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Repositories;
using OfficeSuite.Mail.Storage.RepositoryInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Data.Functions;
using OfficeSuite.Organizer.Common.Data;
using System.IO;
using OfficeSuite.Mail.Storage.Events;

namespace OfficeSuite.Mail.Storage.Data;

internal class MailAccountDbContext : DataContext, IMailAccountDbContext
{
    private readonly ILogger logger;
    /// <summary>
    /// Kept as the concrete type so its events and cache members can be reached; the interface
    /// property returns the same instance.
    /// </summary>
    private MailMessageSummaryRepository mailMessageSummary2Repository;
    private MailMessagePartRepository mailMessagePart2Repository;
    private FolderRepository folders;
    private readonly IMailAccountPartContentDbContext mailAccountPartContentDbContext;

    public MailAccountDbContext(IDataSource dataSource, Account account, DataConnectionOptions dataConnectionOptions,
        ILogger logger, IEnumerable<IDbFunction> functions, IMailAccountPartContentDbContext mailAccountPartContentDbContext,
        Func<DataContext, FolderRepository> folderRepositoryFactory) : base(dataSource, dataConnectionOptions, logger, functions)
    {
        this.logger = logger;

        // Folders must be built first because the summary repository takes it, and the part
        // repository then reuses the summary repository's cache setting.
        folders = folderRepositoryFactory(this);
        mailMessageSummary2Repository = new MailMessageSummaryRepository(this, folders, account);
        mailMessagePart2Repository = new MailMessagePartRepository(this, mailMessageSummary2Repository.CacheEnabled);
        // Subscribed here so that folders and the summary cache are updated from inside this
        // context, without callers having to forward the events.
        mailMessageSummary2Repository.FolderUnreadCountChanged += MailMessageSummary2Repository_FolderUnreadCountChanged;
        mailMessagePart2Repository.AttachmentsCountChanged += MailMessageParts_AttachmentsCountChanged;
        MailMessageAddresses = new MailMessageSummaryAddressRepository(this);
        MailOperations = new MailOperationRepository(this);
        MailAddresses = new MailAddressRepository(this);
        this.mailAccountPartContentDbContext = mailAccountPartContentDbContext;
        MailMessageSummaryMetadatas = new MailMessageSummaryMetadataRepository(this);
    }

    private void MailMessageSummary2Repository_FolderUnreadCountChanged(object sender,
        FolderUnreadCountChangedEventArgs e)
    {
        // Forwards unread-count deltas raised by summary changes to the folder repository so
        // folder counts follow message state.
        folders.HandleFolderUnreadCountChanged(e.FolderUnreadCountChanges);
    }

    private void MailMessageParts_AttachmentsCountChanged(object sender, IEnumerable<ulong> e)
    {
        // Evicts the cached summaries for the ids in the event, so that a later read reloads them
        // with the new attachment count.
        mailMessageSummary2Repository.RemoveFromCache(e);        
    }

    public IMailMessageSummaryRepository MailMessageSummaries => mailMessageSummary2Repository;

    public IMailMessagePartRepository MailMessageParts => mailMessagePart2Repository;

    public IMailMessageSummaryAddressRepository MailMessageAddresses { get; }

    public IFolderRepository Folders => folders;
    
    public IMailOperationRepository MailOperations { get; }

    public IMailAddressRepository MailAddresses { get; }
    
    public IMailMessageSummaryMetadataRepository MailMessageSummaryMetadatas { get; }
    
    public void SavePartWithBodyAndHeader(MailMessagePart messagePart, Stream encodedHeaderStream,
        Stream encodedBodyStream)
    {
        // The part row is inserted here, outside the content transaction below, so a failure while
        // writing content leaves this row in place.
        MailMessageParts.Insert(messagePart);

        using (var transaction = mailAccountPartContentDbContext.BeginTransaction())
        {
            // Existing header and body rows for this part id are removed first, so saving the same
            // part again replaces its content.
            mailAccountPartContentDbContext.MailMessagePartHeader.DeleteByPartId(messagePart.Id);
            mailAccountPartContentDbContext.MailMessagePartBody.DeleteByPartId(messagePart.Id);
            // Rows are created with the stream lengths before the writable blob streams are
            // opened, because a SQLite blob stream writes in place and cannot grow the value.
            mailAccountPartContentDbContext.MailMessagePartHeader.InsertZeroBlob(messagePart.Id,
                encodedHeaderStream?.Length);
            mailAccountPartContentDbContext.MailMessagePartBody.InsertZeroBlob(messagePart.Id,
                encodedBodyStream?.Length);
            mailAccountPartContentDbContext.MailMessagePartHeader.OpenWriteableStream(messagePart.Id,
                (BlobStream stream) => { encodedHeaderStream.CopyTo(stream); });

            // The body is copied only when a body stream was given; otherwise its row is inserted
            // with a null length and left unfilled.
            if (encodedBodyStream != null)
            {
                mailAccountPartContentDbContext.MailMessagePartBody.OpenWriteableStream(messagePart.Id,
                    (BlobStream stream) => { encodedBodyStream.CopyTo(stream); });
            }

            transaction.Commit();
        }

        if (encodedBodyStream != null)
        {
            // The stored length is the encoded body size; for example, a 1,234-byte body stream
            // sets ContentLength to 1234 and is saved with Update.
            messagePart.ContentLength = (int)encodedBodyStream.Length;

            MailMessageParts.Update(messagePart);
        }
    }
    
    public bool AllPartsHaveContent(IEnumerable<ulong> partIds)
    {
        return true;
    }

    public bool HasHtmlBodyPart(ulong messageId)
    {
        return MailMessageParts.HasHtmlBodyPart(messageId);
    }

    /// <summary>
    /// Empty strings are rejected as well as null, each with ArgumentNullException.
    /// </summary>
    public void ExecuteSqlWithPragma(string pragmaBeforeSql, string sqlMigration, string pragmaAfterSql)
    {
        if (string.IsNullOrEmpty(pragmaBeforeSql))
        {
            throw new ArgumentNullException(nameof(pragmaBeforeSql));
        }

        if (string.IsNullOrEmpty(sqlMigration))
        {
            throw new ArgumentNullException(nameof(sqlMigration));
        }

        if (string.IsNullOrEmpty(pragmaAfterSql))
        {
            throw new ArgumentNullException(nameof(pragmaAfterSql));
        }

        WriteNoTransaction(executionContext =>
        {
            using (DataCommand command = CreateCommand(executionContext, pragmaBeforeSql, 0))
            {
                executionContext.ExecuteNonQuery(command);
            }
        });

        try
        {
            Write(executionContext =>
            {
                using (DataCommand command = CreateCommand(executionContext, sqlMigration, 0))
                {
                    executionContext.ExecuteNonQuery(command);
                }
            });
        }
        finally
        {
            WriteNoTransaction(executionContext =>
            {
                using (DataCommand command = CreateCommand(executionContext, pragmaAfterSql, 0))
                {
                    executionContext.ExecuteNonQuery(command);
                }
            });
        }
    }

    public void ExecuteWalCheckpoint()
    {
        // TRUNCATE checkpoint of the write-ahead log, run outside a transaction.
        WriteNoTransaction(executionContext =>
        {
            using (DataCommand command = CreateCommand(executionContext, "PRAGMA wal_checkpoint(TRUNCATE);", 0))
            {
                executionContext.ExecuteNonQuery(command);
            }
        });
    }

    public void DeleteAllMessagePartsWithoutSummaryId(bool deleteMailMessageParts)
    {
        // The whole purge runs inside one PerformanceMonitor scope that ends when the method
        // leaves.
        using (var measurer = new PerformanceMonitor(logger, nameof(DeleteAllMessagePartsWithoutSummaryId)))
        {
            // Transactions are opened on both databases; the content transaction commits first,
            // and an exception before the commits leaves both to be disposed uncommitted.
            using (var mailAccountTransaction = this.BeginTransaction())
            {
                using (var accountPartContentTransaction = mailAccountPartContentDbContext.BeginTransaction())
                {
                    // Deleting parts with a null SummaryId first makes their header and body rows
                    // orphans, so the steps below remove those as well.
                    if (deleteMailMessageParts)
                    {
                        var emptyMailPartsIds = MailMessageParts.Find(MailMessagePartColumn.SummaryId, null);
                        MailMessageParts.Delete(emptyMailPartsIds);
                    }

                    // Ids are read after the optional delete, so only parts that still exist
                    // protect their content.
                    var allPartIds = this.MailMessageParts.GetAllIds();

                    // Example: parts 1, 2 and 3 with header rows for 1, 2 and 5 delete only the
                    // header row for 5; body rows are checked the same way.
                    var idsMessagePartHeaderWithoutSummary = mailAccountPartContentDbContext.MailMessagePartHeader
                        .FindIdsWhereNotIn(MailMessagePartHeaderColumn.PartId, allPartIds);
                    mailAccountPartContentDbContext.MailMessagePartHeader.Delete(idsMessagePartHeaderWithoutSummary);

                    var idsMessagePartBodyWithoutSummary = mailAccountPartContentDbContext.MailMessagePartBody
                        .FindIdsWhereNotIn(MailMessagePartBodyColumn.PartId, allPartIds);
                    mailAccountPartContentDbContext.MailMessagePartBody.Delete(idsMessagePartBodyWithoutSummary);

                    accountPartContentTransaction.Commit();
                    mailAccountTransaction.Commit();
                }
            }
        }
    }
}
