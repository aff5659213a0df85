using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.RepositoryInterfaces;

/// <summary>
/// Content translations of message summaries, one row a summary, with the translated content as a blob.
/// </summary>
public interface IMailMessageContentTranslationRepository : IStreamingDataRepository<MailMessageContentTranslation2, MailMessageContentTranslationColumn>
{
}
