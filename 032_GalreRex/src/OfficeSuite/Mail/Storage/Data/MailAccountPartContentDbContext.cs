using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.RepositoryInterfaces;
using OfficeSuite.Mail.Storage.Repositories;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Data.Functions;
using System.IO;
using MimeKit.IO;

namespace OfficeSuite.Mail.Storage.Data;

internal class MailAccountPartContentDbContext : DataContext, IMailAccountPartContentDbContext
{
    /// <summary>
    /// Lazy with default settings builds each repository at most once, even under concurrent first
    /// access.
    /// </summary>
    private Lazy<IMailMessagePartBodyRepository> mailMessagePartBodyLazy;
    private Lazy<IMailMessagePartHeaderRepository> mailMessagePartHeaderLazy;
    private Lazy<IMailMessageContentTranslationRepository> mailMessageContentTranslationLazy;

    public MailAccountPartContentDbContext(IDataSource dataSource, ILogger logger,
        DataConnectionOptions dataConnectionOptions) : base(dataSource, dataConnectionOptions, logger,
        Enumerable.Empty<IDbFunction>())
    {
        mailMessagePartBodyLazy = new Lazy<IMailMessagePartBodyRepository> (() => new MailMessagePartBodyRepository(this));
        mailMessagePartHeaderLazy = new Lazy<IMailMessagePartHeaderRepository>(() => new MailMessagePartHeaderRepository(this));
        mailMessageContentTranslationLazy = new Lazy<IMailMessageContentTranslationRepository>(() => new MailMessageContentTranslationRepository(this));
    }

    public IMailMessagePartBodyRepository MailMessagePartBody => mailMessagePartBodyLazy.Value;

    public IMailMessagePartHeaderRepository MailMessagePartHeader => mailMessagePartHeaderLazy.Value;

    public IMailMessageContentTranslationRepository MailMessageContentTranslations =>
        mailMessageContentTranslationLazy.Value;

    /// <summary>
    /// The header and body blob streams are chained so the caller reads the header bytes followed
    /// by the body bytes. The action runs inside the nested callbacks, while both blob streams are
    /// still open; the chained stream is disposed on return, so the caller must not keep it.
    /// </summary>
    public void GetBodyAndHeaderStreamReadOnly(ulong messagePartId, Action<Stream> messagePartStreamAction)
    {
        using (var chainedStream = new ChainedStream())
        {
            MailMessagePartHeader.OpenReadOnlyStream(messagePartId, (BlobStream headerStream) =>
            {
                chainedStream.Add(headerStream);
                // A part without body content yields a stream holding only the header.
                if (MailMessagePartBody.HasContent(MailMessagePartBodyColumn.PartId, messagePartId))
                {
                    MailMessagePartBody.OpenReadOnlyStream(messagePartId, (BlobStream bodyStream) =>
                    {
                        chainedStream.Add(bodyStream);
                        messagePartStreamAction(chainedStream);
                    });
                }
                else
                {
                    messagePartStreamAction(chainedStream);
                }
            });
        }
    }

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
}
