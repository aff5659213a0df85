/*
 * Specializes the generic index repository for ContactEmailIndex entities, pointing it at the
 * ContactEmailIndex table and naming ContactId as the entity id column; all other behavior is
 * inherited.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;
namespace OfficeSuite.Contacts.Storage.Repositories;

internal class ContactEmailIndexRepository : IndexEntityRepository<ContactEmailIndex>
{
    public ContactEmailIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactEmailIndex";
    protected override string EntityIdColumnName => "ContactId";
}
