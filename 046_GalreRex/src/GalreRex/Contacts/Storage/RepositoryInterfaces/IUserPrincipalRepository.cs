/*
 * Repository contract for user principals that adds a lookup by principal URI.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.RepositoryInterfaces;

public interface IUserPrincipalRepository : IDataRepository<UserPrincipal, UserPrincipalColumn>
{
    /// <summary>
    /// A nullable result means a URI with no stored principal yields null.
    /// </summary>
    public UserPrincipal? FindUserPrincipalByPrincipalUri(string principalUri);
}
