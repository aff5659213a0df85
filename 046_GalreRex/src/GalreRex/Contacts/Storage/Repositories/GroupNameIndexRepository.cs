/*
 * Specializes the generic index repository for GroupNameIndex entities, pointing it at the
 * GroupNameIndex table and, unlike the contact indexes, naming GroupId as the entity id column.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;
namespace OfficeSuite.Contacts.Storage.Repositories;

internal class GroupNameIndexRepository : IndexEntityRepository<GroupNameIndex>
{
    public GroupNameIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "GroupNameIndex";
    protected override string EntityIdColumnName => "GroupId";
}
