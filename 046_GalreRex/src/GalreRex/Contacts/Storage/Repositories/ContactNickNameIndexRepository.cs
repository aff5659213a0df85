/*
 * Specializes the generic index repository for ContactNickNameIndex entities, pointing it at the
 * ContactNickNameIndex table and naming ContactId as the entity id column; all other behavior is
 * inherited.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Repositories;
namespace OfficeSuite.Contacts.Storage.Repositories;

internal class ContactNickNameIndexRepository : IndexEntityRepository<ContactNickNameIndex>
{
    public ContactNickNameIndexRepository(DataContext dataContext) : base(dataContext)
    {
    }

    protected override string TableName => "ContactNickNameIndex";
    protected override string EntityIdColumnName => "ContactId";
}
