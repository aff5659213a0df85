using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Mail.Core.ServiceInterfaces;

/// <summary>
/// Typed metadata values of a stored message, keyed by the message summary's id.
/// </summary>
public interface IMailMessageSummaryMetadataService : IEntityMetadataService<MailMessageSummaryMetadata>
{
}
