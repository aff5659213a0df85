/*
 * Group repository adding two name lookups, one by name and one by name prefix, both returning
 * read-only lists.
 */
using OfficeSuite.Organizer.Data;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Storage.Repositories
{
    public interface IGroupRepository: IDataRepository<Group, GroupColumn>
    {
        IReadOnlyList<Group> FindGroupsByName(string name);
        IReadOnlyList<Group> FindGroupsByNameStartingWith(string name);
    }
}
