using OfficeSuite.Organizer.Data;
using OfficeSuite.Mail.Storage.RepositoryInterfaces;

namespace OfficeSuite.Mail.Storage.Data;

/// <summary>
/// Blob storage for part headers and bodies, kept apart from the main account database.
/// </summary>
public interface IMailAccountPartContentDbContext : IDataContext
{
    IMailMessagePartBodyRepository MailMessagePartBody { get; }

    IMailMessagePartHeaderRepository MailMessagePartHeader { get; }

    IMailMessageContentTranslationRepository MailMessageContentTranslations { get; }

    void ExecuteSqlWithPragma(string pragmaBeforeSql, string sqlMigration, string pragmaAfterSql);
}
