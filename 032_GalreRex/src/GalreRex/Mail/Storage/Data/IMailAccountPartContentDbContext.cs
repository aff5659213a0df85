using System;
using System.IO;
using OfficeSuite.Mail.Storage.RepositoryInterfaces;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.Data;

/// <summary>
/// Part content database of one account, holding part bodies, part headers and content
/// translations.
/// </summary>
public interface IMailAccountPartContentDbContext: IDataContext
{
    IMailMessagePartBodyRepository MailMessagePartBody { get; }

    IMailMessagePartHeaderRepository MailMessagePartHeader { get; }

    IMailMessageContentTranslationRepository MailMessageContentTranslations { get; }

    /// <summary>
    /// The stream is handed to the callback rather than returned, so it is only valid inside that
    /// callback.
    /// </summary>
    void GetBodyAndHeaderStreamReadOnly(ulong messagePartId, Action<Stream> messagePartStreamAction);

    void ExecuteSqlWithPragma(string pragmaBeforeSql, string sqlMigration, string pragmaAfterSql);
}
