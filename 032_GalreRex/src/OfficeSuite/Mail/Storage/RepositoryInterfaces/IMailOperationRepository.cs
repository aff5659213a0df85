using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Mail.Storage.RepositoryInterfaces;

/// <summary>
/// Pending mail operations of an account (folder creations, renames, moves), kept until they reach the server.
/// </summary>
public interface IMailOperationRepository : IDataRepository<MailOperation, MailOperationColumn>
{
}
