using GalreRex.Contacts.Storage.Entities;
using GalreRex.Organizer.Data;

namespace GalreRex.Contacts.Storage.RepositoryInterfaces;

public interface IUserPrincipalRepository : IDataRepository<UserPrincipal, UserPrincipalColumn>
{
    /// <summary>
    /// Returns null when no principal has the given URI.
    /// </summary>
    public UserPrincipal? FindUserPrincipalByPrincipalUri(string principalUri);
}
