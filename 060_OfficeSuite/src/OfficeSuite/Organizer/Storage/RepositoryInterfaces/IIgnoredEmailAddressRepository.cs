/*
 * Repository of ignored email address entries that adds a lookup by display name and email
 * together, returning a list of matches.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Organizer.Storage.RepositoryInterfaces
{
    public interface IIgnoredEmailAddressRepository : IDataRepository<IgnoredEmailAddress, IgnoredEmailAddressColumn>
    {
        IReadOnlyList<IgnoredEmailAddress> FindByDisplayNameAndEmail(string displayName, string email);
    }

}
