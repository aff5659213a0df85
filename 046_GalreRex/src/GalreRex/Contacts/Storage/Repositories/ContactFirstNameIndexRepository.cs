/*
 * Specializes the generic index repository for ContactFirstNameIndex entities, pointing it at the
 * ContactFirstNameIndex table and naming ContactId as the entity id column; all other behavior is
 * inherited.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;
namespace OfficeSuite.Contacts.Storage.Repositories;

internal class ContactFirstNameIndexRepository : IndexEntityRepository<ContactFirstNameIndex>
{
    public ContactFirstNameIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactFirstNameIndex";
    protected override string EntityIdColumnName => "ContactId";
}
